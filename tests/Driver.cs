// Drives the app on the phone stand-in as a person does, against the ClubServer stand-in (bash stubs/start).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using MimeKit;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorroLix.Tests
{
    public static class Phone
    {
        static readonly StringWriter console = new StringWriter();
        public static string Screen = "";
        public static string ClubServerDir => Path.GetDirectoryName(global::Phone.Host.CertPath);
        public static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:5080/api/") };

        /// <summary>Starts the app logged out, with the given answers for dialogs; returns the screen.</summary>
        public static string Fresh(string answers = "")
        {
            global::Phone.Host.Start();
            Console.SetOut(console);
            Answers(answers);
            if (Xamarin.Forms.Application.Current != null)
                Services.Storage.ClearAll();
            File.Delete(global::Phone.Host.StatePath);
            return Screen = global::Phone.Host.Launch();
        }

        public static void Answers(string answers) => Console.SetIn(new StringReader(answers.Replace(";", "\n")));

        /// <summary>Runs commands (";" between them); returns the screen and what the dialogs printed meanwhile.</summary>
        public static string Do(string commands)
        {
            console.GetStringBuilder().Clear();
            foreach (var c in commands.Split(';'))
                Screen = global::Phone.Host.Run(c);
            return console + Screen;
        }

        /// <summary>Runs the steps with the club API unreachable, as with no network; the overlay must not stay up.</summary>
        public static void Offline(Func<string> steps)
        {
            var api = DorroLix.App.URLBaseGeral;
            global::Phone.Host.Start("http://127.0.0.1:9/api/");
            try { Screen = steps(); }
            finally { global::Phone.Host.Start(api); }
            Assert.Contains("Sem conexão", Screen);
            Assert.DoesNotContain("a tela está bloqueada", Screen);
        }

        public static string M(int months, string format = "MMyyyy") => DateTime.Now.AddMonths(months).ToString(format, new CultureInfo("pt-BR"));

        /// <summary>The number of the first thing on screen whose line contains the text.</summary>
        public static int N(string text) =>
            int.Parse(Regex.Match(Screen, @"\[(\d+)\][^\n]*" + Regex.Escape(text)).Groups[1].Value);

        public static string Tap(string text) => Do(N(text).ToString());

        public static string Type(string field, string text) => Do($"type {N(field)} {text}");

        public static string Login(string titulo, string senha)
        {
            Fresh();
            Type("Número do título", titulo);
            Type("Sua senha", senha);
            return Tap("Entrar");
        }

        /// <summary>Opens a screen from the side menu.</summary>
        public static string Open(string category, string entry)
        {
            Do("menu");
            Tap("# " + category);
            return Tap(entry);
        }

        public static int Mails => Directory.Exists(Path.Combine(ClubServerDir, "mail")) ? Directory.GetFiles(Path.Combine(ClubServerDir, "mail")).Length : 0;

        /// <summary>The newest message the relay kept.</summary>
        public static MimeMessage LastMail() =>
            MimeMessage.Load(Directory.GetFiles(Path.Combine(ClubServerDir, "mail")).OrderBy(f => f).Last());

        public static JToken Get(string route) => JToken.Parse(Http.GetStringAsync(route).Result);
    }
}
