/*
 * Backs the account screens by editing a cloned copy of the stored member record and exposing each
 * field as a bindable property. It also offers commands to log out, open the edit page, pick a
 * location, save the profile and change the password. Edits stay on the clone until SaveInfo gets
 * a successful server reply. Then a notice listing the changed fields is mailed and the clone
 * replaces the stored record. The notification preference and the saved login password are also
 * kept in Storage.
 */
using DorroLix.API.Models;
using DorroLix.Services;
using DorroLix.Services.API;
using DorroLix.Views;
using DorroLix.Views.LoginPages;
using DorroLix.Views.MainPages.Account;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Acr.UserDialogs;

namespace DorroLix.ViewModels
{
    public class AccountViewModel : BaseViewModel
    {
        /// <summary>
        /// Clone of the stored member record; the profile properties below read and write this
        /// copy, so the stored user changes only when SaveInfo commits it.
        /// </summary>
        private Usuario SocioInfo;

        public string Nome
        {
            get => SocioInfo.Nome;
            // Writes target the clone, not Storage.User, so unsaved edits can still be compared
            // against the stored record.
            set => this.SetProperty(SocioInfo, x => x.Nome, value);
        }

        public string Telefone1
        {
            get => SocioInfo.Telefone1;
            set => this.SetProperty(SocioInfo, x => x.Telefone1, value);
        }
        
        public string Telefone2
        {
            get => SocioInfo.Telefone2;
            set => this.SetProperty(SocioInfo, x => x.Telefone2, value);
        }

        /// <summary>
        /// Starts true when no preference has been stored, otherwise takes the stored value.
        /// </summary>
        public bool receber = !Storage.Receber.HasValue || Storage.Receber.Value;
        public bool Receber
        {
            get => receber;
            set
            {
                // Turning the option on sends the notification tags and turning it off clears
                // them. The new value is then persisted, so the default above reads it on the next
                // creation.
                SetProperty(ref receber, value, () => { if (value) NotificationsViewModel.SendTags(); else NotificationsViewModel.ClearTags(); });
                Storage.Receber = value;
            }
        }

        public string Email1
        {
            get => SocioInfo.Email1;
            set => this.SetProperty(SocioInfo, x => x.Email1, value);
        }
        
        public string Email2
        {
            get => SocioInfo.Email2;
            set => this.SetProperty(SocioInfo, x => x.Email2, value);
        }
                
        public string CEP
        {
            get => SocioInfo.Cep;
            set => this.SetProperty(SocioInfo, x => x.Cep, value);
        }

        public string Cidade
        {
            get => SocioInfo.Cidade;
            set => this.SetProperty(SocioInfo, x => x.Cidade, value);
        }

        public string Bairro
        {
            get => SocioInfo.Bairro;
            set => this.SetProperty(SocioInfo, x => x.Bairro, value);
        }
        
        public string Endereco
        {
            get => SocioInfo.Endereco;
            set => this.SetProperty(SocioInfo, x => x.Endereco, value);
        }
                
        public string Complemento
        {
            get => SocioInfo.Complemento;
            set => this.SetProperty(SocioInfo, x => x.Complemento, value);
        }

        public string Numero
        {
            get => SocioInfo.Numero;
            set => this.SetProperty(SocioInfo, x => x.Numero, value);
        }

        /// <summary>
        /// Joins the address parts with commas and puts N before the number, so Numero "120"
        /// appears as ", N120 - " followed by the CEP. Empty parts still leave their separators in
        /// place.
        /// </summary>
        public string EnderecoCompleto => Cidade + ", " + Bairro + ", " + Endereco + ", " + Complemento + ", N" + Numero + " - " + CEP;



        /// <summary>
        /// Password entry and its confirmation; UpdateSenha requires them to match and to be
        /// non-blank.
        /// </summary>
        public string senha = "";

        public string Senha
        {
            get => senha;
            set => this.SetProperty(ref senha, value);
        }

        public string csenha = "";
        public string CSenha
        {
            get => csenha;
            set => this.SetProperty(ref csenha, value);
        }

        public AccountViewModel ()
        {
            // Cloning keeps unsaved edits away from Storage.User, which SaveInfo later compares
            // against to list the changes.
            SocioInfo = Storage.User.SocioInfo.Clone();
        }

        

        public Command EndSession => new Command(() =>
        {
            // Storage and notification tags are cleared before the login page replaces the main
            // page, so the new page starts with no session data.
            ClearSession();
            // Load the Login Page as the MainPage
            Application.Current.MainPage = new LoginPage();
        });

        private void ClearSession()
        {
            Storage.ClearAll();
            NotificationsViewModel.ClearTags();
        }

        public Command EditIt => new Command(() => {
            App.MasterVM.NavigateModal(new AccountEdit());
        });

