// Stand-in for the Xamarin.CommunityToolkit package: a header that is always shown over a content shown only while expanded.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class Expander : StackLayout
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), propertyChanged: OnHeaderChanged);
        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), propertyChanged: OnContentChanged);
        /// <summary>
        /// Only setting IsExpanded opens or closes this stub, and its content appears or disappears
        /// at once, whereas the toolkit's Expander also toggles it when the header is tapped and
        /// animates the change.
        /// </summary>
        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, propertyChanged: (b, o, n) => ((Expander)b).ShowContent());

        public Expander()
        {
            Spacing = 0;
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }
        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        static void OnHeaderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = (Expander)bindable;
            if (oldValue is View oldHeader)
                expander.Children.Remove(oldHeader);
            if (newValue is View header)
                expander.Children.Insert(0, header);
        }

        static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = (Expander)bindable;
            if (oldValue is View oldContent)
                expander.Children.Remove(oldContent);
            expander.ShowContent();
        }

        // The content is a child only while the expander is open.
        void ShowContent()
        {
            if (Content == null)
                return;
            bool shown = Children.Contains(Content);
            if (IsExpanded && !shown)
                Children.Add(Content);
            else if (!IsExpanded && shown)
                Children.Remove(Content);
        }
    }
}
