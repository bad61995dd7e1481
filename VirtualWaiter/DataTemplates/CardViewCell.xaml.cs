/*
 * Code-behind for a ViewCell whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardViewCell : ViewCell
    {
        public CardViewCell()
        {
            // Loads the XAML-declared views into this cell.
            InitializeComponent();
        }
    }
}
