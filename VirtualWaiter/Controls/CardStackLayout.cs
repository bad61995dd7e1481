using System.Threading.Tasks;
using VirtualWaiter.Helpers;
using Xamarin.Forms;

namespace VirtualWaiter.Controls
{
    /// <summary>
    /// Name, description and price block of a menu card. TransformTo(part, image) moves it up by
    /// that part of the image height, under the shrunken photo; TransformTo() moves it back.
    /// </summary>
    public class CardStackLayout : StackLayout
    {
        public State state = State.NORMAL;

        public async Task TransformTo(double part, CardImage image)
        {
            state = State.SMALL;
            await this.TranslateTo(0, -image.Height * part, 250, Easing.CubicOut);
        }

        public async Task TransformTo()
        {
            await this.TranslateTo(0, 0, 250, Easing.CubicOut);
            state = State.NORMAL;
        }
    }
}
