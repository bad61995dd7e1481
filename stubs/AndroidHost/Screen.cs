// The phone's screen as text: the title, then one line per visible element in layout order, with a
// number on each element that can be used.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public sealed class Screen
    {
        public sealed class Usable
        {
            public Action Tap;
            public Action<string> Type;
            public Action<string> Pick;
        }

        static readonly ConditionalWeakTable<Element, IVisualElementRenderer> renderers = new ConditionalWeakTable<Element, IVisualElementRenderer>();
        static readonly ConditionalWeakTable<Element, Dictionary<object, View>> templated = new ConditionalWeakTable<Element, Dictionary<object, View>>();

        readonly StringBuilder text = new StringBuilder();
        readonly List<Usable> items = new List<Usable>();

        /// <summary>
        /// WebViews on the screen; the phone loads their pages.
        /// </summary>
        public List<WebView> WebViews { get; } = new List<WebView>();

        public Usable this[int number] => number >= 1 && number <= items.Count ? items[number - 1] : null;

        public override string ToString() => text.ToString().TrimEnd();

        public void Alert(string title, string message, string accept, string cancel)
        {
            Line(0, "alert: " + title);
            Line(0, message);
            // An alert is shown as three lines of text rather than an Android dialog. When there
            // is no accept text, only the cancel text is offered, as one choice labelled
            // [ok/cancel].
            Line(0, accept == null ? $"[ok/cancel] {cancel}" : $"[ok] {accept}   [cancel] {cancel}");
        }

        public void Page(Page page, Shell shell = null)
        {
            // A real Android platform marks a page enabled when it builds renderers for it; this
            // screen has no such step, so it sets the flag itself before reading the page.
            page.IsPlatformEnabled = true;
            var titleView = shell == null ? null : Xamarin.Forms.Shell.GetTitleView(page);
            if (titleView != null)
            {
                if (titleView.Parent == null)
                    titleView.Parent = page;
                Line(0, "== " + string.Join(" | ", Texts(titleView)) + " ==");
                RenderInteractive(titleView, 0, false);
            }
            else
                Line(0, "== " + page.Title + " ==");
            foreach (var toolbarItem in page.ToolbarItems)
                Numbered(0, "toolbar: " + toolbarItem.Text, new Usable { Tap = ((IMenuItemController)toolbarItem).Activate });
            // On a real phone a ZXingScannerPage opens the camera. Here only this line of text
            // stands for it, and nothing is scanned.
            if (page is ZXing.Net.Mobile.Forms.ZXingScannerPage)
                Line(0, "(camera: point it at a QR code)");
            if (page is ContentPage content && content.Content != null)
                Render(content.Content, 0, false);
            else if (!(page is ContentPage))
                foreach (var child in Children(page))
                    Render(child, 0, false);
        }

        public void ShellPage(Shell shell, Page page)
        {
            Page(page, shell);
            var item = shell.CurrentItem;
            var sections = item?.Items.Where(s => s.IsVisible).ToList();
            if (sections?.Count > 1)
                foreach (var section in sections)
                    Numbered(0, "tab: " + section.Title + (section == item.CurrentItem ? " (current)" : ""),
                        new Usable { Tap = () => item.CurrentItem = section });
            var contents = item?.CurrentItem?.Items.Where(c => c.IsVisible).ToList();
            if (contents?.Count > 1)
                foreach (var content in contents)
                    Numbered(0, "top tab: " + content.Title + (content == item.CurrentItem.CurrentItem ? " (current)" : ""),
                        new Usable { Tap = () => item.CurrentItem.CurrentItem = content });
        }

        public void Flyout(Shell shell)
        {
            var controller = (IShellController)shell;
            Line(0, "== menu ==");
            if (controller.FlyoutHeader != null)
                Render(controller.FlyoutHeader, 0, false);
            foreach (var element in controller.GenerateFlyoutGrouping().SelectMany(g => g))
            {
                var template = Xamarin.Forms.Shell.GetItemTemplate(element) ?? (element is MenuItem ? shell.MenuItemTemplate : shell.ItemTemplate);
                var label = element is BaseShellItem shellItem ? shellItem.Title : ((MenuItem)element).Text;
                if (template != null)
                    label = string.Join(" | ", Texts(Templated(shell, element, template)));
                Numbered(0, label, new Usable { Tap = () => controller.OnFlyoutItemSelected(element) });
            }
        }

        void Render(Element element, int depth, bool inputTransparent)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible || visual.Opacity <= 0)
                    return;
                inputTransparent |= visual.InputTransparent;
                CreateRenderer(visual);
            }
            var enabled = !inputTransparent && (!(element is VisualElement v) || v.IsEnabled);
            switch (element)
            {
                case Label label:
                    var labelText = LabelText(label);
                    if (enabled && IsTappable(label))
                        Numbered(depth, labelText, Tap(label));
                    else if (!string.IsNullOrWhiteSpace(labelText))
                        Line(depth, labelText);
                    // Links inside the text: spans with their own tap recognizers.
                    foreach (var span in label.FormattedText?.Spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) ?? Enumerable.Empty<Span>())
                        if (enabled)
                            Numbered(depth, "link: " + span.Text, new Usable
                            {
                                Tap = () => span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(r => r.SendTapped(label))
                            });
                    return;
                case Button button:
                    var buttonText = string.IsNullOrEmpty(button.Text) ? "(" + CellImageName(button) + ")" : button.Text;
                    if (enabled)
                        Numbered(depth, "button: " + buttonText, new Usable { Tap = ((IButtonController)button).SendClicked });
                    else
                        Line(depth, "button (disabled): " + buttonText);
                    return;
                case InputView _:
                case Picker _:
                case DatePicker _:
                case TimePicker _:
                case Stepper _:
                case Switch _:
                case CheckBox _:
                case RadioButton _:
                    Input(element, depth, enabled);
                    return;
                case ListView list:
                    RenderList(list, depth, enabled);
                    return;
                case ItemsView itemsView:
                    RenderItems(itemsView, depth, enabled);
                    return;
                case WebView webView:
                    WebViews.Add(webView);
                    Line(depth, "web page: " + (webView.Source as UrlWebViewSource)?.Url);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Line(depth, "(loading...)");
                    return;
                // A map is shown only as its pins, with each position rounded to four decimals,
                // for example 52.52 and 13.405 become (52.5200, 13.4050). No tiles are drawn, and
                // the map takes no taps.
                case Xamarin.Forms.Maps.Map map:
                    Line(depth, "map: " + string.Join("; ", map.Pins.Select(p => $"{p.Label} ({p.Position.Latitude:0.0000}, {p.Position.Longitude:0.0000})")));
                    return;
                case ZXing.Net.Mobile.Forms.ZXingBarcodeImageView barcode:
                    Line(depth, $"{barcode.BarcodeFormat}: {barcode.BarcodeValue}");
                    return;
            }
            if (enabled && IsTappable(element) && !Children(element).Any(HasInteractive))
            {
                var image = ImageName(element);
                var texts = string.Join(" | ", Texts(element));
                Numbered(depth, ((image != null || texts.Length == 0 ? "(" + (image ?? "image") + ") " : "") + texts).TrimEnd(), Tap((View)element));
                return;
            }
            foreach (var child in Children(element))
                Render(child, depth, inputTransparent);
        }

        void Input(Element element, int depth, bool enabled)
        {
            var item = new Usable();
            string line;
            switch (element)
            {
                case SearchBar searchBar:
                    line = $"search: {searchBar.Text} ({searchBar.Placeholder})";
                    item.Type = value => Typed(searchBar, value, () => searchBar.Text = value, ((ISearchBarController)searchBar).OnSearchButtonPressed);
                    break;
                case Entry entry:
                    line = $"input: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}" + (string.IsNullOrEmpty(entry.Placeholder) ? "" : $" ({entry.Placeholder})");
                    item.Type = value => Typed(entry, value, () => entry.Text = value, ((IEntryController)entry).SendCompleted);
                    break;
                case Editor editor:
                    line = $"text: {editor.Text}" + (string.IsNullOrEmpty(editor.Placeholder) ? "" : $" ({editor.Placeholder})");
                    item.Type = value => Typed(editor, value, () => editor.Text = value, ((IEditorController)editor).SendCompleted);
                    break;
                case Picker picker:
                    var choices = picker.Items.ToList();
                    var shown = picker.SelectedIndex >= 0 && picker.SelectedIndex < choices.Count ? choices[picker.SelectedIndex]
                        : (renderers.TryGetValue(picker, out var renderer) ? (renderer.View as Android.Widget.TextView)?.Hint : null) ?? picker.Title;
                    line = $"choice: {shown} [{string.Join(", ", choices)}]";
                    // Instead of Android's list dialog, a choice is typed. Choose takes the first
                    // case-insensitive exact match, or else the first item that starts with the
                    // text, so "ap" picks Apple from [Apple, Apricot]. When nothing matches, it
                    // throws ArgumentException.
                    item.Pick = value => picker.SelectedIndex = Choose(choices, value);
                    break;
                case DatePicker datePicker:
                    line = $"date: {datePicker.Date:yyyy-MM-dd}";
                    // A date is typed and parsed with the invariant culture instead of being
                    // picked in Android's calendar dialog. Text that does not parse throws
                    // FormatException.
                    item.Pick = value => datePicker.Date = DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case TimePicker timePicker:
                    line = $"time: {timePicker.Time:hh\\:mm}";
                    item.Pick = value => timePicker.Time = TimeSpan.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case Stepper stepper:
                    line = $"stepper: {stepper.Value}";
                    item.Pick = value => stepper.Value = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case Switch toggle:
                    line = "switch: " + (toggle.IsToggled ? "on" : "off");
                    item.Tap = () => toggle.IsToggled = !toggle.IsToggled;
                    break;
                case CheckBox checkBox:
                    line = checkBox.IsChecked ? "[x]" : "[ ]";
                    item.Tap = () => checkBox.IsChecked = !checkBox.IsChecked;
                    break;
                default:
                    var radio = (RadioButton)element;
                    line = (radio.IsChecked ? "(o) " : "( ) ") + (radio.Content is View view ? string.Join(" | ", Texts(view)) : radio.Content);
                    item.Tap = () => radio.IsChecked = true;
                    break;
            }
            if (enabled)
                Numbered(depth, line, item);
            else
                Line(depth, line + " (disabled)");
        }

        /// <summary>
        /// Focuses the field, types the text and presses the keyboard's done key, as a user does.
        /// </summary>
        static void Typed(VisualElement field, string value, Action setText, Action done)
        {
            // On Android the renderer sets IsFocused when the native field gains and loses focus.
            // Here the flag is set around the text change and the done action, so Focused and
            // Unfocused handlers still run in that order.
            field.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            setText();
            done();
            field.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        static int Choose(List<string> choices, string value)
        {
            var index = choices.FindIndex(c => string.Equals(c, value, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                index = choices.FindIndex(c => c.StartsWith(value, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                throw new ArgumentException("no choice " + value);
            return index;
        }

        void RenderList(ListView list, int depth, bool enabled)
        {
            var controller = (IListViewController)list;
            if (controller.HeaderElement != null)
                Render(controller.HeaderElement, depth, !enabled);
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < cells.Count; g++)
                {
                    var group = cells.GetGroup(g);
                    if (group.HeaderContent != null)
                        RenderCell(list, group.HeaderContent, depth, false, null);
                    for (var i = 0; i < group.Count; i++)
                    {
                        var (groupIndex, index) = (g, i);
                        RenderCell(list, group[i], depth, enabled, () => list.NotifyRowTapped(groupIndex, index, null));
                    }
                }
            }
            else
            {
                for (var i = 0; i < cells.Count; i++)
                {
                    var index = i;
                    RenderCell(list, cells[i], depth, enabled, () => list.NotifyRowTapped(index, null));
                }
            }
            if (controller.FooterElement != null)
                Render(controller.FooterElement, depth, !enabled);
        }

        void RenderCell(ListView list, Cell cell, int depth, bool enabled, Action tap)
        {
            var view = cell is ViewCell viewCell ? viewCell.View : null;
            if (view != null && !view.IsVisible)
                return;
            var texts = view != null ? Texts(view) : new List<string> { (cell as TextCell)?.Text, (cell as TextCell)?.Detail }.Where(t => !string.IsNullOrEmpty(t)).ToList();
            if (enabled && tap != null && cell.IsEnabled)
                Numbered(depth, "- " + string.Join(" | ", texts), new Usable { Tap = tap });
            else
                Line(depth, "- " + string.Join(" | ", texts));
            if (view != null)
                RenderInteractive(view, depth + 1, !enabled);
        }

        void RenderItems(ItemsView itemsView, int depth, bool enabled)
        {
            var source = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var grouped = itemsView is GroupableItemsView groupable && groupable.IsGrouped;
            var selectable = itemsView as SelectableItemsView;
            var shownViews = new HashSet<View>();
            if (source.Count == 0 && itemsView.EmptyView != null)
                Line(depth, itemsView.EmptyView is View emptyView ? string.Join(" | ", Texts(emptyView)) : itemsView.EmptyView.ToString());
            foreach (var entry in source)
            {
                if (grouped)
                {
                    var header = ((GroupableItemsView)itemsView).GroupHeaderTemplate;
                    if (header != null)
                        Line(depth, string.Join(" | ", Texts(Show(itemsView, entry, header, shownViews))));
                    foreach (var item in (IEnumerable)entry)
                        RenderItem(itemsView, item, depth, enabled, selectable, shownViews);
                }
                else
                    RenderItem(itemsView, entry, depth, enabled, selectable, shownViews);
            }
            // Views of items that are gone are removed, as the platform recycles them.
            var cache = templated.GetOrCreateValue(itemsView);
            foreach (var gone in cache.Where(p => !shownViews.Contains(p.Value)).ToList())
            {
                cache.Remove(gone.Key);
                itemsView.RemoveLogicalChild(gone.Value);
            }
        }

        void RenderItem(ItemsView itemsView, object item, int depth, bool enabled, SelectableItemsView selectable, HashSet<View> shownViews)
        {
            var view = itemsView.ItemTemplate == null ? null : Show(itemsView, item, itemsView.ItemTemplate, shownViews);
            if (view != null && !view.IsVisible)
                return;
            var line = "- " + (view == null ? item?.ToString() : string.Join(" | ", Texts(view)));
            if (selectable != null && selectable.SelectionMode != SelectionMode.None && enabled)
            {
                Numbered(depth, line + (Equals(selectable.SelectedItem, item) ? " (selected)" : ""), new Usable
                {
                    Tap = () =>
                    {
                        if (selectable.SelectionMode == SelectionMode.Single)
                            selectable.SelectedItem = item;
                        else if (!selectable.SelectedItems.Remove(item))
                            selectable.SelectedItems.Add(item);
                    }
                });
            }
            else
                Line(depth, line);
            if (view != null)
                RenderInteractive(view, depth + 1, !enabled);
        }

        View Show(ItemsView itemsView, object item, DataTemplate template, HashSet<View> shownViews)
        {
            var cache = templated.GetOrCreateValue(itemsView);
            // Views are cached per item, not per position as with Android's recycled
            // CollectionView rows. Items that are equal share one view, a null item is keyed by
            // the ItemsView itself, and a DataTemplateSelector is asked only when the view is
            // first made.
            if (!cache.TryGetValue(item ?? itemsView, out var view))
            {
                if (template is DataTemplateSelector selector)
                    template = selector.SelectTemplate(item, itemsView);
                var content = template.CreateContent();
                view = content as View ?? (content as ViewCell)?.View;
                view.BindingContext = item;
                itemsView.AddLogicalChild(view);
                cache[item ?? itemsView] = view;
            }
            shownViews.Add(view);
            return view;
        }

        static View Templated(Element parent, object item, DataTemplate template)
        {
            var cache = templated.GetOrCreateValue(parent);
            if (!cache.TryGetValue(item, out var view))
            {
                var content = template.CreateContent();
                view = content as View ?? (content as ViewCell)?.View;
                view.BindingContext = item;
                view.Parent = parent;
                cache[item] = view;
            }
            return view;
        }

        /// <summary>
        /// Renders only the elements that can be used, e.g. the buttons of a list row or title bar
        /// whose texts are already on its line.
        /// </summary>
        void RenderInteractive(Element element, int depth, bool inputTransparent)
        {
            inputTransparent |= element is VisualElement own && own.InputTransparent;
            foreach (var child in Children(element))
            {
                if (child is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0))
                    continue;
                if (IsInteractive(child))
                    Render(child, depth, inputTransparent);
                else
                    RenderInteractive(child, depth, inputTransparent);
            }
        }

        static bool IsInteractive(Element element) =>
            element is Button || element is InputView || element is Picker || element is DatePicker || element is TimePicker
            || element is Stepper || element is Switch || element is CheckBox || element is RadioButton || element is ItemsView
            || element is ListView || IsTappable(element);

        static bool HasInteractive(Element element)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.InputTransparent))
                return false;
            return IsInteractive(element) || Children(element).Any(HasInteractive);
        }

        /// <summary>
        /// A view with a tap recognizer that does something: a control with a Command property
        /// counts only when it has a command or a Tapped handler.
        /// </summary>
        static bool IsTappable(Element element)
        {
            if (!(element is View view) || view.InputTransparent || !view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                return false;
            var type = view.GetType();
            var command = type.GetProperty("Command");
            if (command == null || command.GetValue(view) != null)
                return true;
            for (; type != null; type = type.BaseType)
                if (type.GetField("Tapped", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(view) != null)
                    return true;
            return false;
        }

        static Usable Tap(View view) => new Usable
        {
            Tap = () =>
            {
                foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    recognizer.SendTapped(view);
            }
        };

        /// <summary>
        /// The texts a user sees inside an element, in layout order.
        /// </summary>
        static List<string> Texts(Element element)
        {
            var texts = new List<string>();
            void Collect(Element e)
            {
                if (e is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0))
                    return;
                switch (e)
                {
                    case Label label:
                        texts.Add(LabelText(label));
                        return;
                    case Button button:
                        texts.Add(button.Text);
                        return;
                    case Entry entry:
                        texts.Add(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text);
                        return;
                    case CheckBox checkBox:
                        texts.Add(checkBox.IsChecked ? "[x]" : "[ ]");
                        return;
                }
                foreach (var child in Children(e))
                    Collect(child);
            }
            Collect(element);
            return texts.Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
        }

        static string LabelText(Label label) =>
            label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        /// <summary>
        /// The name of the first image shown in the element, e.g. an icon's file.
        /// </summary>
        static string ImageName(Element element)
        {
            var source = (element as FFImageLoading.Forms.CachedImage)?.Source ?? (element as Image)?.Source;
            if (source is FileImageSource file)
                return file.File;
            if (source is UriImageSource uri)
                return uri.Uri.ToString();
            return Children(element).Where(c => ((VisualElement)c).IsVisible).Select(ImageName).FirstOrDefault(n => n != null);
        }

        /// <summary>
        /// A button without text shows its image, or the icon drawn over it in its grid cell.
        /// </summary>
        static string CellImageName(Button button)
        {
            if (button.ImageSource is FileImageSource file)
                return file.File;
            var cell = button.Parent is Grid grid ? grid.Children.Where(c => c != button && Grid.GetRow(c) == Grid.GetRow(button) && Grid.GetColumn(c) == Grid.GetColumn(button)) : Enumerable.Empty<View>();
            return cell.Select(ImageName).FirstOrDefault(n => n != null) ?? "image";
        }

        /// <summary>
        /// Children in layout order: a grid's by row, then column.
        /// </summary>
        static IEnumerable<Element> Children(Element element)
        {
            var children = ((IElementController)element).LogicalChildren.OfType<VisualElement>();
            if (element is Grid)
                children = children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn);
            return children;
        }

        static void CreateRenderer(VisualElement element)
        {
            if (renderers.TryGetValue(element, out _))
                return;
            var type = Registrar.Registered.GetHandlerType(element.GetType());
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
                return;
            // Each element gets one renderer, made with the application context and held only
            // while the element lives. Unlike Android, nothing here lays the renderer out or adds
            // it to a view tree. Its view is read only for a Picker's hint when nothing is
            // selected.
            var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, Android.App.Application.Context);
            renderers.Add(element, renderer);
            renderer.SetElement(element);
        }

        void Numbered(int depth, string line, Usable item)
        {
            items.Add(item);
            Line(depth, $"[{items.Count}] {line}");
        }

        void Line(int depth, string line)
        {
            text.Append(' ', depth * 2).AppendLine(line);
        }
    }
}
