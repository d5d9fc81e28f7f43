/*
 * Binds the page to its own CanaisViewModel, kept in vm, and hands each tapped item to the OnClick
 * overload for Atendimento, Endereco or Jornal; an item of another type makes the cast throw.
 */
using DorroLix.ViewModels;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.Canais
{
    public partial class CanaisPage : ContentPage
    {
        readonly CanaisViewModel vm;

        void Canal_Tapped(object sender, ItemTappedEventArgs e) => vm.OnClick((API.Models.Atendimento)e.Item);
        void Local_Tapped(object sender, ItemTappedEventArgs e) => vm.OnClick((API.Models.Endereco)e.Item);
        void Jornal_Tapped(object sender, ItemTappedEventArgs e) => vm.OnClick((API.Models.Jornal)e.Item);

        public CanaisPage()
        {
            InitializeComponent();
            BindingContext = vm = new CanaisViewModel();
        }
    }
}
