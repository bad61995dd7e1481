/*
 * A Switch subclass with no members beyond an empty constructor.
 */
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class ColorSwitch : Switch
    {
        public ColorSwitch()
        {
        }
    }
}
