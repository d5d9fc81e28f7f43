/*
 * Lists the logged-in member's expense items for a date that the user steps one month at a time.
 * GoNext and GoBack change currentDate, refresh the month label and reload. Each load asks a
 * MeusGastos client for the items of the member's titulo at currentDate under the "gastos" key.
 */
using DorroLix.API.Models;
using DorroLix.Services.API;
using DorroLix.Services;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using Xamarin.Forms;

namespace DorroLix.ViewModels
{
    public class GastosViewModel : BaseViewModel
    {
        MeusGastos controller;
        List<GastosItem> _gastos;
        public List<GastosItem> Gastos
        {
            get => _gastos;
            set => SetProperty(ref _gastos, value);
        }
        /// <summary>
        /// Kept per instance and starting at the current time, unlike the calendar's shared static
        /// date.
        /// </summary>
        DateTime currentDate = DateTime.Now;

        public string CurrentDate => currentDate.ToString("MMMM, yyyy", CultureInfo.CurrentCulture);

        public Command GoNext => new Command(() =>
        {
            currentDate = currentDate.AddMonths(1);
            OnPropertyChanged("CurrentDate");
            // LoadInfo is not awaited, so the label changes at once and the list updates when the
            // request finishes.
            LoadInfo();
        });
        public Command GoBack => new Command(() =>
        {
            currentDate = currentDate.AddMonths(-1);
            OnPropertyChanged("CurrentDate");
            LoadInfo();
        });

        public GastosViewModel()
        {
            try
            {
                LoadInfo();
            }
            catch
            {
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(04)");
                App.NoConnection();
            }
        }

        async void LoadInfo()
        {
            try
            {
                var titulo = User.SocioInfo.Titulo;
                var clubId = CurrentLoggedClub.Id;
                // A new client is built on every load from the current club id. Any failure hides
                // the loading dialog, calls App.NoConnection and leaves Gastos as it was.
                controller = new MeusGastos(clubId);
                UserDialogs.Instance.ShowLoading("Carregando");
                Gastos = await controller.ItemsAsync(titulo, currentDate, "gastos");
                UserDialogs.Instance.HideLoading();
            }
            catch
            {
                UserDialogs.Instance.HideLoading();
                App.NoConnection();
            }
        }

       
    }
}
