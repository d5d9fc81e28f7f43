/*
 * Builds its XAML layout and binds it to a new AgendaViewModel made for each page.
 */
using DorroLix.ViewModels;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.Agenda
{
    public partial class AgendaPage : ContentPage
    {

        public AgendaPage()
        {
            InitializeComponent();
            BindingContext = new AgendaViewModel();
        }
    }
}
