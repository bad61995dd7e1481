/*
 * Builds, in code, the cell shown for each entry of the order list: a ViewCell holding a
 * three-column grid with the count, the name with its additions beneath, and the price followed by
 * a fixed suffix, closed by a thin rule. LoadDataTemplate makes a fresh cell on each call and
 * binds its labels to the item's Count, Name, Price and AdditionsLabel properties. Colours come
 * from FindResource, which searches the owning page's resources before the application's, so page
 * should be set before cells are built.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VirtualWaiter.Views
{
    public partial class OrderDetailPage : ContentPage
    {
        // Item template of the order list: count, name, price and additions of each ordered item.
        private sealed class OrderListTemplate
        {
			/// <summary>
			/// Owning page whose resource dictionary is searched first; while it is null, only
			/// application resources are searched.
			/// </summary>
			internal OrderDetailPage page;

			/// <summary>
			/// Returns the first match for key, page before application, or null when neither
			/// dictionary holds it.
			/// </summary>
			private object FindResource(string key)
			{
				object value;
				if (page != null && page.Resources != null && page.Resources.TryGetValue(key, out value))
					return value;
				if (global::Xamarin.Forms.Application.Current != null && global::Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out value))
					return value;
				return null;
			}

			internal object LoadDataTemplate()
			{
				// A new cell and name scope are created on each call, so no views are shared
				// between list rows.
				var root = new global::Xamarin.Forms.ViewCell();
				var nameScope = new global::Xamarin.Forms.Internals.NameScope();
				global::Xamarin.Forms.Internals.NameScope.SetNameScope(root, nameScope);
				var grid = new global::Xamarin.Forms.Grid();
				// Column widths are 30 for the count, star for the name and 80 for the price; in a
				// 360-wide row the name column gets the remaining 250.
				grid.SetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty, new global::Xamarin.Forms.ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("30,*,80"));
				// Two content-sized rows hold the main line and the additions, then a row exactly
				// 1 tall holds the separator.
				grid.SetValue(global::Xamarin.Forms.Grid.RowDefinitionsProperty, new global::Xamarin.Forms.RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto, Auto, 1"));
				grid.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 8, 0, 0));
				var countLabel = new global::Xamarin.Forms.Label();
				countLabel.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
				// The unboxing cast needs OnSurfaceColor to resolve to a Color; if the key is
				// absent FindResource returns null and the cast throws.
				countLabel.TextColor = (global::Xamarin.Forms.Color)FindResource("OnSurfaceColor");
				countLabel.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
				countLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Count"));
				grid.Children.Add(countLabel);
				var nameLabel = new global::Xamarin.Forms.Label();
				nameLabel.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
				nameLabel.TextColor = (global::Xamarin.Forms.Color)FindResource("OnSurfaceColor");
				nameLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Name"));
				grid.Children.Add(nameLabel);
				var priceLabel = new global::Xamarin.Forms.Label();
				priceLabel.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
				priceLabel.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.EndAndExpand);
				priceLabel.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("End"));
				var span = new global::Xamarin.Forms.Span();
				span.SetValue(global::Xamarin.Forms.Span.FontSizeProperty, 14.0);
				span.SetValue(global::Xamarin.Forms.Span.FontAttributesProperty, new global::Xamarin.Forms.FontAttributesConverter().ConvertFromInvariantString("Bold"));
				// The format gives two decimals, so a Price of 12.5 shows as 12.50.
				span.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("Price", stringFormat: "{0:0.00}"));
				var formattedstring = new global::Xamarin.Forms.FormattedString();
				formattedstring.Spans.Add(span);
				// A smaller, unbound span appended after the amount, so the suffix never changes
				// with the item.
				var currencySpan = new global::Xamarin.Forms.Span();
				currencySpan.SetValue(global::Xamarin.Forms.Span.FontSizeProperty, 12.0);
				currencySpan.SetValue(global::Xamarin.Forms.Span.TextProperty, " PLN");
				formattedstring.Spans.Add(currencySpan);
				priceLabel.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, formattedstring);
				grid.Children.Add(priceLabel);
				var separator = new global::Xamarin.Forms.BoxView();
				// Spans all three columns of the last row to draw a faint full-width line under
				// the entry.
				separator.SetValue(global::Xamarin.Forms.Grid.RowProperty, 2);
				separator.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
				separator.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 3);
				separator.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 1.0);
				separator.SetValue(global::Xamarin.Forms.VisualElement.OpacityProperty, 0.13);
				separator.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.EndAndExpand);
				separator.SetValue(global::Xamarin.Forms.BoxView.ColorProperty, global::Xamarin.Forms.Color.Black);
				grid.Children.Add(separator);
				var additionsLabel = new global::Xamarin.Forms.Label();
				// Sits under the name in the second row, leaving the count and price columns empty
				// there.
				additionsLabel.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
				additionsLabel.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
				additionsLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("AdditionsLabel"));
				additionsLabel.TextColor = (global::Xamarin.Forms.Color)FindResource("CaptionColor");
				grid.Children.Add(additionsLabel);
				root.View = grid;
				return root;
			}
        }
    }
}
