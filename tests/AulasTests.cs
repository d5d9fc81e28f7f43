/*
 * Drives the class and gym request screens and reads the resulting mail: its subject, body, copies
 * and attachment. Dialog answers are queued with Answers before the tap that opens the dialogs.
 */
using System.IO;
using System.Linq;
using MimeKit;
using Newtonsoft.Json.Linq;
using Xunit;
using static DorroLix.Tests.Phone;

namespace DorroLix.Tests
{
    public class AulasTests
    {
        [Fact]
        public void PickingAMemberLoadsHisClasses()
        {
            Login("1001", "1234");
            Open("Atividades", "Minhas aulas");
            // "pick" chooses a name in the picker whose line holds the given label; each member's
            // classes load from that choice.
            var ana = Do($"pick {N("Escolha o sócio")} Ana da Silva");
            Assert.Contains("=== Aulas ===", ana);
            Assert.Contains("Balé | Turma B-INFANTIL", ana);
            Assert.DoesNotContain("Natação", ana);
            Do("back");
            Assert.Contains("Natação | Turma N-ADULTO", Do($"pick {N("Escolha o sócio")} João da Silva"));
        }

        [Fact]
        public void TheClassMailCarriesSubjectBodyCopiesAndPhotoOnlyWithPermission()
        {
            // A small file whose bytes are known, so the attachment can be compared with them
            // after decoding.
            var foto = Path.Combine(Directory.CreateTempSubdirectory().FullName, "foto.jpg");
            File.WriteAllText(foto, "foto");
            Login("1001", "1234");
            Open("Atividades", "Minhas aulas");
            Do($"pick {N("Escolha o sócio")} João da Silva");
            Tap("Natação");
            Type("Mensagem", "Posso trocar de turma?");
            // The two "n" answers deny both permission prompts, so no photo is attached.
            Answers("n;n");
            Assert.Contains("Permissão negada", Tap("Anexar foto"));
            // Both prompts are granted, and the third answer is the path of the file to attach.
            Answers($"s;s;{foto}");
            Assert.Contains("Imagem inserida com sucesso", Tap("Anexar foto"));
            Assert.Contains("Email enviado", Tap("Enviar"));
            var mail = LastMail();
            Assert.Contains("[Clube Exemplo] Sócio: Aula Natação Turma N-ADULTO", mail.Subject);
            Assert.Equal("Posso trocar de turma?", mail.TextBody.Trim());
            // The copies go to both addresses that the chosen member holds.
            Assert.Equal("joao@socio.example, joao2@socio.example", mail.Cc.ToString());
            var anexo = (MimePart)mail.Attachments.Single();
            Assert.Equal("foto.jpg", anexo.FileName);
            using var s = new MemoryStream();
            anexo.Content.DecodeTo(s);
            Assert.Equal("foto", System.Text.Encoding.UTF8.GetString(s.ToArray()));
            // The screen is opened again and the mail is sent without attaching anything; the
            // photo from the earlier mail must not carry over.
            Open("Atividades", "Minhas aulas");
            Do($"pick {N("Escolha o sócio")} João da Silva");
            Tap("Natação");
            Tap("Enviar");
            Assert.Empty(LastMail().Attachments);
        }

        [Fact]
        public void TheAcademiaMailCarriesTheScheduleAsJson()
        {
            // A date one week ahead, entered in the date picker as dd/MM/yyyy.
            var dia = System.DateTime.Today.AddDays(7);
            Login("1001", "1234");
            Open("Atividades", "Academia");
            Type("Atividade", "Musculação");
            Do($"pick {N("data:")} {dia:dd/MM/yyyy}");
            Assert.Contains("Enviado com sucesso", Tap("Enviar"));
            var mail = LastMail();
            Assert.Contains("[Clube Exemplo] Sócio: Academia Musculação", mail.Subject);
            // The body is the request serialized as JSON; Solicitante holds the logged-in member's
            // data.
            var json = JObject.Parse(mail.TextBody);
            Assert.Equal("Musculação", (string)json["Atividade"]);
            Assert.Equal(dia, (System.DateTime)json["Data"]);
            Assert.Equal("1001", (string)json["Solicitante"]["SocioInfo"]["Titulo"]);
        }
    }
}
