/*
 * Loads the club's notifications in pages of ten and the member's own list, adds the next page on
 * request, marks one of the member's notifications when tapped and reloads the list, and sets or
 * removes the push tags that tie the device to the member and the club.
 */
using Acr.UserDialogs;
using Com.OneSignal;
using DorroLix.API.Models;
using DorroLix.Services;
using DorroLix.Services.API;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;

namespace DorroLix.ViewModels
{
    /// <summary>The club's notifications, a page at a time, and the member's own, which a tap marks read.</summary>
    public class NotificationsViewModel : BaseViewModel
    {
        const string TagTitulo = "titulo", TagClub = "club";
        /// <summary>
        /// Page size; from is the offset of the last page loaded and starts at 0.
        /// </summary>
        const int count = 10;
        int from;
        NotificationAPI controller;
        List<Notification> notificacoes, minhasNotificacoes;

        public List<Notification> Notificacoes
        {
            get => notificacoes;
            set => SetProperty(ref notificacoes, value);
        }

        public List<Notification> MinhasNotificacoes
        {
            get => minhasNotificacoes;
            set => SetProperty(ref minhasNotificacoes, value);
        }

        public NotificationsViewModel()
        {
            // The club must be stored before this view model is built, since its Id comes from
            // Storage.
            controller = new NotificationAPI(CurrentLoggedClub.Id);
            LoadInfo();
        }

        /// <summary>
        /// Runs from the constructor without being awaited, so both lists arrive later through
        /// PropertyChanged.
        /// </summary>
        async void LoadInfo()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Carregando");
                Notificacoes = await controller.GetNotifications(from, count);
                MinhasNotificacoes = await controller.GetNotificationsByTitulo(User.SocioInfo.Titulo);
                UserDialogs.Instance.HideLoading();
            }
            catch (HttpRequestException)
            {
                UserDialogs.Instance.HideLoading();
                App.NoConnection();
            }
        }

        public Command Proximas => new Command(async () =>
        {
            try
            {
                // The offset moves only after the fetch succeeds, so a failed request can be
                // retried for the same page; from 0, this asks with offset 10 and count 10, then
                // from becomes 10.
                var next = await controller.GetNotifications(from + count, count);
                from += count;
                // A new list is assigned instead of adding to the old one, since SetProperty
                // raises a change only when the reference differs.
                Notificacoes = Notificacoes.Concat(next).ToList();
            }
            catch (HttpRequestException)
            {
                App.NoConnection();
            }
        });

        internal async void OnClick(Notification notification)
        {
            try
            {
                await controller.SetNotificationsByTitulo(User.SocioInfo.Titulo, notification.Id);
                MinhasNotificacoes = await controller.GetNotificationsByTitulo(User.SocioInfo.Titulo);
            }
            catch (HttpRequestException)
            {
                App.NoConnection();
            }
        }

        /// <summary>Sends the logged member's push tags: his título and his club.</summary>
        public static void SendTags() => OneSignal.Current.SendTags(new Dictionary<string, string>
        {
            [TagTitulo] = Storage.User.SocioInfo.Titulo,
            [TagClub] = Storage.CurrentLoggedClub.Id.ToString()
        });

        /// <summary>Removes the member's push tags.</summary>
        public static void ClearTags() => OneSignal.Current.DeleteTags(new List<string> { TagTitulo, TagClub });
    }
}
