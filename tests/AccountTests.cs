/*
 * Drives the member account screen through the Phone helpers and checks each result where it
 * lands: on the club API, read back with Api.Post, and in the newest mail the relay kept. The
 * tests cover saving a phone, the push switch, password checks and the map that fills the address
 * fields.
 */
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static DorroLix.Tests.Phone;

namespace DorroLix.Tests
{
    public static class Api
    {
        /// <summary>
        /// Posts the body as UTF-8 JSON to a route under the driver's API base address and parses
        /// the reply. It blocks on .Result, so each call finishes before the next step runs.
        /// </summary>
        public static JToken Post(string route, object body) => JToken.Parse(Http.PostAsync(route,
            new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
    }

    public class AccountTests
    {
        [Fact]
        public void ASavedPhoneReachesTheServerAndReceptionGetsOnlyThatField()
        {
            var login = new { Titulo = "2002", Senha = "abcd" };
            // The record as it stood before the edit is posted back to socio/1/update in the
            // finally block, so later tests see the old phone even when an assertion here fails.
            var before = Api.Post("club/login", login)["UserInfo"];
            try
            {
                Login("2002", "abcd");
                Open("Sócio", "Minha conta");
                Tap("Editar");
                Type("Telefone 1", "(12) 90000-1111");
                Assert.Contains("Dados atualizados com sucesso", Tap("Salvar"));
                Assert.Contains("Telefone 1: (12) 90000-1111", Screen);
                Assert.Equal("(12) 90000-1111", (string)Api.Post("club/login", login)["UserInfo"]["Telefone1"]);
                var mail = LastMail();
                Assert.Equal("reception@club.example", mail.To.ToString());
                Assert.Contains("Telefone1     : (12) 90000-1111", mail.TextBody);
                // The pattern matches one label followed by spaces and a colon, so a single match
                // means the mail lists only the changed field.
                Assert.Single(Regex.Matches(mail.TextBody, @"\w\s+: "));
            }
            finally { Api.Post("socio/1/update", before); }
        }

        [Fact]
        public void TheReceberSwitchRemovesAndSendsThePushTags()
        {
            Login("1001", "1234");
            Open("Sócio", "Minha conta");
            // The label shows the switch's state before the tap: turning it off removes the tags
            // and turning it on sends them again.
            Assert.Contains("push: tags removidas titulo, club", Tap("chave: ligada"));
            Assert.Contains("push: tags [titulo, 1001], [club, 1]", Tap("chave: desligada"));
            Tap("chave: ligada");
            // After a restart from the saved state file, the app must reach Início without
            // printing any push line.
            var restart = SessionTests.Run(global::Phone.Host.StatePath);
            Assert.Contains("=== Início ===", restart);
            Assert.DoesNotContain("push:", restart);
        }

        [Fact]
        public void AlterarSenhaRefusesEmptyDifferentAndTooShort()
        {
            Login("2002", "abcd");
            Open("Sócio", "Minha conta");
            Tap("Alterar senha");
            // The checks run in this order: empty, then different, then shorter than four
            // characters.
            Assert.Contains("A senhas está vazia!", Tap("Alterar senha"));
            Type("Nova senha", "abc");
            Assert.Contains("As senhas são diferentes!", Tap("Alterar senha"));
            Type("Confirme", "abc");
            Assert.Contains("pelo menos 4", Tap("Alterar senha"));
            Type("Nova senha", "wxyz");
            Type("Confirme", "wxyz");
            Offline(() => Tap("Alterar senha"));
            // The change tried offline did not take effect, so the old password still logs in.
            Assert.Contains("=== Início ===", Login("2002", "abcd"));
        }

        [Fact]
        public void TheMapStartsAtTheAddressAndConfirmFillsTheFields()
        {
            Login("1001", "1234");
            Open("Sócio", "Minha conta");
            Tap("Editar");
            // The map opens on the position that the Geocoder stub holds for its Jardim Aquarius
            // entry.
            Assert.Contains("Endereço (-23.221, -45.906)", Tap("Localização"));
            // The tap falls exactly on the stub's Rua Paraná entry, which the nearest-place lookup
            // returns.
            Assert.Contains("Rua Paraná, 300 - Vila Ema", Do($"map {N("mapa")} -23.199 -45.895"));
            Tap("Confirmar");
            foreach (var f in new[] { "Endereço: Rua Paraná", "Número: 300", "Bairro: Vila Ema", "CEP: 12243-000", "Cidade: São José dos Campos" })
                Assert.Contains("campo " + f, Screen);
        }
    }
}
