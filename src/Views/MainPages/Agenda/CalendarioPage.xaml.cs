/*
 * Builds its XAML layout and binds it to a new CalendarioViewModel made for each page.
 */
using DorroLix.ViewModels;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.Agenda
{
    public partial class CalendarioPage : ContentPage
    {

        public CalendarioPage()
        {
            InitializeComponent();
            BindingContext = new CalendarioViewModel();
        }
    }
}
