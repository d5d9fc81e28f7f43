// Stand-in for Acr.UserDialogs (not served here): dialogs print to the console, a confirm reads its answer
// as the next line ("s"/"sim" or the OK text means yes).
using System;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        /// <summary>The loading overlay's text while it is up (the phone shows it over the page), else null.</summary>
        public string Loading { get; private set; }

        public void ShowLoading(string title = null) => Console.WriteLine($"[{Loading = title ?? "Carregando"}...]");
        public void HideLoading() => Loading = null;
        public void Alert(string message, string title = null, string okText = null) =>
            Console.WriteLine($"alerta: {(title == null ? "" : title + ": ")}{message}");
        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }
        public void Toast(string message) => Console.WriteLine($"aviso: {message}");
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            Console.WriteLine($"confirmar: {(title == null ? "" : title + ": ")}{message} [{okText ?? "OK"}/{cancelText ?? "Cancelar"}]");
            var answer = Console.ReadLine()?.Trim().ToLowerInvariant();
            Console.WriteLine("< " + answer);
            return Task.FromResult(answer == "s" || answer == "sim" || answer == okText?.ToLowerInvariant());
        }
    }
}
