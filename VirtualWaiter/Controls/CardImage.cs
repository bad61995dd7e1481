using System.Threading.Tasks;
using FFImageLoading.Forms;
using VirtualWaiter.Helpers;
using Xamarin.Forms;

namespace VirtualWaiter.Controls
{
    /// <summary>
    /// Photo of a menu card. TransformTo(scale) shrinks it towards its top edge to make room for
    /// the dish options; TransformTo() brings it back to full size.
    /// </summary>
    public class CardImage : CachedImage
    {
        public State state = State.NORMAL;

        public async Task TransformTo(double scale)
        {
            state = State.SMALL;
            AnchorY = 0;
            await this.ScaleTo(scale, 250, Easing.CubicOut);
        }

        public async Task TransformTo()
        {
            await this.ScaleTo(1, 250, Easing.CubicOut);
            state = State.NORMAL;
        }
    }
}
