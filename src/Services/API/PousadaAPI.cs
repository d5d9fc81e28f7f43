/*
 * Wraps the guest-house endpoints for one club. Every URL starts from App.URLBaseGeral plus
 * "pousada/", with the club id in the first placeholder. Reads go through GetObjectFrom and the
 * booking insert through PostObjectTo, both from APIBase.
 */
using DorroLix.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace DorroLix.Services.API
{
    public class PousadaAPI : APIBase
    {
        /// <summary>
        /// Set once in the constructor. Every request in this class sends it as the first URL
        /// argument.
        /// </summary>
        int clubID = 0;
        string URLBase = "";

        public PousadaAPI(int clubID)
        {
            this.clubID = clubID;
            URLBase = App.URLBaseGeral + "pousada/";
        }

        public async Task<List<Hospede>> HospedesAsync(string titulo)
        {
            return await GetObjectFrom<List<Hospede>>(URLBase + "{0}/GetHospedes/titulo?titulo={1}", clubID, titulo);
        }

        public async Task<List<QuartoPousada>> GetAllQuartosAsync(string filtros)
        {
            return await GetObjectFrom<List<QuartoPousada>>(URLBase + "{0}/GetAllQuartos/filtros?filtros={1}",
                clubID, filtros);
        }

        public async Task<double> GetValorPousadaPorIdadeETipoAsync(int idade, string tipo)
        {
            return await GetObjectFrom<double>(URLBase + "{0}/GetValorPousadaPorIdadeETipo/idade/tipo?idade={1}&tipo={2}",
                clubID, idade, tipo);
        }

        /// <summary>
        /// The date is formatted as day/month/year with the invariant culture, so the query text is
        /// the same whatever the device's locale is.
        /// </summary>
        public async Task<bool> IsQuartoDisponivelAsync(int idquarto, int qtdquarto, DateTime data, bool isEntrada, string idRemarcacao)
        {
            var result = await GetObjectFrom<string>(URLBase + "{0}/IsQuartoDisponivel?idquarto={1}" +
                "&qtdquarto={2}&data={3}&isEntrada={4}&idRemarcacao={5}",
                clubID, idquarto, qtdquarto, data.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), isEntrada, idRemarcacao);
            // The reply is read as text, not parsed as a boolean. After upper-casing, any text
            // containing TRUE counts as available, so "true", "True" and a quoted "true" all pass.
            // Anything else, including "FALSE" or an error message, gives false.
            return result.ToUpper().Contains("TRUE");
        }

        /// <summary>
        /// The age argument is accepted but isn't put into the query string.
        /// </summary>
        public async Task<bool> SocioPodeAlugar(int idade, DateTime data, bool entrada, int limite, string titulo, string idRemarcacao)
        {
            // As in IsQuartoDisponivelAsync, the date goes out as day/month/year text.
            var result = await
                 GetObjectFrom<string>(URLBase + "{0}/SocioPodeAlugar?data={1}&entrada={2}&limite={3}&titulo={4}&idRemarcacao={5}",
                 clubID, data.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), entrada, limite, titulo, idRemarcacao);

            // Same TRUE-substring rule as IsQuartoDisponivelAsync: only a reply containing TRUE in
            // any case means the member may rent.
            return result.ToUpper().Contains("TRUE");
        }

        /// <summary>
        /// Posts the whole booking to the club's insert endpoint and returns the integer the server
        /// sends back.
        /// </summary>
        public async Task<int> InsertAgendamentoPousada(AgendamentoPousada agendamentoPousada)
        {
            return await PostObjectTo<int, AgendamentoPousada>(URLBase + "{0}/InsertAgendamentoPousada",
                agendamentoPousada, clubID);
        }
    }
}
