/*
 * Drives the login screen: two fields collect the título and password, one command checks them and
 * logs in, another asks the API to send a new password, and a stored login is replayed silently on
 * start. Success stores the member, the club and the login, sends the push tags and swaps MainPage
 * for the menu page; a connection failure shows the no-connection alert.
 */
using Acr.UserDialogs;
using DorroLix.API.Models;
using DorroLix.Services;
using DorroLix.Services.API;
using DorroLix.Views;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DorroLix.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        public class InputType
        {
            /// <summary>
            /// The defaults give a plain keyboard with no masking, so only the fields that differ
            /// set them.
            /// </summary>
            public Keyboard XamarinType { get; set; } = Keyboard.Default;
            public bool IsPassword { get; set; }
        }

        public class LoginField
        {
            /// <summary>
            /// Key is the name under which the field's value is posted to the login route.
            /// </summary>
            public string Key { get; set; }
            public string Label { get; set; }
            public string PlaceHolder { get; set; }
            public InputType InputType { get; set; } = new InputType();
            public string Value { get; set; }
        }

        public List<LoginField> LoginFields { get; } = new List<LoginField>
        {
            new LoginField { Key = "Titulo", Label = "Título", PlaceHolder = "Número do título", InputType = new InputType { XamarinType = Keyboard.Numeric } },
            new LoginField { Key = "Senha", Label = "Senha", PlaceHolder = "Sua senha", InputType = new InputType { IsPassword = true } },
        };

        /// <summary>With a stored login the member is logged in again without being asked.</summary>
        public LoginViewModel()
        {
            // A copy gets the silent flag, so the stored dictionary itself is not changed; the
            // call is not awaited, so the constructor returns at once and the login finishes
            // later.
            if (Storage.LoginInformation != null)
                LoginSucceeded(new Dictionary<string, string>(Storage.LoginInformation) { ["silent"] = "true" });
        }

        public Command OpenMainScreen => new Command(async () =>
        {
            // Blank or whitespace-only fields stop here, before any request; values are trimmed
            // before they are sent.
            if (LoginFields.Any(f => string.IsNullOrWhiteSpace(f.Value)))
            {
                await UIOperationFailed("Preencha o título e a senha");
                return;
            }
            await LoginSucceeded(LoginFields.ToDictionary(f => f.Key, f => f.Value.Trim()));
        });

        public Command SolicitarSenha => new Command(async () =>
        {
            var titulo = LoginFields.First(f => f.Key == "Titulo").Value;
            if (string.IsNullOrWhiteSpace(titulo))
            {
                await UIOperationFailed("Informe o título para receber a nova senha");
                return;
            }
            try
            {
                UserDialogs.Instance.ShowLoading("Enviando");
                var result = await new ClubAccess().NovaSenha(titulo.Trim());
                UserDialogs.Instance.HideLoading();
                // The API's Result picks the alert title, and its Message is shown either way.
                await UserDialogs.Instance.AlertAsync(result.Message, result.Result ? "Nova senha" : "Erro", "OK");
            }
            catch (HttpRequestException)
            {
                UserDialogs.Instance.HideLoading();
                App.NoConnection();
            }
        });

        /// <summary>
        /// Logs in with the data (key "silent" shows no loading); on success stores the member, the club and
        /// the login, sends the push tags unless the member turned them off, and opens the main page.
        /// </summary>
        public async Task LoginSucceeded(Dictionary<string, string> data)
        {
            try
            {
                // Remove returns true only when the key was there, so a silent login both skips
                // the loading dialog and drops the flag before the data is posted or stored.
                if (!data.Remove("silent"))
                    UserDialogs.Instance.ShowLoading("Entrando");
                var access = new ClubAccess();
                var result = await access.Login(data);
                if (!result.Result)
                {
                    // UIOperationFailed also hides the loading dialog shown above.
                    await UIOperationFailed(result.Message);
                    return;
                }
                // The club is fetched before anything is stored, so a failure here leaves the
                // previously stored login as it was.
                Storage.CurrentLoggedClub = await access.ClubAsync();
                Storage.User = new User().SetSocioInfo(result.UserInfo);
                Storage.LoginInformation = data;
                // Null, when the member never chose, counts as yes, so tags are sent unless
                // Receber is false.
                if (Storage.Receber != false)
                    NotificationsViewModel.SendTags();
                UserDialogs.Instance.HideLoading();
                // Replacing MainPage removes the login page from the app.
                Application.Current.MainPage = new MainPage();
            }
            catch (HttpRequestException)
            {
                UserDialogs.Instance.HideLoading();
                App.NoConnection();
            }
        }

        public async Task UIOperationFailed(string message)
        {
            UserDialogs.Instance.HideLoading();
            await UserDialogs.Instance.AlertAsync(message, "Erro", "OK");
        }
    }
}
