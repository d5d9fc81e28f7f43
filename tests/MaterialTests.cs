/*
 * Drives the employees' Mapa de carga: labels are read through the scanner stub, which takes the
 * next console line, and the generated document is read back from the club server.
 */
using System.Text.RegularExpressions;
using Xunit;
using static DorroLix.Tests.Phone;

namespace DorroLix.Tests
{
    public class MaterialTests
    {
        static string Mapa()
        {
            Login("1001", "1234");
            return Open("Funcionários", "Mapa de carga");
        }

        static string Add(string etiqueta)
        {
            // The scanner stub reads this line as the scanned label.
            Answers(etiqueta);
            return Tap("Adicionar material");
        }

        [Fact]
        public void ScannedLabelsJoinTheListOnceAndATappedRowLeavesIt()
        {
            Mapa();
            // Without both places picked, adding is refused.
            Assert.Contains("Preencha todos os campos", Tap("Adicionar material"));
            Do("pick 1 Almoxarifado;pick 2 Depósito central");
            Assert.Contains("Cadeira plástica branca — Entrada 1", Add("M100-1"));
            // A label already in the list is refused; a second copy of the same item has its own
            // label and is added.
            Assert.Contains("Esse material já está na listagem", Add("M100-1"));
            Assert.Contains("Cadeira plástica branca — Entrada 2", Add("M100-2"));
            Assert.Contains("Não foi possível determinar o Material", Add("M100-9"));
            // The "s" answers the confirmation that appears when a row is tapped.
            Answers("s");
            Tap("Entrada 2");
            Assert.Contains("Entrada 1", Screen);
            Assert.DoesNotContain("Entrada 2", Screen);
        }

        [Fact] // the list and the local reach the server's document; "limpar" confirmed empties the list
        public void GerarSendsTheMapaAndLimparEmptiesTheList()
        {
            Mapa();
            Do("pick 1 Esportes;pick 2 1");
            Add("M100-1");
            Add("M200-1");
            Answers("s");
            // After "s" confirms, Gerar opens the document's URL and returns to the home screen;
            // the URL is taken from that output.
            var url = Regex.Match(Tap("Gerar"), @"abrir: (http://127\.0\.0\.1:5080/mapacarga/\d+)\n").Groups[1].Value;
            Assert.Contains("=== Início ===", Screen);
            var doc = Http.GetStringAsync(url).Result;
            Assert.Contains("João da Silva (CPF 11122233344)", doc);
            Assert.Contains("Local: 202 Quadra de tênis", doc);
            Assert.Contains("Materiais (2):\n  M100-1  Cadeira plástica branca\n  M200-1  Mesa dobrável\n", doc);
            Open("Funcionários", "Mapa de carga");
            // After a confirmed generation the list is empty, but the chosen place is still
            // selected.
            Assert.DoesNotContain("Entrada", Screen);
            Assert.Contains("escolha Local: Quadra de tênis", Screen);
            Assert.Contains("Não existem materiais para gerar", Tap("Gerar"));
            // A fresh login before the offline check starts from the home screen.
            Login("1001", "1234");
            Offline(() => Open("Funcionários", "Mapa de carga"));
        }
    }
}
