using DorroLix.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace DorroLix.Views.MainPages.Account
{
    /// <summary>A map with a pin on the member's address; a tap moves it, Confirmar hands the address found there to the account.</summary>
    public partial class SelectLocationPage : ContentPage
    {
        readonly AccountViewModel vm;
        string endereco;

        public static async Task<Position> GetStartLocation(string address) =>
            (await new Geocoder().GetPositionsForAddressAsync(address)).FirstOrDefault();

        public SelectLocationPage(AccountViewModel vm, Position start)
        {
            InitializeComponent();
            this.vm = vm;
            map.MapClicked += (sender, e) => MoveTo(e.Point);
            MoveTo(start);
        }

        async void MoveTo(Position position)
        {
            endereco = (await new Geocoder().GetAddressesForPositionAsync(position)).FirstOrDefault();
            map.Pins.Clear();
            map.Pins.Add(new Pin { Label = "Endereço", Address = endereco, Position = position });
            lblEndereco.Text = endereco;
        }

        /// <summary>The address reads "Endereço, Número - Bairro, Cidade - UF, CEP".</summary>
        void Confirmar_Clicked(object sender, EventArgs e)
        {
            var parts = endereco.Split(new[] { ", ", " - " }, StringSplitOptions.None);
            vm.Endereco = parts[0];
            vm.Numero = parts[1];
            vm.Bairro = parts[2];
            vm.Cidade = parts[3];
            vm.CEP = parts[5];
            App.MasterVM.PopModal();
        }
    }
}
