/*
 * Routes taps from menu lists on a page bound to a MasterViewModel. A menu item either does
 * nothing when disabled, runs its own action, or navigates to its page. A separate list of name
 * and type pairs opens pages modally. The field SelectedNavigationMenu remembers the last
 * navigated item so that non-navigating taps can restore the list highlight to it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorroLix.Controls;
using DorroLix.Models;
using DorroLix.ViewModels;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace DorroLix.Views.MainPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMasterMenu : ContentPage
    {
        private MasterViewModel vm;
        /// <summary>
        /// Updated only after a navigating tap; it stays null until the first one.
        /// </summary>
        private NavigationMenuItem SelectedNavigationMenu;

        public MainMasterMenu(MasterViewModel vm)
        {
            InitializeComponent();
            this.vm = vm;
            BindingContext = vm;
        }

        public void ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var navigationItem = (e.Item as NavigationMenuItem);
            // A disabled tap leaves navigation unchanged and moves the highlight back to the
            // current page's item.
            if (!navigationItem.IsEnabled)
            {
                this.KeepSelection(sender);
                return;
            }
            // An item without a page is treated as a command, so the highlight returns to the
            // current page's item.
            if (navigationItem.Page == null)
            {
                navigationItem.Action();
                this.KeepSelection(sender);
                return;
            }
            vm.NavigateStill(navigationItem.Page);
            SelectedNavigationMenu = navigationItem;
        }

        private void KeepSelection(object sender)
        {
            ((sender as ListView)).SelectedItem = SelectedNavigationMenu;
        }

        public void ItemPopTapped(object sender, ItemTappedEventArgs e)
        {
            // The pair's Value is the type passed to NavigateModal, and the list's selection is
            // cleared afterward.
            var navigationItem = (KeyValuePair<string, Type>)e.Item;
            vm.NavigateModal(navigationItem.Value);
            ((sender as ListView)).SelectedItem = null;
        }
    }
}
