/*
 * Presents the current club's contact channels, addresses and newsletters, which are copied from
 * CurrentLoggedClub once at construction. A tapped item is turned into a URI and handed to the
 * device. Each OnClick overload builds its own kind of URI, and any failure shows a toast and
 * calls App.NoConnection.
 */
using DorroLix.API.Models;
using DorroLix.Services;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DorroLix.ViewModels
{
    public class CanaisViewModel : BaseViewModel
    {
        List<Atendimento> canaisAtendimento;
        List<Endereco> locaisAtendimento;
        List<Jornal> jornaisAtendimento;
        public List<Atendimento> CanaisAtendimentos
        {
            get => canaisAtendimento;
            set => SetProperty(ref canaisAtendimento, value);
        }
        public List<Endereco> LocaisAtendimentos
        {
            get => locaisAtendimento;
            set => SetProperty(ref locaisAtendimento, value);
        }
        public List<Jornal> JornaisAtendimento
        {
            get => jornaisAtendimento;
            set => SetProperty(ref jornaisAtendimento, value);
        }
        public CanaisViewModel()
        {
            // The lists are taken as-is from the club object here and are never refreshed
            // afterwards. A missing club lands in the catch.
            try
            {
                CanaisAtendimentos = CurrentLoggedClub.ContatosClub;
                LocaisAtendimentos = CurrentLoggedClub.EnderecosClub;
                JornaisAtendimento = CurrentLoggedClub.JornaisClub;
            }
            catch
            {
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(06)");
                App.NoConnection();
            }
        }

        internal void OnClick(Atendimento canal)
        {
            try
            {
                // Only an exact, case-sensitive Tipo of URL opens Text as a web address. Every
                // other type is dialled as a phone number, and a null Tipo throws into the catch.
                if (canal.Tipo.Equals("URL"))
                {
                    Device.OpenUri(new Uri(canal.Text));
                }
                else
                    Device.OpenUri(new Uri("tel: " + canal.Text));
            }
            catch
            {
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(06)");
                App.NoConnection();
            }
        }
        internal void OnClick(Jornal jornal)
        {
            try
            {
                // The newsletter's link must be an absolute URI, or the Uri constructor throws
                // into the catch.
                Device.OpenUri(new Uri(jornal.link));
            }
            catch
            {
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(06)");
                App.NoConnection();
            }
        }
        internal void OnClick(Endereco canal)
        {
            try
            {
                // In the geo URI form, 0,0 with a q parameter asks the map app to search for the
                // address text rather than go to a position.
                Device.OpenUri(new Uri("geo:0,0?q=" + canal.EnderecoCompleto));
            }
            catch
            {
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(06)");
                App.NoConnection();
            }
        }
    }
}
