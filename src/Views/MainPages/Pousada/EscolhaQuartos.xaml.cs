/*
 * Lets the user choose up to two rooms of the pousada selected in EscolhaHospedes for the shared
 * booking AgendamentoPousada. The constructor binds to that pousada and restores earlier picks
 * into the two lists. Each tap handler writes its pick into the booking, then calls Atualizar to
 * show the summed capacity and daily rate. Continuar moves a lone second room into the first slot
 * and only advances when the guests fit.
 */
using static DorroLix.Services.Storage;
using Acr.UserDialogs;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorroLix.Views.MainPages.Pousada
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EscolhaQuartos : ContentPage
    {
        public EscolhaQuartos()
        {
            InitializeComponent();

            BindingContext = EscolhaHospedes.pousada;

            // Selections come from the stored booking so a revisit shows earlier picks, and
            // Atualizar then fills the labels from the same data.
            if (AgendamentoPousada.Quarto1 != null)
            {
                lsvQuartos.SelectedItem = AgendamentoPousada.Quarto1;
            }

            if (AgendamentoPousada.Quarto2 != null)
            {
                lsvQuartos2.SelectedItem = AgendamentoPousada.Quarto2;
            }

            Atualizar();
        }

        private void LsvQuartos_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The booking is read, changed and assigned back as a whole, the same pattern the
            // second list's handler uses.
            Models.AgendamentoPousada agendamento = AgendamentoPousada;
            agendamento.Quarto1 = (Models.QuartoPousada)lsvQuartos.SelectedItem;
            AgendamentoPousada = agendamento;
            Atualizar();
        }


        private void Atualizar()
        {
            // With no room picked both totals stay 0. For example, rooms of capacity 2 and 3 at
            // 100 and 150 show Capacidade: 5 and 250 in currency format.
            int capacidade = 0;
            double val = 0;
            if(AgendamentoPousada.Quarto1 != null)
            {
                capacidade = AgendamentoPousada.Quarto1.Capacidade;
                val = AgendamentoPousada.Quarto1.Valor;
            }
            

            if (AgendamentoPousada.Quarto2 != null)
            {
                capacidade += AgendamentoPousada.Quarto2.Capacidade;
                val += AgendamentoPousada.Quarto2.Valor;
            }
            
            lblCapacidade.Text = "Capacidade: " + capacidade;
            // The "C" format uses the current culture's currency symbol and decimals.
            lblDiaria.Text = "Valor Diária: " + val.ToString("C");
        }

        private async void LsvQuartos2_ItemTapped(object sender, ItemTappedEventArgs e)
        {

            var agendamento = AgendamentoPousada;


            // Tapping the room already held as Quarto2 asks before removing it, while tapping any
            // other room simply replaces it.
            if (AgendamentoPousada.Quarto2 != null && AgendamentoPousada.Quarto2.Equals(lsvQuartos2.SelectedItem))
            {
                if (await UserDialogs.Instance.ConfirmAsync("Tem certeza que deseja remover o quarto 2?", "Confirmação", "Sim", "Cancelar"))
                {
                    // On "Cancelar" agendamento is unchanged, so it is written back as it was.
                    agendamento.Quarto2 = null;
                }
            }
            else
            {
                agendamento.Quarto2 = (Models.QuartoPousada)lsvQuartos2.SelectedItem;
            }

            AgendamentoPousada = agendamento;

            Atualizar();
        }

        private void BtnContinuar_Clicked(object sender, EventArgs e)
        {
            // A lone Quarto2 is promoted to Quarto1 so the checks below only test Quarto1, and
            // this edits the stored booking directly.
            if (AgendamentoPousada.Quarto1 == null && AgendamentoPousada.Quarto2 != null)
            {
                AgendamentoPousada.Quarto1 = AgendamentoPousada.Quarto2;
                AgendamentoPousada.Quarto2 = null;
            }

            if (AgendamentoPousada.Quarto1 == null)
            {
                UserDialogs.Instance.Alert("Favor escolher ao menos um quarto", null);
            }
            else
            {
                int capacidade = 0;
                capacidade = AgendamentoPousada.Quarto1.Capacidade;
                if (AgendamentoPousada.Quarto2 != null)
                {
                    capacidade = capacidade + AgendamentoPousada.Quarto2.Capacidade;
                }

                // Equal counts pass, so 4 guests fit rooms of capacity 2 and 2, while 5 guests
                // trigger the alert.
                if (AgendamentoPousada.Hospedes.Count <= capacidade)
                {
                    Application.Current.MainPage = new EscolhaInicio();
                }
                else
                {
                    UserDialogs.Instance.Alert($"Favor escolher quarto(s) com capacidade para ao menos {AgendamentoPousada.Hospedes.Count} hospedes");
                }
            }

            

        }

        private void BtnVoltar_Clicked(object sender, EventArgs e)
        {
            // Room picks were already written on each tap, so leaving here needs no save step.
            Application.Current.MainPage = new EscolhaHospedes();
        }
    }
}
