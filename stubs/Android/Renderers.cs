// Stand-in for the renderer classes of Xamarin.Forms.Platform.Android: each keeps its element and
// a native control that mirrors the element's text, hint and title.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Widget;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.View, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View, new()
    {
        /// <summary>
        /// The context is dropped here, while Xamarin.Forms passes it on to the Android view that a
        /// renderer is built on.
        /// </summary>
        protected ViewRenderer(Context context)
        {
        }

        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;
        global::Android.Views.View IVisualElementRenderer.View => Control;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TView)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (Control == null)
                Control = new TNativeView();
            UpdateControl();
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateControl();
        }

        /// <summary>
        /// Copies what the native control shows from the element.
        /// </summary>
        protected virtual void UpdateControl()
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        protected override void UpdateControl()
        {
            Control.Text = Element.Text;
            Control.Hint = Element.Placeholder;
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }

        protected override void UpdateControl()
        {
            Control.Text = Element.SelectedIndex < 0 ? null : Element.Items[Element.SelectedIndex];
            Control.Hint = Element.Title;
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        protected override void UpdateControl()
        {
            Control.Text = Element.Text;
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        protected override void UpdateControl()
        {
            Control.Text = Element.Text;
        }
    }

    /// <summary>
    /// UpdateControl is not overridden, so the SearchView shows nothing of the element here, unlike
    /// Xamarin.Forms, which copies the search bar's text and placeholder onto it.
    /// </summary>
    public class SearchBarRenderer : ViewRenderer<SearchBar, SearchView>
    {
        public SearchBarRenderer(Context context) : base(context)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }

        protected override void UpdateControl()
        {
            Control.Text = Element.SelectedIndex < 0 ? null : Element.Items[Element.SelectedIndex];
            UpdatePlaceHolderText();
        }

        protected virtual void UpdatePlaceHolderText()
        {
            Control.Hint = Element.Title;
        }
    }
}
