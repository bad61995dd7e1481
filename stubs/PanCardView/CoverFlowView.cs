// Stand-in for the PanCardView package: the cover-flow card view, here a plain view that can be shown or hidden.
using Xamarin.Forms;

namespace PanCardView
{
    public class CoverFlowView : View
    {
    }
}
