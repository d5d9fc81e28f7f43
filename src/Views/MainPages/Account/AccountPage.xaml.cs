using DorroLix.ViewModels;
using System;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.Account
{
    public partial class AccountPage : ContentPage
    {
        AccountViewModel vm;

        public AccountPage()
        {
            InitializeComponent();
        }

        /// <summary>Shows the stored data, new each time, so what AccountEdit saved shows on return.</summary>
        protected override void OnAppearing() => BindingContext = vm = new AccountViewModel();

        void AlterarSenha_Clicked(object sender, EventArgs e) => App.MasterVM.NavigateModal(new SenhaPage(vm));
    }
}
