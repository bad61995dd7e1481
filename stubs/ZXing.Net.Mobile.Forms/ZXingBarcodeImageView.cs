// Stand-in for the ZXing.Net.Mobile.Forms package: an image showing a value as a barcode, drawn with ZXing.Net into a bitmap.
using System.IO;
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty =
            BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE, propertyChanged: OnBarcodeChanged);
        public static readonly BindableProperty BarcodeValueProperty =
            BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), propertyChanged: OnBarcodeChanged);
        public static readonly BindableProperty BarcodeOptionsProperty =
            BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), propertyChanged: OnBarcodeChanged);

        public BarcodeFormat BarcodeFormat
        {
            get => (BarcodeFormat)GetValue(BarcodeFormatProperty);
            set => SetValue(BarcodeFormatProperty, value);
        }
        public string BarcodeValue
        {
            get => (string)GetValue(BarcodeValueProperty);
            set => SetValue(BarcodeValueProperty, value);
        }
        public EncodingOptions BarcodeOptions
        {
            get => (EncodingOptions)GetValue(BarcodeOptionsProperty);
            set => SetValue(BarcodeOptionsProperty, value);
        }

        /// <summary>
        /// This stub redraws the barcode in-process whenever any of the three properties changes,
        /// using ZXing.Net and a hand-written BMP, whereas ZXing.Net.Mobile leaves the drawing to
        /// its platform renderers.
        /// </summary>
        static void OnBarcodeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingBarcodeImageView)bindable;
            if (string.IsNullOrEmpty(view.BarcodeValue))
            {
                view.Source = null;
                return;
            }

            var options = view.BarcodeOptions ?? new EncodingOptions();
            var matrix = new MultiFormatWriter().encode(view.BarcodeValue, view.BarcodeFormat, options.Width, options.Height, options.Hints);
            var bitmap = ToBitmap(matrix);
            view.Source = ImageSource.FromStream(() => new MemoryStream(bitmap));
        }

        // A 24-bit BMP file, rows top-down, black modules on white.
        static byte[] ToBitmap(BitMatrix matrix)
        {
            // Each BMP row is padded to a multiple of four bytes: a 21-module-wide matrix needs 63
            // bytes, and (63 + 3) / 4 * 4 gives 64.
            int stride = (matrix.Width * 3 + 3) / 4 * 4;
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write((byte)'B');
            writer.Write((byte)'M');
            writer.Write(54 + stride * matrix.Height);
            writer.Write(0);
            writer.Write(54);
            writer.Write(40);
            writer.Write(matrix.Width);
            writer.Write(-matrix.Height);
            writer.Write((short)1);
            writer.Write((short)24);
            writer.Write(new byte[24]);
            for (int y = 0; y < matrix.Height; y++)
            {
                var row = new byte[stride];
                for (int x = 0; x < matrix.Width; x++)
                {
                    byte shade = matrix[x, y] ? (byte)0 : (byte)255;
                    row[x * 3] = row[x * 3 + 1] = row[x * 3 + 2] = shade;
                }
                writer.Write(row);
            }
            return stream.ToArray();
        }
    }
}
