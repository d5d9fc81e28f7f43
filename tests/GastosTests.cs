/*
 * Checks that Meus gastos shows only the logged-in member's charges, month by month.
 */
using Xunit;
using static DorroLix.Tests.Phone;

namespace DorroLix.Tests
{
    public class GastosTests
    {
        [Fact]
        public void EachMonthShowsOnlyTheMembersOwnExpenses()
        {
            Login("2002", "abcd");
            var now = Open("Financeiro", "Meus gastos");
            Assert.Contains(M(0, "MMMM, yyyy"), now);
            // The member's monthly fee falls on the fifth day of each month.
            Assert.Contains($"05/{M(0, "MM/yyyy")} | Mensalidade | R$ 180,00", now);
            var before = Tap("<");
            Assert.Contains(M(-1, "MMMM, yyyy"), before);
            Assert.Contains($"05/{M(-1, "MM/yyyy")} | Mensalidade | R$ 180,00", before);
            Assert.DoesNotContain($"05/{M(0, "MM/yyyy")}", before);
            // Values and items of other members' charges must not appear in either month.
            foreach (var other in new[] { "R$ 250,00", "Estacionamento", "Natação", "R$ 300,00", "Sauna" })
                Assert.DoesNotContain(other, now + before);
            // A fresh login puts the app back on the home screen before the menu is opened
            // offline.
            Login("2002", "abcd");
            Offline(() => Open("Financeiro", "Meus gastos"));
        }
    }
}