        public Command OpenMap => new Command(async () =>
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Buscando localização");
                // Uses the saved record, not the edited clone, so the map search starts from the
                // last committed address.
                var SocioCurrentInformation = Storage.User.SocioInfo;
                var info = await SelectLocationPage.GetStartLocation(SocioCurrentInformation.Cidade + " " + SocioCurrentInformation.Bairro + " " + SocioCurrentInformation.Endereco + " " + SocioCurrentInformation.Numero + " " + SocioCurrentInformation.Cep);
                UserDialogs.Instance.HideLoading();

                App.MasterVM.NavigateModal(new SelectLocationPage(this, info));
            }
            catch (HttpRequestException httpEx)
            {
                // Only HTTP failures are caught here; the loading dialog is hidden before the
                // no-connection handling runs.
                UserDialogs.Instance.HideLoading();
                App.NoConnection();
            }
        });
    public Command SaveInfo => new Command(async () =>
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Carregando");
                Socio client = new Socio(Storage.CurrentLoggedClub.Id);
                // The server update runs first; on a failed result the command alerts and returns
                // before any mail is built or Storage changes.
                var result = await client.UpdateSocioInfo(SocioInfo);

                if (!result.Result)
                {
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert(result.Message, "Erro", null);
                    return;
                }

                var Credential = App.ContaEmail("noreply@club.example");
                using var Client = new SmtpClient("smtp.club.example", 587);
                using var mail = new MailMessage();
                Client.UseDefaultCredentials = false;
                Client.Credentials = Credential;
                Client.EnableSsl = true;

                mail.To.Add("reception@club.example");
                mail.Bcc.Add("support@club.example");

                mail.From = new MailAddress("noreply@club.example");
                mail.Subject = "Alteração dos Dados de Sócio";

                // The lead sentence names the member by the stored name. The body must be built
                // before Storage.User is replaced below, because each field of the stored record
                // is compared with the clone and only differing fields are appended, separated by
                // spaces. With no differences the body is just this lead sentence.
                var mensagem = "O sócio " + Storage.User.SocioInfo.Nome + " alterou seus dados pessoais: ";
                var usuario = Storage.User.SocioInfo;
                var usuarioAtualizado = this.SocioInfo;
                if (usuario.Nome != usuarioAtualizado.Nome)
                {
                    mensagem += "Nome          : " + usuarioAtualizado.Nome + " ";
                }

                if (usuario.Email1 != usuarioAtualizado.Email1)
                {
                    mensagem += "Email1        : " + usuarioAtualizado.Email1 + " ";
                }

                if (usuario.Email2 != usuarioAtualizado.Email2)
                {
                    mensagem += "Email2        : " + usuarioAtualizado.Email2 + " ";
                }

                if (usuario.Telefone1 != usuarioAtualizado.Telefone1)
                {
                    mensagem += "Telefone1     : " + usuarioAtualizado.Telefone1 + " ";
                }

                if (usuario.Telefone2 != usuarioAtualizado.Telefone2)
                {
                    mensagem += "Telefone2     : " + usuarioAtualizado.Telefone2 + " ";
                }

                if (usuario.Endereco != usuarioAtualizado.Endereco)
                {
                    mensagem += "Endereco      : " + usuarioAtualizado.Endereco + " ";
                }

                if (usuario.Numero != usuarioAtualizado.Numero)
                {
                    mensagem += "Numero        : " + usuarioAtualizado.Numero + " ";
                }

                if (usuario.Complemento != usuarioAtualizado.Complemento)
                {
                    mensagem += "Complemento   : " + usuarioAtualizado.Complemento + " ";
                }

                if (usuario.Bairro != usuarioAtualizado.Bairro)
                {
                    mensagem += "Bairro        : " + usuarioAtualizado.Bairro + " ";
                }

                if (usuario.Cep != usuarioAtualizado.Cep)
                {
                    mensagem += "Cep           : " + usuarioAtualizado.Cep + " ";
                }

                // Estado is compared too, although no property in this class edits it.
                if (usuario.Estado != usuarioAtualizado.Estado)
                {
                    mensagem += "Estado        : " + usuarioAtualizado.Estado + " ";
                }

                if (usuario.Cidade != usuarioAtualizado.Cidade)
                {
                    mensagem += "Cidade        : " + usuarioAtualizado.Cidade + " ";
                }

                mail.Body = mensagem;
                // A failed send only shows a toast; the save still completes below.
                try
                {
                    Client.Send(mail);
                }
                catch (System.Exception ex)
                {
                    UserDialogs.Instance.Toast(ex.Message);
                }

                UserDialogs.Instance.HideLoading();
                // Commits the edited clone as the stored record, then closes the modal edit page
                // and shows the server's message.
                Storage.User = Storage.User.SetSocioInfo(SocioInfo);
                App.MasterVM.PopModal();
                UserDialogs.Instance.Toast(result.Message);
            }
            catch (HttpRequestException httpEx)
            {
                UserDialogs.Instance.HideLoading();
                App.NoConnection();
            }
        });

        public Command UpdateSenha => new Command(async () =>
        {
            try
            {
                // Blank or whitespace-only passwords are rejected before any request is made.
                if (senha.Trim().Equals(""))
                {
                    UserDialogs.Instance.Alert("A senhas está vazia!", "Erro", null);
                    return;
                }

                if (senha != csenha)
                {
                    UserDialogs.Instance.Alert("As senhas são diferentes!", "Erro", null);
                    return;
                }

                UserDialogs.Instance.ShowLoading("Carregando");
                Socio client = new Socio(Storage.CurrentLoggedClub.Id);
                // The new password is sent on the clone's Senha field.
                SocioInfo.Senha = senha;
                var result = await client.UpdateSenha(SocioInfo);
                UserDialogs.Instance.HideLoading();

                if (!result.Result)
                {
                    UserDialogs.Instance.Alert(result.Message, "Erro", null);
                    return;
                }

                // The stored login dictionary is read, updated and assigned back so the new
                // password is persisted for later logins; both entry fields are then emptied.
                Dictionary<string, string> login = Storage.LoginInformation;
                login["Senha"] = this.senha;
                Storage.LoginInformation = login;
                this.senha = "";
                this.csenha = "";
                App.MasterVM.PopModal();
                UserDialogs.Instance.Toast(result.Message);
            }
            catch (HttpRequestException httpEx)
            {
                UserDialogs.Instance.HideLoading();
                App.NoConnection();
            }
        });
    }
}
