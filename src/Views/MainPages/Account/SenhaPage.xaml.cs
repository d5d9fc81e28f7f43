/*
 * Binds its XAML layout to an AccountViewModel passed in by the caller instead of creating one.
 */
using DorroLix.ViewModels;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.Account
{
    public partial class SenhaPage : ContentPage
    {
        public SenhaPage(AccountViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }
    }
}
