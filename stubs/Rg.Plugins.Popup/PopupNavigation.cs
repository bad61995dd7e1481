// Stand-in for the Rg.Plugins.Popup package: a popup stack that runs the pages' appearing and disappearing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        event EventHandler<PopupNavigationEventArgs> Pushed;
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupPage Page { get; }

        public PopupNavigationEventArgs(PopupPage page)
        {
            Page = page;
        }
    }

    public class PopupNavigation : IPopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> stack = new List<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Pushed;

        public IReadOnlyList<PopupPage> PopupStack => stack.AsReadOnly();

        /// <summary>
        /// The animate argument is ignored here, as in every method of this stub, and the task
        /// returned is already complete; in Rg.Plugins.Popup, animate decides whether the page's
        /// Animation plays, and the task ends after it.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            // The app's element tree holds the popup while it is shown, so its resource lookups
            // reach the application's resources.
            page.Parent = Application.Current;
            stack.Add(page);
            Pushed?.Invoke(this, new PopupNavigationEventArgs(page));
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (stack.Count == 0)
                return Task.FromException(new InvalidOperationException("No popup to pop."));

            Remove(stack[stack.Count - 1]);
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            while (stack.Count > 0)
                Remove(stack[stack.Count - 1]);
            return Task.CompletedTask;
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (!stack.Contains(page))
                return Task.FromException(new InvalidOperationException("The popup is not shown."));

            Remove(page);
            return Task.CompletedTask;
        }

        void Remove(PopupPage page)
        {
            stack.Remove(page);
            page.SendDisappearing();
            page.Parent = null;
        }
    }
}
