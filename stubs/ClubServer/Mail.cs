// Stand-in for the SMTP relay (smtp.mail.example / smtp.club.example, port 587, STARTTLS, AUTH with any
// credentials): every message is printed on stdout and kept as mail/<yyyyMMddHHmmssfff>-<n>.eml.
using System.Buffers;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using MimeKit;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Protocol;
using SmtpServer.Storage;

static class Mail
{
    public static string Dir = "mail";
    static int count;

    public static Task Run(X509Certificate2 cert)
    {
        var o = new SmtpServerOptionsBuilder().ServerName("smtp.club.example")
            .Endpoint(e => e.Endpoint(new IPEndPoint(IPAddress.Loopback, 587)).Certificate(cert)).Build();
        var sp = new SmtpServer.ComponentModel.ServiceProvider();
        sp.Add(new Store());
        sp.Add(new DelegatingUserAuthenticator((user, pass) => true));
        return new SmtpServer.SmtpServer(o, sp).StartAsync(CancellationToken.None)
            .ContinueWith(t => Console.Error.WriteLine("SMTP relay stopped: " + t.Exception?.GetBaseException().Message));
    }

    class Store : MessageStore
    {
        /// <summary>
        /// Stores each received message and answers OK without passing it on to the recipients'
        /// mail servers, as a real relay would.
        /// </summary>
        public override async Task<SmtpResponse> SaveAsync(ISessionContext c, IMessageTransaction t, ReadOnlySequence<byte> buf, CancellationToken ct)
        {
            using var s = new MemoryStream(buf.ToArray());
            Save(await MimeMessage.LoadAsync(s, ct), t.To.Select(m => m.User + "@" + m.Host));
            return SmtpResponse.Ok;
        }
    }

    // The server's own mail (new password) goes through the same store.
    public static void Send(string from, string to, string subject, string body)
    {
        var m = new MimeMessage { Subject = subject, Body = new TextPart("plain") { Text = body } };
        m.From.Add(MailboxAddress.Parse(from));
        m.To.Add(MailboxAddress.Parse(to));
        Save(m, [to]);
    }

    public static void Save(MimeMessage m, IEnumerable<string> rcpt)
    {
        lock (Dir)
        {
            Directory.CreateDirectory(Dir);
            var file = Path.Combine(Dir, $"{DateTime.Now:yyyyMMddHHmmssfff}-{++count}.eml");
            m.WriteTo(file);
            var shown = m.To.Mailboxes.Concat(m.Cc.Mailboxes).Select(a => a.Address.ToLowerInvariant()).ToHashSet();
            var sb = new StringBuilder($"=== mail {file}\nFrom: {m.From}\nTo: {m.To}\nCc: {m.Cc}\n")
                .Append($"Bcc: {string.Join(", ", rcpt.Where(r => !shown.Contains(r.ToLowerInvariant())))}\nSubject: {m.Subject}\n")
                .Append((m.TextBody ?? m.HtmlBody ?? "").TrimEnd()).Append('\n');
            foreach (var a in m.Attachments)
            {
                using var ms = new MemoryStream();
                if (a is MimePart p) p.Content?.DecodeTo(ms); else a.WriteTo(ms);
                sb.Append($"Attachment: {(a as MimePart)?.FileName ?? a.ContentType.MimeType} ({ms.Length} bytes)\n");
            }
            Console.Write(sb.Append("===\n"));
        }
    }
}
