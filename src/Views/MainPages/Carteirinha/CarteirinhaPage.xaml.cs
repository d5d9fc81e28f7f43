/*
 * Builds its XAML layout and binds it to a new CarteirinhaViewModel made for each page.
 */
using DorroLix.ViewModels;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.Carteirinha
{
    public partial class CarteirinhaPage : ContentPage
    {

        public CarteirinhaPage()
        {
            InitializeComponent();
            BindingContext = new CarteirinhaViewModel();
        }
    }
}
