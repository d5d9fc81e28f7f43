/*
 * Builds the guest list of the booking held in Storage.AgendamentoPousada, creating that booking
 * when there is none. The constructor binds the chosen guests and starts Carregar, which loads the
 * possible guests and puts the rooms into the static pousada. Tapping a possible guest prices and
 * adds him, and tapping a chosen one removes him; both go through Atualizar to redraw. Guests are
 * told apart by Nome alone.
 */
using Acr.UserDialogs;
using DorroLix.Models;
using DorroLix.Services;
using DorroLix.Services.API;
using System;
using System.Net.Http;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.Pousada
{
    /// <summary>First step of a booking: the member chooses the guests among the possible ones.</summary>
    public partial class EscolhaHospedes : ContentPage
    {
        /// <summary>The guest house of the booking under way, shared by the following pages.</summary>
        public static Models.Pousada pousada;

        /// <summary>
        /// Built together with the page from the logged club's Id, so a club must be logged in
        /// first.
        /// </summary>
        readonly PousadaAPI api = new PousadaAPI(Storage.CurrentLoggedClub.Id);

        public EscolhaHospedes()
        {
            InitializeComponent();
            // An existing booking is kept, so guests chosen earlier reappear when the page is
            // opened again.
            if (Storage.AgendamentoPousada == null)
                Storage.AgendamentoPousada = new AgendamentoPousada();
            pousada = new Models.Pousada();
            lsvHospedes.ItemsSource = Storage.AgendamentoPousada.Hospedes;
            // Not awaited: the page shows at once and the lists fill in when the calls end.
            Carregar();
        }

        async void Carregar()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Carregando");
                lsvPossiveis.ItemsSource = await api.HospedesAsync(Storage.User.SocioInfo.Titulo);
                pousada.Quartos = await api.GetAllQuartosAsync("");
                UserDialogs.Instance.HideLoading();
            }
            catch (HttpRequestException)
            {
                UserDialogs.Instance.HideLoading();
                App.NoConnection();
            }
        }

        /// <summary>Adds the guest once, with the daily value of his age and kind.</summary>
        async void LsvPossiveis_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var hospede = (Hospede)e.Item;
            var agendamento = Storage.AgendamentoPousada;
            // A guest whose Nome is already chosen is ignored, even if his other fields differ.
            if (agendamento.Hospedes.Exists(h => h.Nome == hospede.Nome))
                return;
            try
            {
                // The price is stored on the tapped instance itself; when the call fails for lack
                // of connection the guest is not added.
                hospede.Valor = await pousada.GetValorPousadaPorIdadeETipo(hospede.Idade, hospede.Tipo);
            }
            catch (HttpRequestException)
            {
                App.NoConnection();
                return;
            }
            agendamento.Hospedes.Add(hospede);
            Atualizar(agendamento);
        }

        void LsvHospedes_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var agendamento = Storage.AgendamentoPousada;
            // Removes every chosen guest who shares the tapped Nome.
            agendamento.Hospedes.RemoveAll(h => h.Nome == ((Hospede)e.Item).Nome);
            Atualizar(agendamento);
        }

        void Atualizar(AgendamentoPousada agendamento)
        {
            Storage.AgendamentoPousada = agendamento;
            // Clearing the source first makes the ListView rebind, because setting the same List
            // again, which raises no change events, would not redraw it.
            lsvHospedes.ItemsSource = null;
            lsvHospedes.ItemsSource = agendamento.Hospedes;
        }

        void BtnContinuar_Clicked(object sender, EventArgs e)
        {
            if (Storage.AgendamentoPousada.Hospedes.Count == 0)
                UserDialogs.Instance.Alert("Favor escolher ao menos um hóspede", null);
            else
                Application.Current.MainPage = new EscolhaQuartos();
        }

        void BtnMenu_Clicked(object sender, EventArgs e) => Application.Current.MainPage = new MainPage();
    }
}
