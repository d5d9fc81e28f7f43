/*
 * Builds its XAML layout and binds it to a new AulasViewModel made for each page.
 */
using DorroLix.ViewModels;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.MinhasAulas
{
    public partial class AulasPage : ContentPage
    {
        public AulasPage()
        {
            InitializeComponent();
            BindingContext = new AulasViewModel();
        }
    }
}
