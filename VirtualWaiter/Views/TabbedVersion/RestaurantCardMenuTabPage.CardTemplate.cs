/*
 * Builds, in code, the visual tree for one menu item card. The tree is a white rounded Frame
 * around a three-row Grid: a cached image on top, a scrolling area for dish configurations and
 * additions, a block of bound name, description and price labels, and a "Więcej" button.
 * LoadDataTemplate creates new controls on every call and binds them by path to whatever binding
 * context the card later receives. Colors and a converter come from application resources through
 * FindResource. The button's command is found through FindReference, which searches parentValues,
 * so that array should be filled before LoadDataTemplate runs.
 */
using FFImageLoading.Forms;
using Plugin.SharedTransitions;
using VirtualWaiter.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using PelviTro.Controls;


namespace VirtualWaiter.Views.TabbedVersion
{    
    public partial class RestaurantCardMenuTabPage : ContentPage
    {
        private sealed partial class CardTemplate
        {
            /// <summary>
            /// Elements searched in order by FindReference. Entries that are not Element are
            /// ignored, and the first match wins. When this is null, every lookup returns null.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Every call returns a separate Frame with its own controls and name scope. Nothing is
            /// cached between calls, so each card is independent.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var frame = new Frame()
                {
                    BackgroundColor = Color.White,
                    Margin = new Thickness(24, 16, 24, 16),
                    CornerRadius = 10,
                    Padding = new Thickness(0),
                    HasShadow = true
                };

                var dishConfigurationsStackLayout = new StackLayout()
                {
                    Margin = new Thickness(16, 8, 16, 0)
                };
                var additionsStackLayout = new StackLayout()
                {
                    Margin = new Thickness(16, 8, 16, 0)
                };

                // The name scope belongs to this frame. Each card can therefore register the same
                // two names without clashing with other cards.
                var nameScope = new NameScope();
                NameScope.SetNameScope(frame, nameScope);
                ((INameScope)nameScope).RegisterName("dishConfigurationsStackLayout", dishConfigurationsStackLayout);
                // Sets the name as StyleId only when no StyleId exists yet, so an existing value
                // is kept.
                if (dishConfigurationsStackLayout.StyleId == null)
                {
                    dishConfigurationsStackLayout.StyleId = "dishConfigurationsStackLayout";
                }
                ((INameScope)nameScope).RegisterName("additionsStackLayout", additionsStackLayout);
                if (additionsStackLayout.StyleId == null)
                {
                    additionsStackLayout.StyleId = "additionsStackLayout";
                }

                var grid = new Grid()
                {
                    Margin = new Thickness(0),
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                // One star column and a star first row: row 0 (the image) gets whatever height is
                // left after the two Auto rows below it are measured.
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                var image = new CardImage()
                {
                    Margin = new Thickness(0, 0, 0, 8)
                };
                // The image fills the star row 0, above the text and button rows.
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 0);
                image.SetValue(CachedImage.AspectProperty, Aspect.AspectFill);
                image.SetValue(CachedImage.DownsampleToViewSizeProperty, true);
                image.SetValue(CachedImage.LoadingDelayProperty, (int?)1);
                image.SetValue(CachedImage.LoadingPlaceholderProperty, ImageSource.FromFile("loading_image.jpg"));
                // The transition name tags the image for shared-element transitions, where an
                // element with the same name on the target page is paired with it.
                image.SetValue(Transition.NameProperty, "dogtransition");
                image.SetBinding(CachedImage.SourceProperty, new Binding("ImageSource"));
                grid.Children.Add(image);

                // The scroll view spans rows 1 and 2, which are the same cells used by
                // contentLayout and buttonLayout. It is added to the grid before them, so those
                // later children are drawn on top of it.
                var scrollView = new ScrollView();
                Grid.SetRow(scrollView, 1);
                Grid.SetRowSpan(scrollView, 2);
                Grid.SetColumn(scrollView, 0);
                var scrollContent = new StackLayout();
                scrollContent.Children.Add(dishConfigurationsStackLayout);
                scrollContent.Children.Add(additionsStackLayout);
                scrollView.Content = scrollContent;
                grid.Children.Add(scrollView);

                var contentLayout = new CardStackLayout()
                {
                    Margin = new Thickness(16, 8, 16, 8),
                    Spacing = 4
                };
                Grid.SetRow(contentLayout, 1);
                Grid.SetColumn(contentLayout, 0);
                // Tagged for shared transitions like the image and the button, so the text block
                // can animate together with them.
                contentLayout.SetValue(Transition.NameProperty, "contenttransition");

