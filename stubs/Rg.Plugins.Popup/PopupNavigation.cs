// Stand-in for the Rg.Plugins.Popup package, which NuGet does not serve here: only the members this app calls.
// PopupNavigation.Instance keeps the real stack of open popups; a host that plays the screen
// shows PopupStack's last page on top of the app's pages.
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        /// <summary>The open popups, bottom first: the last one is on top.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        /// <summary>Removes the top popup; fails when none is open.</summary>
        Task PopAsync(bool animate = true);

        /// <summary>Removes every open popup, top first.</summary>
        Task PopAllAsync(bool animate = true);

        /// <summary>Removes this popup wherever it is in the stack; fails when it is not open.</summary>
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly PopupStackNavigation instance = new PopupStackNavigation();

        public static IPopupNavigation Instance => instance;
    }

    /// <summary>
    /// The in-memory popup stack. Work runs on Xamarin.Forms' main thread when a platform is
    /// set up (the app calls it from background tasks too), else on the caller's thread.
    /// </summary>
    sealed class PopupStackNavigation : IPopupNavigation
    {
        readonly object gate = new object();
        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (gate) return stack.ToArray(); }
        }

        internal bool Contains(PopupPage page)
        {
            lock (gate) return stack.Contains(page);
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                return Task.FromException(new ArgumentNullException(nameof(page)));
            return OnMainThread(() => PushCore(page, animate));
        }

        public Task PopAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                PopupPage top;
                lock (gate)
                {
                    if (stack.Count == 0)
                        throw new InvalidOperationException("No popup is open: the popup stack is empty.");
                    top = stack[stack.Count - 1];
                }
                return RemoveCore(top, animate);
            });
        }

        public Task PopAllAsync(bool animate = true)
        {
            return OnMainThread(async () =>
            {
                PopupPage[] pages;
                lock (gate)
                {
                    if (stack.Count == 0)
                        throw new InvalidOperationException("No popup is open: the popup stack is empty.");
                    pages = stack.ToArray();
                }
                for (int i = pages.Length - 1; i >= 0; i--)
                {
                    if (Contains(pages[i]))
                        await RemoveCore(pages[i], animate);
                }
            });
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                return Task.FromException(new ArgumentNullException(nameof(page)));
            return OnMainThread(() => RemoveCore(page, animate));
        }

        async Task PushCore(PopupPage page, bool animate)
        {
            lock (gate)
            {
                if (stack.Contains(page))
                    throw new InvalidOperationException("This popup is already open.");
                stack.Add(page);
            }

            // Inside the app, so that {StaticResource}/{DynamicResource} and Application-level
            // lookups from the popup work as they do on the phone.
            var app = Application.Current;
            if (app != null && page.Parent == null)
                page.Parent = app;

            // Without a renderer nobody else marks the popup as shown on a platform; XF holds
            // DisplayAlert requests and skips layout until it is.
            EnablePlatform(page);
            page.DescendantAdded += OnDescendantAdded;

            // A popup covers the screen: the same frame as the app's main page, once that has one.
            if (app?.MainPage is Page main && main.Width > 0 && main.Height > 0)
                page.Layout(main.Bounds);

            var animation = animate ? page.Animation : null;
            animation?.Preparing(page.Content, page);
            page.SendAppearing();
            if (animation != null)
                await animation.Appearing(page.Content, page);
        }

        async Task RemoveCore(PopupPage page, bool animate)
        {
            lock (gate)
            {
                if (!stack.Remove(page))
                    throw new InvalidOperationException("This popup is not open: it was never pushed, or it has been removed already.");
            }

            var animation = page.Animation;
            if (animate && animation != null)
                await animation.Disappearing(page.Content, page);
            page.SendDisappearing();
            animation?.Disposing(page.Content, page);

            page.DescendantAdded -= OnDescendantAdded;
            if (page.Parent != null && ReferenceEquals(page.Parent, Application.Current))
                page.Parent = null;
        }

        static void OnDescendantAdded(object sender, ElementEventArgs e) => EnablePlatform(e.Element);

        static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
                visual.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element).LogicalChildren)
                EnablePlatform(child);
        }

        static Task OnMainThread(Func<Task> work)
        {
            bool invokeRequired;
            try
            {
                invokeRequired = Device.IsInvokeRequired;
            }
            catch (InvalidOperationException)
            {
                // No Xamarin.Forms platform is set up (a plain unit test): run here.
                invokeRequired = false;
            }
            if (!invokeRequired)
            {
                try
                {
                    return work();
                }
                catch (Exception e)
                {
                    return Task.FromException(e);
                }
            }
            return Device.InvokeOnMainThreadAsync(work);
        }
    }
}
