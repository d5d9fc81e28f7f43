/*
 * Walks the Pousada booking flow (guests, rooms, dates, review and confirmation) and checks the
 * totals, the room checks, the stored booking with its PDF and mail, and the date format sent to
 * the server.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;
using Xunit;
using static DorroLix.Tests.Phone;

namespace DorroLix.Tests
{
    public class PousadaTests
    {
        /// <summary>
        /// Logs in, expands the Pousada header, opens the entry right below it, ticks each guest
        /// and continues to room selection.
        /// </summary>
        static string Hospedes(string t, string s, params string[] nomes)
        {
            Login(t, s);
            Do("menu");
            Tap("# Pousada");
            // The first entry under the header has the header's number plus one.
            Do($"{N("# Pousada") + 1}");
            foreach (var n in nomes) Tap(n);
            return Tap("Continuar");
        }

        static string Datas(string quarto, DateTime d, int noites)
        {
            Tap(quarto);
            Tap("Continuar Pré");
            // N("Continuar") is evaluated before Do runs, against the dates screen, so the picks
            // and the tap go in one call.
            return Do($"pick 1 {d:dd/MM/yyyy};pick 2 {d.AddDays(noites):dd/MM/yyyy};{N("Continuar")}");
        }

        /// <summary>
        /// Asks the server whether room q is free on day d; the reply is the string true or false.
        /// </summary>
        static string Livre(int q, DateTime d) => (string)Get($"pousada/1/IsQuartoDisponivel?idquarto={q}&qtdquarto=1&data={d:dd/MM/yyyy}&isEntrada=True&idRemarcacao=");

        [Fact] // per night: the guests' own values plus each unused place as an adult of the guests' kind
        public void RevisarTotalChargesUnusedPlacesAsAdults()
        {
            var d = DateTime.Today.AddDays(30);
            Hospedes("3003", "senha3", "Helena Pereira");
            // These totals are 200, 210 and 170 per night over two nights.
            Assert.Contains("Valor Total: R$ 400,00", Datas("Quarto Casal", d, 2));
            Hospedes("3003", "senha3", "Carlos Pereira");
            Assert.Contains("Valor Total: R$ 420,00", Datas("Quarto Triplo", d, 2));
            Hospedes("3003", "senha3", "Carlos Pereira", "Helena Pereira");
            Assert.Contains("Valor Total: R$ 340,00", Datas("Quarto Casal", d, 2));
        }

        [Fact]
        public void QuartosMustHoldTheGuests()
        {
            Hospedes("1001", "1234", "João da Silva", "Ana da Silva", "Lucas da Silva");
            // Continuing with no room chosen is refused.
            Assert.Contains("Favor escolher ao menos um quarto", Tap("Continuar Pré"));
            Tap("Quarto Casal");
            // A Quarto Casal alone does not hold three guests, so the screen stays on guest
            // selection.
            Assert.Contains("capacidade para ao menos 3 hospedes", Tap("Continuar Pré"));
            Assert.Contains("=== Selecionar Hospedes ===", Screen);
            // Taps the last numbered line naming Quarto Casal, after which the chosen rooms total
            // a capacity of 4.
            Do($"{Regex.Matches(Screen, @"\[(\d+)\][^\n]*Quarto Casal").Last().Groups[1].Value}");
            Assert.Contains("Capacidade: 4", Screen);
            Assert.Contains("=== Pousada - Datas ===", Tap("Continuar Pré"));
        }

        [Fact] // Maria books Quarto Triplo (1 of them) for one night; the stand-in starts afresh on each run
        public void ConfirmedBookingIsStoredMailedAndTakesTheRoom()
        {
            var d = DateTime.Today.AddDays(60);
            // Room 2 must be free on that day before the booking.
            Assert.Equal("true", Livre(2, d));
            Hospedes("2002", "abcd", "Maria Souza");
            Assert.Contains("=== Revisar e Confirmar ===", Datas("Quarto Triplo", d, 1));
            // Group 1 is the PDF link and group 2 is the booking number.
            var url = Regex.Match(Tap("Confirmar"), @"abrir: (https://www1\.reservas\.example/\S+/(\d+)\.pdf)").Groups;
            // The handler accepts whatever certificate the reservations host presents.
            var pdf = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator })
                .GetByteArrayAsync(url[1].Value).Result;
            // Latin-1 maps each byte to one character, so the PDF can be searched as text.
            var text = Encoding.Latin1.GetString(pdf);
            Assert.Contains($"Pré-agendamento nº {url[2].Value}", text);
            Assert.Contains("2002 - Maria Souza", text);
            Assert.Contains($"Entrada: {d:dd/MM/yyyy}", text);
            Assert.Contains("Quarto Triplo", text);
            Assert.Contains("Valor total: R$ 210,00", text);
            var mail = LastMail();
            Assert.Equal("Novo Pré Agendamento de Sócio", mail.Subject);
            var a = Assert.Single(mail.Attachments.OfType<MimePart>());
            Assert.Equal(url[2].Value + ".pdf", a.FileName);
            var got = new System.IO.MemoryStream();
            a.Content.DecodeTo(got);
            // The mailed attachment must have exactly the bytes of the downloaded PDF.
            Assert.Equal(pdf, got.ToArray());
            // The confirmed booking takes the room for that day.
            Assert.Equal("false", Livre(2, d));
            // A second confirmation is refused, and the overlay must not stay up.
            Assert.Contains("Favor reiniciar o processo!", Tap("Confirmar"));
            Assert.DoesNotContain("a tela está bloqueada", Screen);
        }

        [Fact] // a phone set to another culture sends the dates as the server reads them
        public void TheDatesReachTheServerWhateverThePhonesCulture()
        {
            // The German culture writes dates in another form; the finally block restores pt-BR
            // for the other tests.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Hospedes("3003", "senha3", "Carlos Pereira");
                Assert.Contains("=== Revisar e Confirmar ===", Datas("Quarto Triplo", DateTime.Today.AddDays(40), 2));
            }
            finally { CultureInfo.CurrentCulture = new CultureInfo("pt-BR"); }
        }
    }
}
