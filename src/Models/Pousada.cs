using DorroLix.API.Models;
using DorroLix.Services;
using DorroLix.Services.API;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace DorroLix.Models
{
    /// <summary>
    /// The guest house as the booking pages see it: its rooms, its prices and the posting of the booking
    /// kept in Storage.AgendamentoPousada.
    /// </summary>
    public class Pousada
    {
        readonly PousadaAPI api = new PousadaAPI(Storage.CurrentLoggedClub.Id);

        public List<QuartoPousada> Quartos { get; set; }

        public Pousada()
        {
        }

        public async Task<double> GetValorPousadaPorIdadeETipo(int idade, string tipo) =>
            await api.GetValorPousadaPorIdadeETipoAsync(idade, tipo);

        /// <summary>Posts the stored booking as the logged member's; the booking number, 0 when there is none, refused or unreachable.</summary>
        public async Task<int> Gerar()
        {
            var agendamento = Storage.AgendamentoPousada;
            if (agendamento == null)
                return 0;
            agendamento.Titulo = Storage.User.SocioInfo.Titulo;
            try
            {
                return await api.InsertAgendamentoPousada(agendamento);
            }
            catch (HttpRequestException)
            {
                App.NoConnection();
                return 0;
            }
        }
    }
}
