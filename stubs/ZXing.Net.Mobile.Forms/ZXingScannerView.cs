// Stand-in for the ZXing.Net.Mobile.Forms package: the camera scanner view, here only the type of its result handler.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);
    }
}
