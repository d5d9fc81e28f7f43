/*
 * Binds its XAML layout to an AulasViewModel passed in by the caller instead of creating one.
 */
using DorroLix.ViewModels;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.MinhasAulas
{
    public partial class AulasLista : ContentPage
    {
        public AulasLista(AulasViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }
    }
}
