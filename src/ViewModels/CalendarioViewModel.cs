/*
 * Keeps a month that the user steps forward or back and exposes it as a month-and-year label in
 * the current culture.
 */
using DorroLix.Services.API;
using DorroLix.Services;
using Acr.UserDialogs;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorroLix.ViewModels
{
    class CalendarioViewModel : BaseViewModel
    {
        /// <summary>
        /// The field is static, so every instance shares one month, and a new view model resumes at
        /// the month the last one reached.
        /// </summary>
        public static DateTime currentDate = DateTime.Now;

        /// <summary>
        /// The label is computed from currentDate, so each command raises its change by name after
        /// stepping.
        /// </summary>
        public string CurrentDate => currentDate.ToString("MMMM, yyyy", CultureInfo.CurrentCulture);

        public Command GoNext => new Command(() =>
        {
            try
            {
                // AddMonths clamps the day, so a 31st moved one month ahead lands on the last day
                // of a shorter month.
                currentDate = currentDate.AddMonths(1);
                OnPropertyChanged("CurrentDate");
            }
            catch
            {
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(08)");
                App.NoConnection();
            }
        });

        public Command GoBack => new Command(() =>
        {
            try
            {
                currentDate = currentDate.AddMonths(-1);
                OnPropertyChanged("CurrentDate");
            }
            catch
            {
                UserDialogs.Instance.Toast("Favor reiniciar o processo!(08)");
                App.NoConnection();
            }
        });
    }
}
