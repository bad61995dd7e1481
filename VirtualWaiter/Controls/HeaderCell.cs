using Xamarin.Forms;

namespace VirtualWaiter.Controls
{
    /// <summary>
    /// Group header cell whose height follows the bindable CellHeight.
    /// </summary>
    public class HeaderCell : ViewCell
    {
        public static readonly BindableProperty CellHeightProperty =
            BindableProperty.Create(nameof(CellHeight), typeof(double), typeof(HeaderCell), -1d,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var cell = (HeaderCell)bindable;
                    cell.Height = (double)newValue;
                    // A list with uneven rows measures the cell again with the new height.
                    cell.ForceUpdateSize();
                });

        public double CellHeight
        {
            get => (double)GetValue(CellHeightProperty);
            set => SetValue(CellHeightProperty, value);
        }
    }
}
