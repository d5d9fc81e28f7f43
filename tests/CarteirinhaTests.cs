/*
 * Checks that the card screen shows the chosen person's data from the server and draws a QR code
 * whose decoded text carries that card. The QR image is read from the view model and decoded from
 * BMP bytes.
 */
using System;
using System.IO;
using System.Threading;
using DorroLix.ViewModels;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using ZXing;
using static DorroLix.Tests.Phone;

namespace DorroLix.Tests
{
    public class CarteirinhaTests
    {
        [Fact] // the member's card first, then the dependant picked; each with the QR of that card
        public void CardAndQrFollowThePickedPerson()
        {
            Login("1001", "1234");
            Open("Sócio", "Carteirinha");
            Cartao("1001", "João da Silva");
            Do("pick 1 Ana da Silva");
            Cartao("1001-1", "Ana da Silva");
            Tap("Fechar");
            // Opening the card screen with the API unreachable must show "Sem conexão" and must
            // not leave the overlay up.
            Offline(() => Open("Sócio", "Carteirinha"));
        }

        static void Cartao(string t, string nome)
        {
            var c = Get("carteirinha/1/" + t);
            var val = $"{(DateTime)c["Validade"]:dd/MM/yyyy}";
            Assert.Contains($"{nome}\nTítulo: {t}\nValidade: {val}\n", Screen);
            // Reads the QR image stream from the card view model that is bound to the page now
            // shown.
            var qr = ((StreamImageSource)((CarteirinhaViewModel)global::Phone.Host.CurrentPage.BindingContext).QRCode).Stream(CancellationToken.None).Result;
            var b = new MemoryStream();
            qr.CopyTo(b);
            var l = Decode(b.ToArray()).Split('\n');
            // The decoded text has five lines: two fixed headers, the card as JSON, an empty line
            // and the validity date.
            Assert.Equal(new[] { "v1", "SGAMobile|carteirinha", "", $"Validade da carteirinha: {val}" }, new[] { l[0], l[1], l[3], l[4] });
            var card = new JObject { ["CodigoCarteirinha"] = c["CodigoCarteirinha"], ["Validade"] = c["Validade"], ["Titulo"] = t, ["NomeCompleto"] = nome };
            Assert.True(JToken.DeepEquals(card, JObject.Parse(l[2])), l[2]);
            Assert.Equal(5, l.Length);
        }

        static string Decode(byte[] b)
        {
            // Reads the BMP header: the pixel offset at byte 10, the width at 18, the height at
            // 22, and the bytes per pixel from the bit count at 28. Each row is padded to a
            // multiple of four bytes; for example, a width of 101 at 3 bytes is 303 bytes, padded
            // to 304.
            int o = BitConverter.ToInt32(b, 10), w = BitConverter.ToInt32(b, 18), h = BitConverter.ToInt32(b, 22), p = b[28] / 8, s = (w * p + 3) & ~3;
            var px = new byte[w * h * p];
            // BMP rows run from the bottom up, so row y is copied from row h-1-y.
            for (int y = 0; y < h; y++) Buffer.BlockCopy(b, o + (h - 1 - y) * s, px, y * w * p, w * p);
            var f = p == 4 ? RGBLuminanceSource.BitmapFormat.BGRA32 : RGBLuminanceSource.BitmapFormat.BGR24;
            // An empty string is returned when no code is found.
            return new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(px, w, h, f))?.Text ?? "";
        }
    }
}
