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
			internal OrderDetailPage page;

			private object FindResource(string key)
			{
				object value;
				// Page resources are searched before application resources, so a page-level key
				// overrides an app-wide key with the same name.
				if (page != null && page.Resources != null && page.Resources.TryGetValue(key, out value))
					return value;
				if (global::Xamarin.Forms.Application.Current != null && global::Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out value))
					return value;
				// Null when neither dictionary holds the key or there is no current application.
				return null;
			}

			internal object LoadDataTemplate()
			{
				var root = new global::Xamarin.Forms.ViewCell();
				var resources = new global::Xamarin.Forms.Internals.NameScope();
				global::Xamarin.Forms.Internals.NameScope.SetNameScope(root, resources);
				var __that = new global::Xamarin.Forms.Grid();
				// The count gets 30 units and the price 80, and the name takes whatever width is
				// left.
				__that.SetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty, new global::Xamarin.Forms.ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("30,*,80"));
				// Two auto-sized rows for the item line and its additions, then a fixed 1-unit row
				// that only holds the divider.
				__that.SetValue(global::Xamarin.Forms.Grid.RowDefinitionsProperty, new global::Xamarin.Forms.RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto, Auto, 1"));
				__that.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 8, 0, 0));
				var column = new global::Xamarin.Forms.Label();
				column.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
				// The cast unboxes the lookup result, so a missing "OnSurfaceColor" key makes
				// FindResource return null and this line throws; the key must exist on the page or
				// in the application.
				column.TextColor = (global::Xamarin.Forms.Color)FindResource("OnSurfaceColor");
				column.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
				column.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Count"));
				__that.Children.Add(column);
				var column1 = new global::Xamarin.Forms.Label();
				column1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
				column1.TextColor = (global::Xamarin.Forms.Color)FindResource("OnSurfaceColor");
				column1.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Name"));
				__that.Children.Add(column1);
				var column2 = new global::Xamarin.Forms.Label();
				column2.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
				column2.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.EndAndExpand);
				column2.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("End"));
				var span = new global::Xamarin.Forms.Span();
				span.SetValue(global::Xamarin.Forms.Span.FontSizeProperty, 14.0);
				span.SetValue(global::Xamarin.Forms.Span.FontAttributesProperty, new global::Xamarin.Forms.FontAttributesConverter().ConvertFromInvariantString("Bold"));
				// Always two decimals, e.g. 12.5 shows as "12.50". The separator follows the
				// current culture, so it may be a comma.
				span.SetBinding(global::Xamarin.Forms.Span.TextProperty, new global::Xamarin.Forms.Binding("Price", stringFormat: "{0:0.00}"));
				var formattedstring = new global::Xamarin.Forms.FormattedString();
				formattedstring.Spans.Add(span);
				var span1 = new global::Xamarin.Forms.Span();
				span1.SetValue(global::Xamarin.Forms.Span.FontSizeProperty, 12.0);
				// The currency suffix is a separate, smaller span so it stays unbound and
				// unbolded.
				span1.SetValue(global::Xamarin.Forms.Span.TextProperty, " PLN");
				formattedstring.Spans.Add(span1);
				column2.SetValue(global::Xamarin.Forms.Label.FormattedTextProperty, formattedstring);
				__that.Children.Add(column2);
				var column3 = new global::Xamarin.Forms.BoxView();
				// Spans all three columns of the last row to draw a thin line under each item.
				column3.SetValue(global::Xamarin.Forms.Grid.RowProperty, 2);
				column3.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
				column3.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 3);
				column3.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 1.0);
				// Black at this low opacity gives a faint divider rather than a solid line.
				column3.SetValue(global::Xamarin.Forms.VisualElement.OpacityProperty, 0.13);
				column3.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.EndAndExpand);
				column3.SetValue(global::Xamarin.Forms.BoxView.ColorProperty, global::Xamarin.Forms.Color.Black);
				__that.Children.Add(column3);
				var column4 = new global::Xamarin.Forms.Label();
				// Placed in the second row under the name column, so the additions sit beneath the
				// dish name.
				column4.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
				column4.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
				column4.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("AdditionsLabel"));
				// The same cast rule applies: "CaptionColor" must resolve.
				column4.TextColor = (global::Xamarin.Forms.Color)FindResource("CaptionColor");
				__that.Children.Add(column4);
				root.View = __that;
				return root;
			}
        }
    }
}
