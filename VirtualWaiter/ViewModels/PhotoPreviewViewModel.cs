/*
 * Sizes a photo preview to the full screen width in device-independent units, with a 4:3
 * width-to-height ratio.
 */
using Xamarin.Essentials;

namespace VirtualWaiter.ViewModels
{
    public class PhotoPreviewViewModel : ShellNavigationViewModel
    {
        #region private fields
        private string imageSource;
        private double imageHeight;
        private double imageWidth;
        #endregion

        #region properties
        public string ImageSource 
        { 
            get => imageSource; 
            set 
            {
                imageSource = value;
                OnPropertyChanged("ImageSource");
            } 
        }

        public double ImageHeight 
        { 
            get => imageHeight; 
            set 
            {
                imageHeight = value;
                OnPropertyChanged("ImageHeight");
            } 
        }

        public double ImageWidth
        {
            get => imageWidth;
            set
            {
                imageWidth = value;
                OnPropertyChanged("ImageWidth");
            }
        }
        #endregion

        /// <summary>
        /// Until Init is called, both sizes stay 0.
        /// </summary>
        public void Init()
        {
            DisplayInfo mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            double density = mainDisplayInfo.Density;
            double width = mainDisplayInfo.Width;
            // Pixel width is divided by density, so 1080 px at density 2.625 gives about 411.4
            // units.
            ImageWidth = width / density;
            // The expression evaluates as (ImageWidth * 3) / 4 in double, so 3/4 is not truncated
            // to zero: 411.4 becomes about 308.6.
            ImageHeight = ImageWidth * 3/4;
        }
    }
}
