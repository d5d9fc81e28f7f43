/*
 * Checks session persistence and password flows by running the phone client, both as a separate
 * process and through the shared helpers. Run starts the built Phone.dll with PHONE_STATE pointing
 * at a state file, pipes scripted input, and returns everything it printed. Restart reduces that
 * output to the first "=== Page ===" header, showing which page a fresh start opens from that
 * state.
 */
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static DorroLix.Tests.Phone;

namespace DorroLix.Tests
{
    public class SessionTests
    {
        /// <summary>
        /// Regex.Match returns an empty Value if no header is printed.
        /// </summary>
        static string Restart(string state, string input = "") => Regex.Match(Run(state, input), "=== (.*) ===").Value;

        internal static string Run(string state, string input = "")
        {
            var psi = new ProcessStartInfo("dotnet", $"\"{Path.Combine(ClubServerDir, "..", "Phone", "bin", "Debug", "net10.0", "Phone.dll")}\"") { RedirectStandardInput = true, RedirectStandardOutput = true };
            psi.Environment["PHONE_STATE"] = state;
            using var p = Process.Start(psi);
            // Semicolons become newlines, so "type 1 1001;type 2 1234;3" arrives as three input
            // lines.
            p.StandardInput.Write(input.Replace(";", "\n"));
            // Closing stdin ends the input, letting the client run out and exit.
            p.StandardInput.Close();
            // Reading all output before WaitForExit keeps a full pipe from blocking the child.
            var o = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return o;
        }

        [Fact]
        public void ARestartAfterLoginOpensTheMainPageWithoutAsking()
        {
            var state = Path.GetTempFileName();
            // Only the unique path is kept; deleting the file makes the first run start with no
            // saved state.
            File.Delete(state);
            Assert.Equal("=== Login ===", Restart(state, "type 1 1001;type 2 1234;3"));
            Assert.Equal("=== Início ===", Restart(state));
        }

        [Fact]
        public void SairClearsThePushTagsAndARestartAsksForTheLogin()
        {
            Login("1001", "1234");
            Open("Sócio", "Minha conta");
            Assert.Contains("push: tags removidas titulo, club", Tap("Sair"));
            Assert.Contains("=== Login ===", Screen);
            Assert.Equal("=== Login ===", Restart(global::Phone.Host.StatePath));
        }

        [Fact]
        public void NovaSenhaMailsAPasswordThatReplacesTheOldOne()
        {
            var mails = Mails;
            Fresh();
            Assert.Contains("Informe o título", Tap("Primeiro Acesso"));
            // An empty title must not send any mail.
            Assert.Equal(mails, Mails);
            Type("Número do título", "2002");
            try
            {
                Assert.Contains("Nova senha enviada para maria@socio.example", Tap("Primeiro Acesso"));
                var mail = LastMail();
                Assert.Equal("maria@socio.example", mail.To.ToString());
                // The new password is the non-space token after "é: " in the mail body.
                var nova = Regex.Match(mail.TextBody, @"é: (\S+)").Groups[1].Value;
                Assert.Contains("Título ou senha inválidos", Login("2002", "abcd"));
                Login("2002", nova);
                Open("Sócio", "Minha conta");
                Tap("Alterar senha");
                Type("Nova senha", "abcd");
                Type("Confirme", "abcd");
                Assert.Contains("Senha alterada com sucesso", Tap("Alterar senha"));
                Assert.Contains("=== Início ===", Login("2002", "abcd"));
            }
            finally { Api.Post("socio/1/socio", new { Titulo = "2002", Senha = "abcd" }); }
        }
    }
}
