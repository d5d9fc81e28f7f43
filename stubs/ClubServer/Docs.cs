// Stand-in for the booking site's receipts (https://www1.reservas.example/arquivos/renvazo/preagendamento/{n}.pdf)
// and for the QR-code service (http://api.qrserver.com/v1/create-qr-code/): a hand-made PDF and a 32-bit BMP.
using System.Text;
using ZXing;
using ZXing.QrCode;

static class Docs
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/arquivos/renvazo/preagendamento/{n:int}.pdf", (int n) =>
        {
            AgendamentoPousada b;
            lock (Api.L) { if (n < 1 || n > Api.Reservas.Count) return Results.NotFound(); b = Api.Reservas[n - 1]; }
            var lines = new List<string> { $"{Api.D.Club.ClubName} - Pousada", $"Pré-agendamento nº {n}", "",
                $"Sócio: {b.Titulo} - {Api.P(b.Titulo)?.Perfil.Nome}",
                $"Entrada: {b.DataEntrada:dd/MM/yyyy}   Saída: {b.DataSaida:dd/MM/yyyy}   ({(b.DataSaida.Date - b.DataEntrada.Date).Days} diárias)" };
            foreach (var q in new[] { b.Quarto1, b.Quarto2 }.OfType<QuartoPousada>())
                lines.Add($"Quarto: {q.Nome} ({q.Capacidade} pessoas, R$ {q.Valor:F2} a diária)".Replace('.', ','));
            lines.Add("Hóspedes:");
            lines.AddRange(b.Hospedes!.Select(h => $"   {h.Nome}, {h.Idade} anos, {h.Tipo}"));
            lines.Add($"Valor total: R$ {b.ValorTotal:F2}".Replace('.', ','));
            return Results.File(Pdf(lines), "application/pdf");
        }).RequireHost("*:443");
        // Always answers with a BMP and ignores any format or colour parameter, whereas the public
        // QR service returns PNG unless another format is asked for.
        app.MapGet("/v1/create-qr-code/", (string data, string? size, int? margin) =>
        {
            var wh = (size ?? "200x200").Split('x');
            int w = wh.Length == 2 && int.TryParse(wh[0], out var a) ? Math.Clamp(a, 10, 2000) : 200;
            int h = wh.Length == 2 && int.TryParse(wh[1], out var c) ? Math.Clamp(c, 10, 2000) : w;
            return Results.File(QrBmp(data, w, h, Math.Clamp(margin ?? 1, 0, 50)), "image/bmp");
        }).RequireHost("*:80");
    }

    // One page, Helvetica, one text line each; xref offsets counted in bytes (Latin-1: one byte a char).
    public static byte[] Pdf(IEnumerable<string> lines)
    {
        var t = new StringBuilder("BT /F1 12 Tf 50 800 Td 16 TL\n");
        foreach (var l in lines) t.Append('(').Append(l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
        t.Append("ET");
        string[] objs = ["<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            $"<< /Length {t.Length} >>\nstream\n{t}\nendstream"];
        var sb = new StringBuilder("%PDF-1.4\n");
        var offs = new List<int>();
        for (var i = 0; i < objs.Length; i++) { offs.Add(sb.Length); sb.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n"); }
        var xref = sb.Length;
        sb.Append($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n");
        foreach (var o in offs) sb.Append($"{o:D10} 00000 n \n");
        sb.Append($"trailer\n<< /Size {objs.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(sb.ToString());
    }

    // QR code of `data` drawn in (w-2m)x(h-2m), white margin of m pixels, as a bottom-up 32-bit BGRA BMP.
    public static byte[] QrBmp(string data, int w, int h, int m)
    {
        var px = new BarcodeWriterPixelData
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new QrCodeEncodingOptions { Width = Math.Max(w - 2 * m, 1), Height = Math.Max(h - 2 * m, 1), Margin = 0, CharacterSet = "UTF-8" }
        }.Write(data);
        int W = px.Width + 2 * m, H = px.Height + 2 * m;
        var ms = new MemoryStream();
        var bw = new BinaryWriter(ms);
        bw.Write("BM"u8);
        foreach (var v in new[] { 54 + W * H * 4, 0, 54, 40, W, H }) bw.Write(v);
        bw.Write((short)1); bw.Write((short)32);
        foreach (var v in new[] { 0, W * H * 4, 2835, 2835, 0, 0 }) bw.Write(v);
        for (var y = H - 1; y >= 0; y--)
            for (var x = 0; x < W; x++)
            {
                int sx = x - m, sy = y - m;
                if (sx >= 0 && sy >= 0 && sx < px.Width && sy < px.Height) bw.Write(px.Pixels, (sy * px.Width + sx) * 4, 4);
                else bw.Write(uint.MaxValue);
            }
        return ms.ToArray();
    }
}
