// Stand-in for the Plugin.SharedTransitions package: the name that ties an element to its match on the next page.
using Xamarin.Forms;

namespace Plugin.SharedTransitions
{
    public static class Transition
    {
        public static readonly BindableProperty NameProperty =
            BindableProperty.CreateAttached("Name", typeof(string), typeof(Transition), null);
    }
}
