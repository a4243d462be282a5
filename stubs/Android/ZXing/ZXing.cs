// Stand-in for ZXing.Net.Mobile: the camera scanner returns the code the host's user supplied (Device.ScannedCode,
// used once), else null as when the user backs out.
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace ZXing
{
    public class Result
    {
        public Result(string text) { Text = text; }
        public string Text { get; }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions { }

    public class MobileBarcodeScanner
    {
        public string TopText { get; set; }

        public Task<Result> Scan(Context context, MobileBarcodeScanningOptions options)
        {
            var code = Device.ScannedCode;
            Device.ScannedCode = null;
            return Task.FromResult(code == null ? null : new Result(code));
        }
    }
}
