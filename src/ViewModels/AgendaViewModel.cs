/*
 * Shows a monthly agenda image fetched as a string from the club service, with commands that step
 * the shown month forward or back within a fixed window. The month is held in a static field
 * shared by all instances, so it survives recreating the view model. Each step updates it, raises
 * the CurrentDate change and reloads. LoadInfo stores the fetched string in Agenda and reports
 * whether anything came back, which the navigation commands put into Funcionando.
 */
using DorroLix.Services;
using DorroLix.Services.API;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using FFImageLoading.Forms;

namespace DorroLix.ViewModels
{
    public class AgendaViewModel : BaseViewModel
    {
        private string agenda;
        private bool funcionando;

        public string Agenda
        {
            get => agenda;
            set => this.SetProperty(ref agenda, value);
        }

        public bool Funcionando
        {
            get => funcionando;
            set => this.SetProperty(ref funcionando, value);
        }

        /// <summary>
        /// Static, so the chosen month carries over between instances of this view model; it keeps
        /// the time of day from creation.
        /// </summary>
        public static DateTime currentDate = DateTime.Now;
        /// <summary>
        /// Month as two digits followed by the four-digit year.
        /// </summary>
        public string CurrentDate => currentDate.ToString("MMyyyy");

        public AgendaViewModel()
        {
            try
            {
                LoadInfo();
            }
            catch
            {
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(08)");
                App.NoConnection();
            }
        }
        public Command GoNext => new Command(async () => {
            try
            {
                // Moves forward only while the shown month is not past the current one, so the
                // furthest month reachable is the next one. A step from there would land two
                // months ahead and is refused.
                if (currentDate.AddMonths(1) <= DateTime.Now.AddMonths(1))
                {
                    currentDate = currentDate.AddMonths(1);
                    OnPropertyChanged("CurrentDate");
                    Funcionando = await LoadInfo();
                }
            }
            catch
            {
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(08)");
                App.NoConnection();
            }
        });

        public Command GoBack => new Command(async () => {
            try
            {
                // Today is midnight while currentDate keeps a time of day, so stepping back
                // reaches six months before today and a seventh step is refused.
                if (currentDate.AddMonths(-1) >= DateTime.Today.AddMonths(-6))
                {
                    currentDate = currentDate.AddMonths(-1);
                    OnPropertyChanged("CurrentDate");
                    Funcionando = await LoadInfo();
                }
            }
            catch
            {
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(08)");
                App.NoConnection();
            }
        });

        private async Task<bool> LoadInfo()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Carregando");
                var access = new ClubAccess();
                string imagem = "";
                try
                {
                    // The month is zero-padded, so month 3 is sent as "03".
                    imagem = await access.GetAgendaImagem(currentDate.Month.ToString().PadLeft(2, '0'), currentDate.Year.ToString());
                    UserDialogs.Instance.HideLoading();
                }
                catch
                {
                    // A failed fetch leaves imagem empty, so LoadInfo still finishes and returns
                    // false.
                    UserDialogs.Instance.HideLoading();
                    App.NoConnection();
                }

                var image = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    CacheDuration = TimeSpan.FromDays(30),
                    DownsampleToViewSize = true,
                    RetryCount = 0,
                    RetryDelay = 250,
                    BitmapOptimizations = false,
                    Source = ImageSource.FromStream(() => { 
                        byte[] bytes = Convert.FromBase64String(imagem);
                        return new MemoryStream(bytes);
                    })
                };

                Agenda = imagem;
                UserDialogs.Instance.HideLoading();
                // An empty string counts as no agenda found.
                return imagem != "";
            }
            catch(Exception ex)
            {
                // Any other failure also returns false after a toast with the exception message.
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Toast($"Agenda não encontrada {ex.Message}");
                return false;
            }
        }
    }
}
