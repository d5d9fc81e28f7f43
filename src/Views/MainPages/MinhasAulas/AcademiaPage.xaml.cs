/*
 * Builds its XAML layout and binds it to a new AulasViewModel made for each page.
 */
using DorroLix.ViewModels;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.MinhasAulas
{
    public partial class AcademiaPage : ContentPage
    {
        public AcademiaPage()
        {
            InitializeComponent();
            BindingContext = new AulasViewModel();
        }
    }
}
