/*
 * Checks the month navigation of the Agenda and Calendário screens against month strings built by
 * M for the current date in pt-BR.
 */
using System;
using DorroLix.ViewModels;
using Xunit;
using static DorroLix.Tests.Phone;

namespace DorroLix.Tests
{
    public class AgendaTests
    {
        static void OpenAgenda()
        {
            // currentDate is static, so it keeps the month a previous test moved to; it is reset
            // to now so that M(0) matches the month shown.
            AgendaViewModel.currentDate = DateTime.Now;
            Login("1001", "1234");
            Open("Clube", "Agenda");
        }

        [Fact]
        public void AMonthWithAnImageShowsItAMonthWithoutShowsTheMessage()
        {
            OpenAgenda();
            // With the default format, M(0) is the current month as two digits followed by the
            // four-digit year.
            Assert.Contains(M(0) + "\nimagem: stream", Screen);
            // Both taps reuse one number read from the current screen, because the button keeps
            // its number.
            Do($"{N("Mês anterior")};{N("Mês anterior")}");
            var without = Tap("Mês anterior");
            Assert.Contains("Não foi possível falar com o servidor do clube", without);
            Assert.Contains(M(-3), without);
            Assert.DoesNotContain("imagem:", without);
        }

        [Fact]
        public void TheAgendaGoesOneMonthAheadAndSixMonthsBackAtMost()
        {
            OpenAgenda();
            Tap("Próximo mês");
            Assert.Contains(M(1), Tap("Próximo mês"));
            // The agenda starts at +1, so eight taps back would reach -7; the screen stops at -6.
            for (int i = 0; i < 8; i++) Tap("Mês anterior");
            Assert.Contains(M(-6), Screen);
        }

        [Fact]
        public void CalendarioShowsTheMonthInPortugueseAndMoves()
        {
            // The view model is reached by reflection, and its static currentDate is reset for the
            // same reason as in OpenAgenda.
            typeof(App).Assembly.GetType("DorroLix.ViewModels.CalendarioViewModel").GetField("currentDate").SetValue(null, DateTime.Now);
            Login("2002", "abcd");
            Assert.Contains(M(0, "MMMM, yyyy"), Open("Clube", "Calendário"));
            Assert.Contains(M(1, "MMMM, yyyy"), Tap("Próximo mês"));
            Tap("Mês anterior");
            // Starting at +1, one tap back returns to the current month and the next one reaches
            // -1.
            Assert.Contains(M(-1, "MMMM, yyyy"), Tap("Mês anterior"));
        }
    }
}
