/*
 * Forwards ListView item taps to ItemTappedCommand. Both constructors subscribe the same handler.
 * For each tap, the handler passes ItemTappedCommandParameter when it is set, or else the tapped
 * item. It runs Execute only when CanExecute allows it. An IsBusy flag wraps the work and is
 * cleared in finally, even if the command throws.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelviTro.Controls
{
    public class CommandListView : ListView
    {
        #region Properties
        public static readonly BindableProperty ItemTappedCommandProperty =
            BindableProperty.Create(nameof(ItemTappedCommand), typeof(ICommand), typeof(CommandListView), default(ICommand), BindingMode.TwoWay);

        public static readonly BindableProperty ItemTappedCommandParameterProperty =
            BindableProperty.Create(nameof(ItemTappedCommandParameter), typeof(object), typeof(CommandListView), default(object), BindingMode.TwoWay);


        public object ItemTappedCommandParameter
        {
            get => GetValue(ItemTappedCommandParameterProperty);
            set => SetValue(ItemTappedCommandParameterProperty, value);
        }

        public ICommand ItemTappedCommand
        {
            get => (ICommand)GetValue(ItemTappedCommandProperty);
            set => SetValue(ItemTappedCommandProperty, value);
        }

        protected bool IsBusy { get; set; }
        #endregion

        public CommandListView() : base()
        {
            this.ItemTapped += OnItemTapped;
        }

        /// <summary>
        /// Passes the caching strategy to the base and subscribes itself, because this constructor
        /// does not chain to the parameterless one.
        /// </summary>
        public CommandListView(ListViewCachingStrategy strategy) : base(strategy)
        {
            this.ItemTapped += OnItemTapped;
        }

        void OnItemTapped(object sender, ItemTappedEventArgs args)
        {
            // The handler runs synchronously, so the guard only matters if the command causes
            // another ItemTapped before it returns.
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                object resolvedParameter;
                // A fixed parameter overrides the item. With none set, tapping the third row
                // passes that row's bound item.
                if (ItemTappedCommandParameter != null)
                    resolvedParameter = ItemTappedCommandParameter;
                else
                    resolvedParameter = args.Item;

                // With no command nothing runs. A CanExecute of false skips the tap silently.
                if (ItemTappedCommand?.CanExecute(resolvedParameter) ?? true)
                {
                    ItemTappedCommand?.Execute(resolvedParameter);
                }
            }
            catch (Exception) { throw; }
            finally { IsBusy = false; }
        }
    }
}
