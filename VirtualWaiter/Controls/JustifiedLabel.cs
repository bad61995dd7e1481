using Xamarin.Forms;

namespace VirtualWaiter.Controls
{
    /// <summary>
    /// Label with justified text; the justification comes from its platform renderer.
    /// </summary>
    public class JustifiedLabel : Label
    {
    }
}
