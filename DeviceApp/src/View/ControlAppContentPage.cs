/*
 * Base page for the app's screens. On appearing it registers with the app lifecycle, marks itself
 * foreground and, if its exact type is in BikeConfigViewList, subscribes to the shared sync
 * watcher; on disappearing it undoes each of these steps. A sync start closes open popups and
 * remembers the bike. A later sync end shows a switch toast if the bike ID changed and then
 * returns to the root page. JumpTo must run before the page appears: it stores a search target and
 * calls the subclass hook that fills the jump definitions, and OnAppearing then scrolls to that
 * element.
 */
using System;
using System.Collections.Generic;
using DeviceApp.Common;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel;
using DeviceApp.ViewModel.Types;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace DeviceApp.View
{
    public abstract class ControlAppContentPage : ContentPage, IApplicationLifeCycle
    {
        /// <summary>
        /// Matched with GetType(), so only these exact runtime types subscribe to sync events; a
        /// subclass of a listed type does not match.
        /// </summary>
        protected static readonly IList<Type> BikeConfigViewList = new List<Type>
        {
            typeof(C002), typeof(C023), typeof(C040),
            typeof(C041AntBleDetailMenu), typeof(C041Di2ShifterDetailMenu), typeof(C041PmsDetailMenu), typeof(C041SmartTrainerDetailMenu),typeof(C041AllLightMenu), typeof(C041BikeLightMenu),
            typeof(C042),typeof(C043), typeof(C044),
            typeof(C045ChainRing), typeof(C045Sprocket), 
            typeof(C046),
            typeof(C047),
            typeof(C048),
            typeof(C060)
        };

        /// <summary>
        /// True from OnAppearing until OnDisappearing.
        /// </summary>
        protected bool IsForeground { get; set; }
        protected JumpToDefinitions Definitions { get; private set; }
        protected bool FromSearch { get; set; }
        /// <summary>
        /// Fetched once for each page instance, when the page is constructed.
        /// </summary>
        protected readonly CycleComputerSyncWatcher watcher = App.GetSyncWatcher();

        /// <summary>
        /// Bike reported by the last sync start this page saw. While it is null, a sync end does
        /// nothing.
        /// </summary>
        private Bike prevBike = null;

        public ControlAppContentPage()
        {
            On<iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, string.Empty);
            App.AllowBackButton = false;
            Definitions = new JumpToDefinitions();
        }

        public ControlAppContentPage JumpTo(string jumpTo)
        {
            // Only the first target is kept; a later call made while a name is already stored
            // returns the page unchanged.
            if (!string.IsNullOrEmpty(Definitions.JumpToItemName))
            {
                return this;
            }
            FromSearch = true;
            Definitions.JumpToItemName = jumpTo;
            // Runs after the name is stored, so the subclass can fill JumpToDictionary and
            // ScrollViewForJumpTo for it.
            RegisteredJumpToDefinition();
            return this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (ControlAppContentPage.BikeConfigViewList.Contains(GetType()))
            {
                Logger.D("OnAppearing : " + GetType().Name);
                // Added on every appearing and removed in OnDisappearing, so a hidden page gets no
                // sync events.
                watcher.SyncEvent += SyncEvent;
            }

            App.RegisterLifeCycle(this);
            IsForeground = true;
            JumpToItem();
        }

        protected virtual async void SyncEvent(object sender, Tuple<CycleComputer.Sync, Bike> e)
        {
            switch (e.Item1)
            {
                case CycleComputer.Sync.Start:
                    Logger.D("Sync Start @" + GetType().Name);
                    prevBike = e.Item2;
                    // Popups are closed through the main thread because they are UI.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (PopupNavigation.Instance.PopupStack.Count > 0)
                        {
                            await PopupNavigation.Instance.PopAllAsync();
                        }
                    });
                    break;
                case CycleComputer.Sync.End:
                    Logger.D("Sync End @" + GetType().Name);
                    // With no recorded start, or no bike at the end, the page shows no toast and
                    // does not pop to root.
                    if (prevBike == null || e.Item2 == null)
                    {
                        break;
                    }
                    // Example: start reports BikeID 1 and end reports BikeID 2, so the toast shows
                    // 2 and that bike's name, then the page pops to root. With the same ID, only
                    // the pop to root happens.
                    if(e.Item2.BikeID != prevBike.BikeID)
                    {
                        PopupUtility.PushAndPop(String.Format(Resource.AppResources.ToastToSwitch, e.Item2.BikeID, e.Item2.Value.BikeName));
                    }
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PopToRootAsync();
                    });
                    // Cleared so that a second end without a new start is ignored.
                    prevBike = null;
                    break;
                default:
                    break;
            }
        }

        private void JumpToItem()
        {
            // Scrolls only when the page was opened through JumpTo, the definitions are complete
            // and the stored name is a key in the dictionary.
            if (!FromSearch)
            {
                return;
            }
            if (!Definitions.IsValid())
            {
                return;
            }
            if (!Definitions.JumpToDictionary.ContainsKey(Definitions.JumpToItemName))
            {
                return;
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                var element = Definitions.JumpToDictionary[Definitions.JumpToItemName];
                // Waits briefly before scrolling.
                await System.Threading.Tasks.Task.Delay(1);
                // Animates the scroll until the element sits at the top of the scroll view.
                await Definitions.ScrollViewForJumpTo.ScrollToAsync(element, ScrollToPosition.Start, true);

            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (ControlAppContentPage.BikeConfigViewList.Contains(GetType()))
            {
                Logger.D("OnDisappearing : " + GetType().Name);
                watcher.SyncEvent -= SyncEvent;
            }
            App.UnregisterLifeCycle(this);
            IsForeground = false;
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnSleep()
        {
        }

        protected virtual void RegisteredJumpToDefinition()
        {
        }

        protected async System.Threading.Tasks.Task ShowPickerPopupAsync(
            string title,
            IList<string> pickerList,
            int selectedIndex,
            Action<PickerPopupViewModel, PickerPopupResult> callback)
        {
            // The key is the title plus the page type name. The same key goes to PickerPopup, so
            // only that popup's result reaches this handler. Two pickers with the same title on
            // one page type share a key.
            MessagingCenter.Subscribe<PickerPopupViewModel, PickerPopupResult>(
                this,
                title + GetType().Name,
                (sender, args) =>
                {
                    callback(sender, args);
                    // Unsubscribes after the first result, so the callback runs at most once for
                    // each popup.
                    MessagingCenter.Unsubscribe<PickerPopupViewModel, PickerPopupResult>(
                        this,
                        title + GetType().Name);
                });
            // Completes when the popup has been pushed, not when a choice is made; the result
            // arrives later through the callback.
            await PopupNavigation.Instance.PushAsync(new PickerPopup(title, title + GetType().Name, pickerList, selectedIndex));
        }

        protected class JumpToDefinitions
        {
            internal string JumpToItemName { get; set; } = string.Empty;

            internal Dictionary<string, Element> JumpToDictionary { get; set; }
            internal Xamarin.Forms.ScrollView ScrollViewForJumpTo { get; set; }
            /// <summary>
            /// True only with a non-empty name, a non-null and non-empty dictionary, and a scroll
            /// view to scroll.
            /// </summary>
            internal bool IsValid()
            {
                if (string.IsNullOrEmpty(JumpToItemName))
                {
                    return false;
                }
                if (JumpToDictionary == null || JumpToDictionary.Count == 0)
                {
                    return false;
                }
                if (ScrollViewForJumpTo == null)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
