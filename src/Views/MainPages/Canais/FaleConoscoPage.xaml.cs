/*
 * Builds its XAML layout and binds it to a new FaleConoscoViewModel made for each page.
 */
using DorroLix.ViewModels;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.Canais
{
    public partial class FaleConoscoPage : ContentPage
    {

        public FaleConoscoPage()
        {
            InitializeComponent();
            BindingContext = new FaleConoscoViewModel();
        }
    }
}
