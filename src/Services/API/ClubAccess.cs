using DorroLix.API.Models;
using DorroLix.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorroLix.Services.API
{
    /// <summary>Routes under "club/" that need no club id: the club itself, login, new password and images.</summary>
    public class ClubAccess : APIBase
    {
        string URLBase = App.URLBaseGeral + "club/";

        public async Task<Club> ClubAsync() => await GetObjectFrom<Club>(URLBase);

        public async Task<LoginResponse> Login(Dictionary<string, string> login) =>
            await PostObjectTo<LoginResponse, Dictionary<string, string>>(URLBase + "login", login);

        public async Task<BasicAPIResponse> NovaSenha(string titulo) =>
            await GetObjectFrom<BasicAPIResponse>(URLBase + "novasenha/{0}", titulo);

        /// <summary>The image stored under that name, as base64 text.</summary>
        public async Task<string> GetImagem(string name) => await GetObjectFrom<string>(URLBase + "imagem/{0}", name);

        /// <summary>The agenda image of the month (two digits) and year, as base64 text.</summary>
        public async Task<string> GetAgendaImagem(string month, string year) =>
            await GetObjectFrom<string>(URLBase + "agenda/{0}/{1}", month, year);
    }
}
