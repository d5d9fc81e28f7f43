/*
 * Per-club API clients for the member's classes, card and spending; each builds its URL from the
 * club id given at construction and the member's título.
 */
using DorroLix.API.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorroLix.Services.API
{
    public class AulasAPI : APIBase
    {
        int clubID;
        string URLBase = App.URLBaseGeral + "aulas/";

        public AulasAPI(int clubID) { this.clubID = clubID; }

        /// <summary>
        /// For example, club 3 and título 1234 request aulas/3/1234 under the base URL.
        /// </summary>
        public async Task<List<Aula>> AulasAsync(string titulo) => await GetObjectFrom<List<Aula>>(URLBase + "{0}/{1}", clubID, titulo);
    }

    public class CarteirinhaAPI : APIBase
    {
        int clubID;
        string URLBase = App.URLBaseGeral + "carteirinha/";

        public CarteirinhaAPI(int clubID) { this.clubID = clubID; }

        public async Task<Carteirinha> CarteirinhaAsync(string titulo) => await GetObjectFrom<Carteirinha>(URLBase + "{0}/{1}", clubID, titulo);
    }

    public class MeusGastos : APIBase
    {
        int clubID;
        string URLBase = App.URLBaseGeral + "meusgastos/";

        public MeusGastos(int clubID) { this.clubID = clubID; }

        /// <summary>The member's items of the given kind in the month of the date.</summary>
        public async Task<List<GastosItem>> ItemsAsync(string titulo, DateTime month, string kind) =>
            await GetObjectFrom<List<GastosItem>>(URLBase + "{0}/{1}/{2}/{3:yyyy-MM}", clubID, kind, titulo, month);
    }
}
