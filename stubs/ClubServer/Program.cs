// Stand-in for the club app's outside servers: startup, certificate and ports
// (club API :5080, SMTP relay :587, receipt site :443, QR service :80).
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

// Shifts each date in data.json by the whole months between its fixed reference month and today
// and hands the result to Api, then starts Api and Docs on Kestrel and runs Mail, with one
// self-signed certificate for HTTPS and Mail that LoadCert creates on first run and keeps as a
// .pfx and a .cer.
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
var dir = FindDir();
var cert = LoadCert(dir);
void Json(JsonSerializerOptions o)
{
    o.PropertyNamingPolicy = null;
    o.PropertyNameCaseInsensitive = true;
    o.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
    o.NumberHandling = JsonNumberHandling.AllowReadingFromString;
}
var jo = new JsonSerializerOptions();
Json(jo);
// Each date of data.json moves by whole months so that its reference month falls on the current month.
var reference = new DateTime(2026, 12, 1);
var months = (DateTime.Today.Year - reference.Year) * 12 + DateTime.Today.Month - reference.Month;
var data = Regex.Replace(File.ReadAllText(Path.Combine(dir, "data.json")), @"\b(\d{4}-\d\d-\d\d|\d\d/\d{4}\b)", m =>
{
    var f = m.Value.Contains('/') ? "MM/yyyy" : "yyyy-MM-dd";
    return DateTime.ParseExact(m.Value, f, null).AddMonths(months).ToString(f);
});
Api.D = JsonSerializer.Deserialize<Data>(data, jo)!;
Mail.Dir = Path.Combine(dir, "mail");

var b = WebApplication.CreateBuilder(args);
b.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
b.Services.ConfigureHttpJsonOptions(o => Json(o.SerializerOptions));
b.WebHost.ConfigureKestrel(k =>
{
    k.ListenLocalhost(5080);
    k.ListenLocalhost(80);
    k.ListenLocalhost(443, l => l.UseHttps(cert));
});
var app = b.Build();
Api.Map(app);
Docs.Map(app);
_ = Mail.Run(cert);
Console.WriteLine($"ClubServer: data {dir}, API :5080, SMTP :587, HTTPS :443, HTTP :80");
app.Run();

static string FindDir()
{
    for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
        if (File.Exists(Path.Combine(d.FullName, "ClubServer.csproj"))) return d.FullName;
    return Directory.GetCurrentDirectory();
}

static X509Certificate2 LoadCert(string dir)
{
    string pfx = Path.Combine(dir, "stub-cert.pfx"), cer = Path.Combine(dir, "stub-cert.cer");
    if (!File.Exists(pfx))
    {
        using var rsa = RSA.Create(2048);
        var req = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        foreach (var n in new[] { "localhost", "smtp.mail.example", "smtp.club.example", "www1.reservas.example" }) san.AddDnsName(n);
        san.AddIpAddress(IPAddress.Loopback);
        req.CertificateExtensions.Add(san.Build());
        req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
        req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
        req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1")], false));
        using var c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
        File.WriteAllBytes(pfx, c.Export(X509ContentType.Pfx));
        File.Delete(cer);
    }
    var cert = X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
    if (!File.Exists(cer)) File.WriteAllBytes(cer, cert.RawData);
    return cert;
}
