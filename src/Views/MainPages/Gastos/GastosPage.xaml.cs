/*
 * Builds its XAML layout and binds it to a new GastosViewModel made for each page.
 */
using DorroLix.ViewModels;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.Gastos
{
    public partial class GastosPage : ContentPage
    {

        public GastosPage()
        {
            InitializeComponent();
            BindingContext = new GastosViewModel();
        }
    }
}
