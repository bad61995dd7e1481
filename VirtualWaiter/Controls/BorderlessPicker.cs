using System.Windows.Input;
using Xamarin.Forms;

namespace VirtualWaiter.Controls
{
    /// <summary>
    /// Picker without the entry underline. IndexChangedCommand runs with no parameter after every
    /// change of the selected index, once the SelectedIndex binding has been updated.
    /// </summary>
    public class BorderlessPicker : Picker
    {
        public static readonly BindableProperty IndexChangedCommandProperty =
            BindableProperty.Create(nameof(IndexChangedCommand), typeof(ICommand), typeof(BorderlessPicker), null);

        public ICommand IndexChangedCommand
        {
            get => (ICommand)GetValue(IndexChangedCommandProperty);
            set => SetValue(IndexChangedCommandProperty, value);
        }

        public BorderlessPicker()
        {
            SelectedIndexChanged += (s, e) =>
            {
                if (IndexChangedCommand != null && IndexChangedCommand.CanExecute(null))
                    IndexChangedCommand.Execute(null);
            };
        }
    }
}
