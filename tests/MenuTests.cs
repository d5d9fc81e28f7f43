/*
 * Checks the side menu: a category shows only its own entries, and Funcionários appears only for
 * an employee.
 */
using Xunit;
using static DorroLix.Tests.Phone;

namespace DorroLix.Tests
{
    public class MenuTests
    {
        [Fact]
        public void OnlyAnEmployeeHasTheFuncionariosCategory()
        {
            Login("2002", "abcd");
            // Member 2002 gets no Funcionários header, and the other categories still show.
            Assert.DoesNotContain("# Funcionários", Do("menu"));
            Assert.Contains("# Clube", Screen);
            Login("1001", "1234");
            Do("menu");
            Assert.Contains("Mapa de carga", Tap("# Funcionários"));
        }

        [Fact]
        public void AHeaderShowsOnlyItsEntriesAndAnEntryOpensItsScreen()
        {
            Login("2002", "abcd");
            Do("menu");
            // Tapping a header shows that category's entries; opening another header hides them.
            var clube = Tap("# Clube");
            Assert.Contains("Fale conosco", clube);
            Assert.DoesNotContain("Minha conta", clube);
            var socio = Tap("# Sócio");
            Assert.Contains("Minha conta", socio);
            Assert.DoesNotContain("Fale conosco", socio);
            Assert.Contains("Maria Souza", Tap("Minha conta"));
            Assert.Contains("=== Minha conta ===", Screen);
            // After a screen has been opened, the menu opens again with its headers working.
            Do("menu");
            Assert.Contains("Fale conosco", Tap("# Clube"));
        }
    }
}
