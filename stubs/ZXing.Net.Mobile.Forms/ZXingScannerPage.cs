// Stand-in for the ZXing.Net.Mobile.Forms package: the camera scanner page; the phone host's camera hands it the codes it reads.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public bool IsScanning { get; set; }
        public bool IsAnalyzing { get; set; }

        public event ZXingScannerView.ScanResultDelegate OnScanResult;

        /// <summary>
        /// Called when the camera reads a code; the code is reported only while the page is
        /// scanning and analyzing.
        /// </summary>
        public void RaiseScanResult(Result result)
        {
            if (IsScanning && IsAnalyzing)
                OnScanResult?.Invoke(result);
        }
    }
}
