/*
 * Builds, in code, the visual tree for one shell flyout entry: a transparent stack holding a white
 * rounded card, whose grid puts an SVG icon in a fixed 48-unit column and a title/subtitle stack
 * in the remaining width. The icon, title and subtitle bind to the item's Icon, Title and Subtitle
 * properties. The grid style, colors and a converter are looked up as resources, first along
 * parentValues and then in the current application. parentValues must therefore be set before
 * LoadDataTemplate runs, or the lookup loop fails on null.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using PelviTro.Controls;
using FFImageLoading.Forms;

namespace VirtualWaiter {
    public partial class AppShell : Shell {
        private sealed partial class FlyoutItemTemplate {
            /// <summary>
            /// Objects searched in order for resources; only VisualElement and Application entries
            /// are consulted and any other entry is skipped.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Creates a fresh tree on every call, so no controls are shared between items; a
            /// missing resource key throws here before anything is returned.
            /// </summary>
            internal object LoadDataTemplate() {
                var root = new StackLayout {
                    BackgroundColor = Color.Transparent
                };

                var card = new Frame {
                    Margin = new Thickness (16.0, 8.0, 16.0, 8.0),
                    Padding = new Thickness (0.0),
                    HasShadow = true,
                    HeightRequest = 48.0,
                    BackgroundColor = Color.White,
                    CornerRadius = 10.0f
                };

                var grid = new Grid {
                    Style = (Style)FindResource ("FloutItemStyle")
                };
                // The 48-unit column and row match the card's HeightRequest of 48, giving the icon
                // a square cell while the Star column takes the rest of the width.
                grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (48.0) });
                grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (48.0) });

                var icon = new SvgIcon {
                    Margin = new Thickness (0.0, 0.0),
                    HeightRequest = 24.0,
                    HorizontalOptions = LayoutOptions.Center
                };
                icon.IconFill = (Color)FindResource ("StaticPrimaryColor");
                icon.IsClickable = false;
                // The item's Icon value is bound through CachedImage's Source property.
                icon.SetBinding (CachedImage.SourceProperty, "Icon");
                icon.WidthRequest = 24.0;
                grid.Children.Add (icon);

                var texts = new StackLayout {
                    Spacing = 0.0,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn (texts, 1);

                var titleLabel = new Label {
                    FontAttributes = FontAttributes.Bold
                };
                titleLabel.SetBinding (Label.TextProperty, "Title");
                titleLabel.TextColor = (Color)FindResource ("OnSurfaceColor");
                titleLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                titleLabel.VerticalTextAlignment = TextAlignment.End;
                texts.Children.Add (titleLabel);

                var subtitleLabel = new Label {
                    FontSize = 12.0
                };
                // Visibility is not fixed; it follows the Subtitle value passed through the
                // "isNullOrEmpty" converter.
                subtitleLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Subtitle", converter: (IValueConverter)FindResource ("isNullOrEmpty")));
                subtitleLabel.LineBreakMode = LineBreakMode.TailTruncation;
                subtitleLabel.SetBinding (Label.TextProperty, "Subtitle");
                subtitleLabel.TextColor = (Color)FindResource ("CaptionColor");
                // Lifts the subtitle 6 units so it sits closer to the title, whose text is aligned
                // to the bottom of its space.
                subtitleLabel.TranslationY = -6.0;
                subtitleLabel.VerticalTextAlignment = TextAlignment.Start;
                texts.Children.Add (subtitleLabel);

                grid.Children.Add (texts);
                card.Content = grid;
                root.Children.Add (card);
                return root;
            }

            /// <summary>
            /// The first match wins, checking each parent's own resources in order. If no parent
            /// has the key, it tries Application.Current and otherwise throws KeyNotFoundException.
            /// </summary>
            private object FindResource (string key) {
                foreach (var parent in parentValues) {
                    if (parent is VisualElement element && element.Resources.TryGetValue (key, out var elementValue))
                        return elementValue;
                    if (parent is Application application && application.Resources.TryGetValue (key, out var applicationValue))
                        return applicationValue;
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue (key, out var currentValue))
                    return currentValue;
                throw new KeyNotFoundException ($"StaticResource not found for key {key}");
            }
        }
    }
}