                var nameLabel = new Label()
                {
                    FontSize = 20,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = FindResource<Color>("OnSurfaceColor")
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                contentLayout.Children.Add(nameLabel);

                var descriptionLabel = new Label()
                {
                    FontSize = 14,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 2,
                    TextColor = FindResource<Color>("CaptionColor")
                };
                // Visibility comes from the Description string through the "stringToBool"
                // converter in application resources. The text itself is bound separately on the
                // next line.
                descriptionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: FindResource<IValueConverter>("stringToBool")));
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                contentLayout.Children.Add(descriptionLabel);

                var priceLayout = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center
                };

                var saleIcon = new SvgIcon()
                {
                    HeightRequest = 18,
                    WidthRequest = 18
                };
                saleIcon.SetValue(SvgIcon.IconFillProperty, Color.Gold);
                // The sale icon and the old price share the ActivePromotion binding, so they
                // appear and disappear together.
                saleIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("ActivePromotion"));
                saleIcon.SetValue(CachedImage.SourceProperty, ImageSource.FromFile("sale.svg"));
                priceLayout.Children.Add(saleIcon);

                var oldPriceLabel = new Label()
                {
                    FontSize = 18,
                    TextColor = FindResource<Color>("DisabledColor"),
                    TextDecorations = TextDecorations.Strikethrough,
                    VerticalTextAlignment = TextAlignment.End
                };
                oldPriceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ActivePromotion"));
                // Formats to exactly two decimals: 12.5 shows as "12.50" and 7 as "7.00". The
                // decimal separator follows the current culture.
                oldPriceLabel.SetBinding(Label.TextProperty, new Binding("OldPrice", stringFormat: "{0:0.00}"));
                priceLayout.Children.Add(oldPriceLabel);

                var priceLabel = new Label()
                {
                    MaxLines = 1
                };
                var priceSpan = new Span()
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    TextColor = FindResource<Color>("OnSurfaceColor")
                };
                // The price uses the same two-decimal format as the old price, so the two line up
                // when shown side by side.
                priceSpan.SetBinding(Span.TextProperty, new Binding("Price", stringFormat: "{0:0.00}"));
                // This span holds fixed text. Its leading space separates the currency from the
                // number in the price span.
                var currencySpan = new Span()
                {
                    FontSize = 13,
                    Text = " PLN",
                    TextColor = FindResource<Color>("OnSurfaceColor")
                };
                var formattedPrice = new FormattedString();
                formattedPrice.Spans.Add(priceSpan);
                formattedPrice.Spans.Add(currencySpan);
                // The price and currency are built as spans inside one label, so they can use
                // different sizes and weights on a single line.
                priceLabel.FormattedText = formattedPrice;
                priceLayout.Children.Add(priceLabel);

                contentLayout.Children.Add(priceLayout);
                grid.Children.Add(contentLayout);

                var buttonLayout = new StackLayout();
                Grid.SetRow(buttonLayout, 2);
                Grid.SetColumn(buttonLayout, 0);

                var moreButton = new Button()
                {
                    BackgroundColor = FindResource<Color>("StaticPrimaryColor"),
                    CornerRadius = 18,
                    Margin = new Thickness(8),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Text = "Więcej",
                    TextColor = FindResource<Color>("OnSecondaryColor"),
                    Visual = VisualMarker.Material
                };
                // The command is read from the BindingContext of the element named
                // "RestaurantMenu", not from the card's own item. If FindReference returns null,
                // the binding gets no explicit source.
                moreButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.GoToDetailCommand", source: FindReference("RestaurantMenu")));
                // Path "." passes the card's whole bound item as the command parameter.
                moreButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                moreButton.SetValue(Transition.NameProperty, "buttontransition");
                buttonLayout.Children.Add(moreButton);
                grid.Children.Add(buttonLayout);

                frame.Content = grid;
                return frame;
            }

            /// <summary>
            /// Walks parentValues in order and calls FindByName on each Element. For example, with
            /// parentValues holding a string and then a page that contains "RestaurantMenu", the
            /// string is skipped and the page's match is returned.
            /// </summary>
            private object FindReference(string name)
            {
                if (parentValues == null)
                {
                    return null;
                }
                foreach (var parent in parentValues)
                {
                    if (parent is Element element)
                    {
                        var found = element.FindByName(name);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
                return null;
            }

            /// <summary>
            /// Looks only in Application.Current.Resources. It returns default(T) when there is no
            /// current application, the key is absent, or the stored value is not a T; for
            /// IValueConverter that default is null.
            /// </summary>
            private static T FindResource<T>(string key)
            {
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) && value is T typed)
                {
                    return typed;
                }
                return default(T);
            }
        }
    }
}
