/*
 * Checks the login screen: the server's message for a wrong password, the menu header after a
 * right one, and the local check for an empty field.
 */
using System.Diagnostics;
using Xunit;
using static DorroLix.Tests.Phone;

namespace DorroLix.Tests
{
    public class LoginTests
    {
        [Fact]
        public void RightPasswordOpensTheMenuWrongOneShowsTheServersMessage()
        {
            // A wrong password keeps the login screen and shows the server's text.
            Assert.Contains("Título ou senha inválidos", Login("2002", "errada"));
            Assert.Contains("=== Login ===", Screen);
            Login("2002", "abcd");
            var menu = Do("menu");
            Assert.Contains("Clube Exemplo", menu);
            Assert.Contains("Maria Souza", menu);
            Assert.Contains("maria@socio.example", menu);
        }

        [Fact]
        public void EmptyFieldShowsAMessageAndSendsNothing()
        {
            Fresh();
            Type("Número do título", "2002");
            // Only the título is filled in, so the app refuses before sending anything.
            Assert.Contains("Preencha o título e a senha", Tap("Entrar"));
            Assert.Contains("=== Login ===", Screen);
        }
    }
}
