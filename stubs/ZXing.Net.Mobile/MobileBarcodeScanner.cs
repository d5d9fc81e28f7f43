// Stand-in for ZXing.Net.Mobile's camera scanner (not served here): the scanned text is read as the next
// line; an empty line is a cancelled scan.
using System;
using System.Threading.Tasks;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public Task<Result> Scan()
        {
            Console.WriteLine("scanner: texto lido (vazio cancela)");
            var text = Console.ReadLine()?.Trim();
            Console.WriteLine("< " + text);
            return Task.FromResult(string.IsNullOrEmpty(text) ? null : new Result(text, null, null, BarcodeFormat.QR_CODE));
        }
    }
}
