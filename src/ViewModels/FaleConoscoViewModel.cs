/*
 * Sends a free-form contact message from the logged-in member to the club by SMTP, with Subject
 * and Body bound to the form. Send runs SendMail, which requires the member's first e-mail address
 * and copies the member on the message. If sending fails, it alerts and opens a mailto link to the
 * club, prefilled with the same subject and body.
 */
using DorroLix.Services;
using DorroLix.Views;
using Acr.UserDialogs;
using System;
using System.Net;
using System.Net.Mail;
using Xamarin.Forms;

namespace DorroLix.ViewModels
{
    public class FaleConoscoViewModel : BaseViewModel
    {
        string subject;
        string body;

        public string Subject
        {
            get => subject;
            set => SetProperty(ref subject, value);
        }
        public string Body
        {
            get => body;
            set => SetProperty(ref body, value);
        }

        /// <summary>
        /// A new Command is built on every read. Its catch only covers errors that escape
        /// SendMail's own handling.
        /// </summary>
        public Command Send => new Command(() => 
        {
            try
            {
                SendMail();
            }
            catch
            {
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(05)");
                App.NoConnection();
            }
        });

        /// <summary>
        /// Subject and body are escaped separately for the query. A null Body becomes an empty
        /// parameter, and a null Subject drops out of the interpolated text.
        /// </summary>
        public string FallBackMailToLink => $"mailto:{CurrentLoggedClub.Email}?Subject=" +
            Uri.EscapeDataString($"[{CurrentLoggedClub.ClubName}] Clube Exemplo Sócio: {Subject}") +
            $"&Body={Uri.EscapeDataString(Body ?? "")}";

        public async void SendMail()
        {
            try
            {
                //CRIA CREDENCIAIS DE LOGIN NO SERVIDOR DE CORREIO
                API.Models.Usuario socio = User.SocioInfo;

                //COLOCA SOCIO EM CPIA PARA PEGAR O USERNAME DE DENTRO DO E-MAIL

                if (string.IsNullOrEmpty(socio.Email1))
                {
                    // Email1 is required because the member is copied on the message. Without it
                    // the method returns before any SMTP setup, and nothing is sent.
                    UserDialogs.Instance.Alert("Favor cadastrar um email válido no campo Email 1 na \"Minha conta\"");
                    return;
                }

                var loginInfo = App.ContaEmail("sistema@mail.example");
                using var smtp = new SmtpClient
                {
                    Host = "smtp.mail.example",
                    Port = 587,
                    UseDefaultCredentials = false,
                    Credentials = loginInfo,
                    EnableSsl = true
                };
                using MailMessage message = new MailMessage();

                message.CC.Add(socio.Email1);
                message.To.Add("ouvidoria@clube.example");
                message.Bcc.Add("suporte@mail.example");

                message.From = new MailAddress("sistema@mail.example");
                message.Subject = $"[{CurrentLoggedClub.ClubName}] OBRARIX SGA Sócio: {Subject}";
                message.Body = Body;

                UserDialogs.Instance.ShowLoading("Enviando");
                smtp.Send(message);

                UserDialogs.Instance.HideLoading();
                // On success the current page stays in place; nothing navigates away.
                UserDialogs.Instance.Alert("Email enviado, você receberá uma cópia dele no seu email cadastrado");
            }
            catch (Exception ex)
            {
                // Awaiting the alert keeps the mail app from opening before the user has read the
                // error. HideLoading then closes any dialog left open by a failed Send.
                await UserDialogs.Instance
                    .AlertAsync($"Houve um erro {ex.Message}" +
                    $"no envio do email, tente por um aplicativo dedicado para {CurrentLoggedClub.Email}");
                Device.OpenUri(new Uri(FallBackMailToLink));
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}
