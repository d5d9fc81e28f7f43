/*
 * Shows a review of the pending inn booking held in Services.Storage.AgendamentoPousada and
 * computes its total price. When the user confirms, it asks EscolhaHospedes.pousada to generate
 * the booking. The constructor fills the labels through CarregarDados, which awaits calculaTotal
 * and writes the result back into the shared booking before showing it. Confirming turns the
 * returned booking number into a receipt PDF address, clears the stored booking, downloads the PDF
 * into memory, mails it as an attachment and then opens the address. A non-positive number or the
 * back button restarts at EscolhaHospedes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Net;
using System.Net.Mail;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Com.OneSignal;

namespace DorroLix.Views.MainPages.Pousada
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Revisar : ContentPage
	{
		public Revisar ()
		{
			InitializeComponent ();
            // CarregarDados is async void, so the constructor returns before the total is known
            // and lblTotal is filled only once calculaTotal completes.
            CarregarDados();
		}

        public async void CarregarDados()
        {
            var dados = Services.Storage.AgendamentoPousada;
            foreach (Models.Hospede h in dados.Hospedes)
            {
                // Appends each guest name followed by a newline, so the label lists one guest per
                // line.
                lblHospedes.Text += h.Nome + "\n";
            }
            int capacidade = 0;
            lblQuartos.Text = "Quarto 1: " + dados.Quarto1.Descricao;
            capacidade = dados.Quarto1.Capacidade;
            if (dados.Quarto2 != null)
            {
                lblQuartos.Text += "Quarto 2: " + dados.Quarto2.Descricao;
                capacidade += dados.Quarto2.Capacidade;
            }
            // The total is stored on the shared booking object, not only displayed, so other code
            // reading AgendamentoPousada sees the computed value.
            Services.Storage.AgendamentoPousada.ValorTotal = await calculaTotal();
            lblCapacidade.Text = "Capacidade do(s) Quarto(s): " + capacidade;
            lblEntrada.Text = "Data de Entrada: " + dados.DataEntrada.ToShortDateString();
            lblSaída.Text = "Data de Saída: " + dados.DataSaida.ToShortDateString();
            lblTotal.Text = "Valor Total: " + Services.Storage.AgendamentoPousada.ValorTotal.ToString("C2");
        }

        private async void BtnConfirmar_Clicked(object sender, EventArgs e)
        {
            UserDialogs.Instance.ShowLoading("Enviando Informação");
            // Gerar yields the booking number, and only a value above zero counts as success.
            int reserva = await EscolhaHospedes.pousada.Gerar();
            if(reserva > 0)
            {
                var url = string.Format("https://www1.reservas.example/arquivos/renvazo/preagendamento/{0}.pdf", reserva);
                await UserDialogs.Instance.AlertAsync("Favor imprimir o recibo e comparecer na sede da RENVAZO para efetuar o pagamento!", "Pré Agendamento Realizado com Sucesso!", "Sim, compreendi");

                // The booking is cleared before the mail is built, so the mail body draws only on
                // Storage.User.
                Services.Storage.AgendamentoPousada = null;

                try
                {
                    NetworkCredential loginInfo = App.ContaEmail("agendamento@mail.example");
                    using SmtpClient smtp = new SmtpClient("smtp.mail.example", 587);
                    using MailMessage msg = new MailMessage();
                    smtp.UseDefaultCredentials = false;
                    smtp.Credentials = loginInfo;
                    smtp.EnableSsl = true;
                    msg.To.Add("suporte@mail.example");

                    msg.From = new MailAddress("agendamento@mail.example");
                    
                    // Downloads the receipt from the same address that is later opened on the
                    // device.
                    var clone = ConvertToStream(url);
                    Attachment arquivoTermo = new Attachment(clone, reserva + ".pdf", "application/pdf");
                    msg.Attachments.Add(arquivoTermo);

                    msg.Subject = "Novo Pré Agendamento de Sócio";
                    msg.Body = "O sócio " + Services.Storage.User.SocioInfo.Nome +
                    " realizou um pré agendamento da Pousada pelo APP RENVAZO SJC, informações no anexo.";

                    // A send failure is only shown as a toast, and the loading dialog is still
                    // hidden after this inner block.
                    try
                    {
                        smtp.Send(msg);
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Toast(ex.Message);
                    }
                    // If building the message or downloading the receipt throws, the outer catch
                    // hides the loading dialog and shows the error.
                    UserDialogs.Instance.HideLoading();
                }
                catch (Exception ex)
                {
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Toast(ex.Message);
                }

                // Opens the receipt address whether or not the mail step threw.
                Device.OpenUri(new Uri(url));               
       
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync("Favor reiniciar o processo!", "Aviso!", "OK");
                // Replaces the main page, starting the guest selection over instead of navigating
                // back.
                Application.Current.MainPage = new EscolhaHospedes();
            }
        }

        /// <summary>
        /// Copies the whole response body into a MemoryStream and rewinds it to position 0 so the
        /// attachment reads from the start. The finally block closes the response even if copying
        /// throws, and the returned stream keeps its own buffer.
        /// </summary>
        private static Stream ConvertToStream(String fileUrl)
        {
            var response = (HttpWebResponse)HttpWebRequest.Create(fileUrl).GetResponse();
            try
            {
                var memStream = new MemoryStream();
                response.GetResponseStream().CopyTo(memStream);
                memStream.Position = 0;
                return memStream;
            }
            finally
            {
                response.Close();
            }
        }

        private void BtnVoltar_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new EscolhaHospedes();
        }

        /// <summary>
        /// Builds a per-night amount and multiplies it by the number of nights.
        /// </summary>
        public async Task<Double> calculaTotal()
        {
            double valorTotalHospedes = 0;
            bool tipoSocioOuDependente = false;
            int capacidade = 0;
            capacidade = Services.Storage.AgendamentoPousada.Quarto1.Capacidade;
            if (Services.Storage.AgendamentoPousada.Quarto2 != null)
            {
                capacidade += Services.Storage.AgendamentoPousada.Quarto2.Capacidade;
            }

            //vai verificar o valor de cada hospede
            foreach (Models.Hospede h in Services.Storage.AgendamentoPousada.Hospedes)
            {
                valorTotalHospedes += h.Valor;

                if (h.Tipo == "Sócio" || h.Tipo == "Dependente")
                {
                    tipoSocioOuDependente = true;
                }
            }

            Double ValorTotal = 0;
            // When the guests outnumber the combined capacity, only the guests' own values count.
            if (Services.Storage.AgendamentoPousada.Hospedes.Count > capacidade)
            {
                ValorTotal = valorTotalHospedes;
            }
            else
            {
                // Otherwise each empty place is charged at the age-18 rate, using the member rate
                // if any guest is Sócio or Dependente. For example, with capacity 4, two guests at
                // 100 each and a rate of 80, the amount is 200 + 2 × 80 = 360.
                int NaoOcuparao = capacidade - Services.Storage.AgendamentoPousada.Hospedes.Count;
                if (tipoSocioOuDependente)
                {
                    ValorTotal = valorTotalHospedes + (NaoOcuparao * await EscolhaHospedes.pousada.GetValorPousadaPorIdadeETipo(18, "Sócio"));
                }
                else
                {
                    ValorTotal = valorTotalHospedes + (NaoOcuparao * await EscolhaHospedes.pousada.GetValorPousadaPorIdadeETipo(18, "NãoSócio"));
                }
            }
            // On a Friday whose date equals the check-in date, the empty-place charge is dropped
            // and only the guests' values remain. This comparison matches only if DataEntrada has
            // no time part.
            if(DateTime.Now.DayOfWeek == DayOfWeek.Friday)
            {
                if(DateTime.Now.Date == Services.Storage.AgendamentoPousada.DataEntrada)
                    {
                    ValorTotal = valorTotalHospedes;
                    }
            }

            // Days counts whole days between the dates, so entering on the 10th and leaving on the
            // 12th gives 2, and 360 becomes 720. Equal dates give a total of zero.
            int Dias = (Services.Storage.AgendamentoPousada.DataSaida - Services.Storage.AgendamentoPousada.DataEntrada).Days;
            return ValorTotal * Dias;
        }
    }
}
