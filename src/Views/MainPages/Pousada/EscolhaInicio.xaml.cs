/*
 * Sets the entry and exit dates of the booking in Storage.AgendamentoPousada, which must already
 * exist. BtnContinuar checks, in order, that exit follows entry, that the member may rent the
 * rooms on both dates, and that each chosen room is free on both dates. It stops with an alert at
 * the first refusal and saves the dates and opens Revisar only after every check passes.
 */
using Acr.UserDialogs;
using DorroLix.Models;
using DorroLix.Services;
using DorroLix.Services.API;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.Pousada
{
    /// <summary>Entry and exit dates, checked with the server for the member and for each chosen room.</summary>
    public partial class EscolhaInicio : ContentPage
    {
        readonly PousadaAPI api = new PousadaAPI(Storage.CurrentLoggedClub.Id);

        public EscolhaInicio()
        {
            InitializeComponent();
            dtpEntrada.MinimumDate = dtpSaida.MinimumDate = DateTime.Today;
            var agendamento = Storage.AgendamentoPousada;
            // A past or never-set entry date becomes today; for example, a stored entry of
            // yesterday shows as today.
            dtpEntrada.Date = agendamento.DataEntrada < DateTime.Today ? DateTime.Today : agendamento.DataEntrada;
            // With an entry on the 10th and a stored exit on the 10th or earlier, the exit picker
            // shows the 11th.
            dtpSaida.Date = agendamento.DataSaida <= dtpEntrada.Date ? dtpEntrada.Date.AddDays(1) : agendamento.DataSaida;
        }

        async void BtnContinuar_Clicked(object sender, EventArgs e)
        {
            var agendamento = Storage.AgendamentoPousada;
            DateTime entrada = dtpEntrada.Date, saida = dtpSaida.Date;
            // The exit picker's minimum is only today, so an exit equal to the entry can still be
            // picked and is refused here.
            if (saida <= entrada)
            {
                UserDialogs.Instance.Alert("A data de saída deve ser depois da data de entrada", null);
                return;
            }
            // The same room chosen twice is checked once for two units instead of twice for one.
            var mesmoQuarto = agendamento.Quarto2 != null && agendamento.Quarto2.Id == agendamento.Quarto1.Id;
            var quartos = agendamento.Quarto2 == null ? 1 : 2;
            var titulo = Storage.User.SocioInfo.Titulo;
            try
            {
                UserDialogs.Instance.ShowLoading("Verificando");
                // Both dates must pass, and the exit date is asked about only if the entry date
                // passes.
                if (!await api.SocioPodeAlugar(0, entrada, true, quartos, titulo, "") || !await api.SocioPodeAlugar(0, saida, false, quartos, titulo, ""))
                {
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert("Não é possível fazer um pré agendamento nessas datas", null);
                    return;
                }
                // For example, rooms 7 and 7 check room 7 once with quantity 2, while rooms 7 and
                // 9 check each with quantity 1; a missing Quarto2 is skipped.
                foreach (var quarto in new[] { agendamento.Quarto1, mesmoQuarto ? null : agendamento.Quarto2 })
                {
                    if (quarto != null && !await Disponivel(quarto, mesmoQuarto ? 2 : 1, entrada, saida))
                    {
                        UserDialogs.Instance.HideLoading();
                        UserDialogs.Instance.Alert($"O quarto {quarto.Nome} não está disponível nessas datas", null);
                        return;
                    }
                }
                UserDialogs.Instance.HideLoading();
            }
            catch (HttpRequestException)
            {
                UserDialogs.Instance.HideLoading();
                App.NoConnection();
                return;
            }
            // Reached only after every check has passed, so a refusal or a lost connection leaves
            // the booking's old dates in place.
            agendamento.DataEntrada = entrada;
            agendamento.DataSaida = saida;
            Storage.AgendamentoPousada = agendamento;
            Application.Current.MainPage = new Revisar();
        }

        /// <summary>
        /// The entry date is queried with true and the exit date with false, and the exit is
        /// queried only when the entry is free.
        /// </summary>
        async Task<bool> Disponivel(QuartoPousada quarto, int quantidade, DateTime entrada, DateTime saida) =>
            await api.IsQuartoDisponivelAsync(quarto.Id, quantidade, entrada, true, "")
            && await api.IsQuartoDisponivelAsync(quarto.Id, quantidade, saida, false, "");

        /// <summary>
        /// Goes back without saving the picked dates.
        /// </summary>
        void BtnVoltar_Clicked(object sender, EventArgs e) => Application.Current.MainPage = new EscolhaQuartos();
    }
}
