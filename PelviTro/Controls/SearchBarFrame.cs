/*
 * Wraps a CustomSearchBar in a CommandFrame and mirrors its text and placeholder through bindable
 * properties. Text is two-way, so typing reaches the caller's binding and the caller's value
 * reaches the bar. The bar's search-button event is raised again with the frame as sender. When
 * Extendable is on, focusing the bar saves the frame's HorizontalOptions and stretches the frame
 * to FillAndExpand, and losing focus puts the saved options back.
 */
using System;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    /// <summary>
    /// Search bar inside a frame. An Extendable frame fills the row's width while the bar has focus.
    /// </summary>
    public class SearchBarFrame : CommandFrame
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SearchBarFrame), default(string), BindingMode.TwoWay);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(SearchBarFrame), default(string));

        public static readonly BindableProperty ExtendableProperty =
            BindableProperty.Create(nameof(Extendable), typeof(bool), typeof(SearchBarFrame), false);

        private readonly CustomSearchBar searchBar;
        /// <summary>
        /// Holds the options from before focus; it carries a saved value only after a Focused event
        /// that happened while Extendable was on.
        /// </summary>
        private LayoutOptions collapsedOptions;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public bool Extendable
        {
            get => (bool)GetValue(ExtendableProperty);
            set => SetValue(ExtendableProperty, value);
        }

        public event EventHandler SearchButtonPressed;

        public SearchBarFrame()
        {
            searchBar = new CustomSearchBar();
            searchBar.SetBinding(SearchBar.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            searchBar.SetBinding(SearchBar.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            searchBar.SearchButtonPressed += (s, e) => SearchButtonPressed?.Invoke(this, e);
            searchBar.Focused += (s, e) =>
            {
                if (!Extendable)
                    return;
                collapsedOptions = HorizontalOptions;
                HorizontalOptions = LayoutOptions.FillAndExpand;
            };
            searchBar.Unfocused += (s, e) =>
            {
                // If Extendable is switched on while the bar already has focus, this restores
                // whatever was saved last, which is the struct's default value if nothing was ever
                // saved.
                if (Extendable)
                    HorizontalOptions = collapsedOptions;
            };
            Content = searchBar;
        }

        /// <summary>
        /// Focuses the inner search bar, so the keyboard opens for it.
        /// </summary>
        public new bool Focus()
        {
            // The new keyword hides the inherited Focus, so a call made through a VisualElement
            // reference focuses the frame itself and not the bar.
            return searchBar.Focus();
        }
    }
}
