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
            var dez = Open("Financeiro", "Meus gastos");
            Assert.Contains("dezembro, 2026", dez);
            Assert.Contains("05/12/2026 | Mensalidade | R$ 180,00", dez);
            var nov = Tap("<");
            Assert.Contains("novembro, 2026", nov);
            Assert.Contains("21/11/2026 | Bar da piscina | R$ 34,90", nov);
            Assert.DoesNotContain("05/12/2026", nov);
            foreach (var other in new[] { "R$ 250,00", "Estacionamento", "Natação", "R$ 300,00", "Sauna" })
                Assert.DoesNotContain(other, dez + nov);
        }
    }
}
