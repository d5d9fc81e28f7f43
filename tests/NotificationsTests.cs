/*
 * Checks that the notifications screen lists the member's own and the club's notices, and that a
 * tap marks one read on the server.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static DorroLix.Tests.Phone;

namespace DorroLix.Tests
{
    public class NotificationsTests
    {
        /// <summary>
        /// The whole numbered screen line that contains the text; the text is used as a regex as it
        /// stands.
        /// </summary>
        static string Row(string text) => Regex.Match(Screen, @"\[\d+\][^\n]*" + text + @"[^\n]*").Value;

        /// <summary>
        /// The server's read flag for notification id of member 1001.
        /// </summary>
        static bool Lida(int id) => (bool)Get("notify/1/1001").First(n => (int)n["Id"] == id)["Lida"];

        [Fact]
        public void MemberSeesHisOwnAndTheClubsNotifications()
        {
            Login("1001", "1234");
            var s = Open("Sócio", "Notificações");
            var clube = s.IndexOf("Notificações do clube");
            // The member's own notices appear before the club heading.
            Assert.InRange(s.IndexOf("Natação"), 0, clube);
            Assert.InRange(s.IndexOf("Mensalidade"), 0, clube);
            Assert.DoesNotContain("Tênis", s);
            s = Tap("Mais notificações");
            // Counts " name |" matches, so each club notice must appear exactly once.
            var avisos = new[] { "Horário de fim de ano", "Piscina", "Assembleia", "Baile da primavera" }.Select(a => Regex.Matches(s, $" {a} \\|").Count);
            Assert.Equal(new[] { 1, 1, 1, 1 }, avisos);
        }

        [Fact] // tapping marks it read on the server; the list reloads with "(lida)", also when reopened
        public void TappedNotificationIsMarkedRead()
        {
            Login("1001", "1234");
            Open("Sócio", "Notificações");
            // A row shows "(lida)" exactly when the server marks it read.
            Assert.Equal(Lida(11), Row("Mensalidade").Contains("(lida)"));
            Tap("Mensalidade");
            Assert.True(Lida(11));
            Assert.Contains("(lida)", Row("Mensalidade"));
            // Tapping one notification leaves another's mark matching the server.
            Assert.Equal(Lida(12), Row("Natação").Contains("(lida)"));
            Do("menu");
            // Reopening through the menu reloads the list with the read mark kept.
            Tap("Notificações");
            Assert.Contains("(lida)", Row("Mensalidade"));
        }
    }
}
