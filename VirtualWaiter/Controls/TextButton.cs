using Xamarin.Forms;

namespace VirtualWaiter.Controls
{
    /// <summary>
    /// Button drawn as centred text only; the look comes from its platform renderer.
    /// </summary>
    public class TextButton : Button
    {
    }
}
