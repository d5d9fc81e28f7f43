/*
 * Binds the page to its own MaterialViewModel, kept in vm, and passes each tapped item, cast to
 * Material, to its OnClick.
 */
using DorroLix.ViewModels;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.MapaCarga
{
    public partial class MaterialPage : ContentPage
    {
        readonly MaterialViewModel vm;

        public MaterialPage()
        {
            InitializeComponent();
            BindingContext = vm = new MaterialViewModel();
        }

        void Material_Tapped(object sender, ItemTappedEventArgs e) => vm.OnClick((API.Models.Material)e.Item);
    }
}
