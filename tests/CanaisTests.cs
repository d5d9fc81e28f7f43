/*
 * Taps each contact on the club's channel screens and checks the URI the phone opens, and the mail
 * that Fale conosco hands to the relay.
 */
using Xunit;
using static DorroLix.Tests.Phone;

namespace DorroLix.Tests
{
    public class CanaisTests
    {
        [Fact]
        public void EachKindOfContactOpensItsUri()
        {
            Login("2002", "abcd");
            Open("Clube", "Canais de atendimento");
            Assert.Contains("abrir: https://www.clube.example/\n", Tap("https://www.clube.example —"));
            // Spaces are removed because the phone number is printed with spaces.
            Assert.Contains("abrir:tel:+55123456-7890", Tap("Telefone").Replace(" ", ""));
            // An address opens as a geo URI at 0,0 with the address as its query.
            Assert.Contains("abrir: geo:0,0?q=Av. das Palmeiras, 1000 - Jardim Aquarius, São José dos Campos - SP, 12246-000\n", Tap("Av. das Palmeiras"));
            Assert.Contains("abrir: https://www.clube.example/jornal/2026-11.pdf\n", Tap("2026-11.pdf"));
        }

        [Fact]
        public void FaleConoscoReachesTheRelayOnlyWithAnEmail()
        {
            Login("1001", "1234");
            Open("Clube", "Fale conosco");
            Type("Assunto", "Horário da piscina");
            Type("Mensagem", "Abre no feriado?");
            Assert.Contains("Email enviado", Tap("Enviar"));
            var mail = LastMail();
            Assert.Equal("ouvidoria@clube.example", mail.To.ToString());
            Assert.Equal("joao@socio.example", mail.Cc.ToString());
            Assert.Matches(@"^\[Clube Exemplo\] .*Horário da piscina$", mail.Subject);
            Assert.Equal("Abre no feriado?", mail.TextBody.Trim());
            // The mail count before the refused send; member 3003 has no email, so no new message
            // may appear.
            var mails = Mails;
            Login("3003", "senha3");
            Open("Clube", "Fale conosco");
            Type("Assunto", "Sem email");
            Assert.Contains("Favor cadastrar um email válido", Tap("Enviar"));
            Assert.Equal(mails, Mails);
        }
    }
}
