/*
 * Binds the page to its own NotificationsViewModel, kept in vm, and passes each tapped item, cast
 * to Notification, to its OnClick.
 */
using DorroLix.ViewModels;
using Xamarin.Forms;

namespace DorroLix.Views.MainPages.Notificacoes
{
    public partial class NotificationsPage : ContentPage
    {
        readonly NotificationsViewModel vm;

        void Minha_Tapped(object sender, ItemTappedEventArgs e) => vm.OnClick((API.Models.Notification)e.Item);

        public NotificationsPage()
        {
            InitializeComponent();
            BindingContext = vm = new NotificationsViewModel();
        }
    }
}
