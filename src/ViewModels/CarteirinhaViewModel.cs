/*
 * Shows a member card together with a QR code for it. The constructor loads the logged-in member's
 * related members and selects the first, which fetches that member's card. Setting Carteirinha
 * raises the derived name, photo, validity and titulo properties and regenerates the QR image. The
 * image comes from a remote QR service, fed a payload built from the card and its validity date. A
 * failure at each step shows a toast and calls App.NoConnection.
 */
using DorroLix.API.Models;
using DorroLix.Models;
using DorroLix.Services.API;
using DorroLix.Services;
using Acr.UserDialogs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Web;
using Xamarin.Forms;

namespace DorroLix.ViewModels
{
    public class CarteirinhaViewModel : BaseViewModel
    {
        Carteirinha carteirinha;
        /// <summary>Carteirinha API</summary>
        CarteirinhaAPI controllerCarteirinha;
        /// <summary>Socio API</summary>
        Socio controllerSocio;
        /// <summary>Lista de Socios para Picker</summary>
        List<SocioShort> listaDeAfiliados;
        /// <summary>QRCode Url img</summary>
        ImageSource qrcode;
        /// <summary>Socio para Picker</summary>
        SocioShort selectedSocio;

        /// <summary>Lista de Socios para Picker</summary>
        public List<SocioShort> ListaDeAfiliados
        {
            get => listaDeAfiliados;
            set => SetProperty(ref listaDeAfiliados, value);
        }
        /// <summary>Carteirinha model</summary>
        public Carteirinha Carteirinha
        {
            get => carteirinha;
            // The four computed properties read through Carteirinha, so the callback raises them
            // by name. It then starts the QR refresh, which runs asynchronously.
            set => SetProperty(ref carteirinha, value, () =>
            {
                OnPropertyChanged("NomeCompleto");
                OnPropertyChanged("FotoUrl");
                OnPropertyChanged("Validade");
                OnPropertyChanged("Titulo");
                UpdateQRCodeImage();
            });
        }

        /// <summary>Update QRCode</summary>
        async void UpdateQRCodeImage()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Carregando QR");
                // Only the CarteirinhaForQR projection of the card goes into the payload,
                // serialized as JSON.
                CarteirinhaForQR car = new CarteirinhaForQR(Carteirinha);
                var data = JsonConvert.SerializeObject(car);
                // The payload is a fixed two-line header, the JSON, a blank line and a readable
                // validity line. It is URL-encoded as a whole because it travels in the query
                // string.
                var dataForEncode = HttpUtility.UrlEncode("v1\n" +
                                                          "SGAMobile|carteirinha\n" + 
                                                          data +
                                                          "\n\n" + 
                                                          $"Validade da carteirinha: {this.Validade}");
                // Requests a square image of 700 by 700 pixels with a margin of 15.
                var size = 700;
                var requestUrl = $"http://api.qrserver.com/v1/create-qr-code/?data={dataForEncode}&size={size}x{size}&margin=15";
                using var httpCli = new HttpClient();
                using var response = await httpCli.GetAsync(requestUrl);
                // The bytes are copied into a MemoryStream so the image outlives the disposed HTTP
                // response. The FromStream lambda returns this same stream every time it is
                // called.
                var stream = new MemoryStream(await response.Content.ReadAsByteArrayAsync());
                UserDialogs.Instance.HideLoading();
                QRCode = ImageSource.FromStream(() => stream);
            }
            catch
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(05)");
                App.NoConnection();
            }
        }

        /// <summary>User object</summary>
        public object UserD { get; private set; }

        /// <summary>
        /// Each derived property yields null while no card is loaded. Validade uses the current
        /// culture's short date format.
        /// </summary>
        public string NomeCompleto => Carteirinha?.NomeCompleto;
        public string FotoUrl => Carteirinha?.Foto;
        public string Validade => Carteirinha?.Validade?.ToShortDateString();
        public string Titulo => Carteirinha?.Titulo.ToString();
        public ImageSource QRCode
        {
            get => qrcode;
            set => SetProperty(ref qrcode, value);
        }
        public SocioShort SelectedSocio
        {
            get => selectedSocio;
            // Picking a member fetches that member's card by Titulo and assigns it to Carteirinha,
            // which chains into the QR refresh.
            set => SetProperty(ref selectedSocio, value, async () =>
            {
                try
                {
                    Carteirinha = await controllerCarteirinha.CarteirinhaAsync(value.Titulo);
                }
                catch
                {
                    UserDialogs.Instance.Toast("Favor reiniciar o processo!(05)");
                    App.NoConnection();
                }
            });
        }

        public Command CloseCard => new Command(() =>
        {
            Xamarin.Forms.Application.Current.MainPage = new Views.MainPage();
        });

        public CarteirinhaViewModel()
        {
            try
            {
                LoadInfo();
            }
            catch
            {
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(05)");
                App.NoConnection();
            }
        }

        async void LoadInfo()
        {
            try
            {
                var titulo = User.SocioInfo.Titulo;
                var clubId = CurrentLoggedClub.Id;
                controllerCarteirinha = new CarteirinhaAPI(clubId);
                controllerSocio = new Socio(clubId);
                UserDialogs.Instance.ShowLoading("Carregando");
                ListaDeAfiliados = await controllerSocio.RelatedAsync(titulo);
                // The first related member is selected automatically, so a card shows up without
                // any user input. An empty list throws here and ends in the catch.
                SelectedSocio = ListaDeAfiliados[0];
                UserDialogs.Instance.HideLoading();
            }
            catch
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(05)");
                App.NoConnection();
            }
        }
    }
}
