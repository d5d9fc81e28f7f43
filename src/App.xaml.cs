using Acr.UserDialogs;
using System.Collections.Generic;
using System.Net;
using DorroLix.ViewModels;
using DorroLix.Views.LoginPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace DorroLix
{
    public partial class App : Application
    {
        /// <summary>Base URL of the club's API, ending in "/"; the host may point it elsewhere.</summary>
        public static string URLBaseGeral = "https://api.clube.example/api/";

        /// <summary>Passwords of the club's mail accounts by account, a setting the host gives; the app holds none.</summary>
        public static readonly Dictionary<string, string> SenhasEmail = new Dictionary<string, string>();

        /// <summary>The login of one of the club's mail accounts, its password taken from SenhasEmail.</summary>
        public static NetworkCredential ContaEmail(string conta) =>
            new NetworkCredential(conta, SenhasEmail.TryGetValue(conta, out var senha) ? senha : null);

        /// <summary>The side menu's view model, set by its constructor.</summary>
        public static MasterViewModel MasterVM { get; set; }

        public App()
        {
            InitializeComponent();
            MainPage = new LoginPage();
        }

        public static void NoConnection() =>
            UserDialogs.Instance.Alert("Não foi possível falar com o servidor do clube. Verifique sua conexão e tente de novo.", "Sem conexão", "OK");
    }
}
