/*
 * Edit page for the member's account, bound to a new AccountViewModel.
 */
using DorroLix.ViewModels;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.Account
{
    public partial class AccountEdit : ContentPage
    {
        public AccountEdit()
        {
            InitializeComponent();
            BindingContext = new AccountViewModel();
        }
    }
}
