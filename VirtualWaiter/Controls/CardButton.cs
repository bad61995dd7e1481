using System.Threading.Tasks;
using VirtualWaiter.Helpers;
using Xamarin.Forms;

namespace VirtualWaiter.Controls
{
    /// <summary>
    /// Button of a menu card that opens and closes the dish options; SmallState shrinks it while
    /// the options are shown and NormalState restores it.
    /// </summary>
    public class CardButton : Button
    {
        public State state = State.NORMAL;

        public async Task SmallState()
        {
            state = State.SMALL;
            await this.ScaleTo(0.8, 250, Easing.CubicOut);
        }

        public async Task NormalState()
        {
            await this.ScaleTo(1, 250, Easing.CubicOut);
            state = State.NORMAL;
        }
    }
}
