using DorroLix.ViewModels;
using System;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.Account
{
    public partial class AccountPage : ContentPage
    {
        readonly AccountViewModel vm;

        public AccountPage()
        {
            InitializeComponent();
            BindingContext = vm = new AccountViewModel();
        }

        void AlterarSenha_Clicked(object sender, EventArgs e) => App.MasterVM.NavigateModal(new SenhaPage(vm));
    }
}
