/*
 * Drives a layout-pattern picker that works in one of two modes chosen by C034.TransitionSource.
 * Coming from C018, patterns toggle freely and the chosen set is kept in application properties as
 * a list of DATA_FIELD_LAYOUT values, written on first display and on Completion. Coming from
 * C035, exactly one pattern is selected, and each pick at once replaces the edited page of the
 * device's page set with that pattern's default layout; Cancel writes the page captured at
 * construction back. Items in ItemDataList are matched to DATA_FIELD_LAYOUT values by their
 * position in Enum.GetValues order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.DataField;
using DeviceApp.View;
using DeviceApp.ViewModel.Types;
using Xamarin.Forms;
using Page = DeviceApp.Model.DataField.Page;

namespace DeviceApp.ViewModel
{
    public class C034ViewModel
    {
        private readonly INavigation navigation;

        /// <summary>
        /// Indexes of the page set and of the page inside it being edited; both are zero-based and
        /// are set only in C035 mode.
        /// </summary>
        private readonly int currentPageSet;
        private readonly int currentPageIndex;
        /// <summary>
        /// Zero-based index into ItemDataList of the pattern the page had on entry, and the Page
        /// object then in that slot; OnAttachView uses the first and Cancel the second.
        /// </summary>
        private readonly int originalLayoutType;
        private readonly Page originalPage;

        public ICommand CancelCommand { get; }

        public ICommand CompletionCommand { get; }

        public ICommand PatternSelectCommand { get; }

        public OnClick OnClickListener { get; }

        private readonly CycleComputer cycleComputer;

        public List<C034LayoutPatternData> ItemDataList { get; set; }

        /// <summary>
        /// Captions built by inserting each division count into the C034DivisionNumber resource
        /// format.
        /// </summary>
        public string Unit3 { get; } = string.Format(Resource.AppResources.C034DivisionNumber, "3");

        public string Unit4 { get; } = string.Format(Resource.AppResources.C034DivisionNumber, "4");

        public string Unit5 { get; } = string.Format(Resource.AppResources.C034DivisionNumber, "5");

        public string Unit6 { get; } = string.Format(Resource.AppResources.C034DivisionNumber, "6");

        public string Unit7 { get; } = string.Format(Resource.AppResources.C034DivisionNumber, "7");

        public string Unit8 { get; } = string.Format(Resource.AppResources.C034DivisionNumber, "8");

        public string Unit9 { get; } = string.Format(Resource.AppResources.C034DivisionNumber, "9");

        public string Unit10 { get; } = string.Format(Resource.AppResources.C034DivisionNumber, "10");

        public string Unit11 { get; } = string.Format(Resource.AppResources.C034DivisionNumber, "11");

        public string Unit15 { get; } = string.Format(Resource.AppResources.C034DivisionNumber, "15");

        public C034ViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            // The list is filled first so that OnAttachView and the commands can index it.
            this.InitializeItemDataList();
            this.CancelCommand = new Command(async () => await this.Cancel());
            this.CompletionCommand = new Command(() => this.Completion());
            this.OnClickListener = new OnClick(this);
            this.PatternSelectCommand = new Command(async (object sender) => await this.PatternSelect(sender));
            this.cycleComputer = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            // Only C035 mode reads the page indexes; they are read through ToString and int.Parse,
            // so a missing key or non-numeric text throws here.
            if (C034.TransitionSource == C034.C034TransitionSource.C035)
            {
                this.currentPageSet = int.Parse(Xamarin.Forms.Application.Current.Properties[PropertiesKey.CustomPageSetIndex].ToString());
                this.currentPageIndex = int.Parse(Xamarin.Forms.Application.Current.Properties[PropertiesKey.CustomPageIndex].ToString());
                // The stored layout type is one-based, so a stored 3 selects ItemDataList[2].
                this.originalLayoutType = int.Parse(Xamarin.Forms.Application.Current.Properties[PropertiesKey.CustomLayoutType].ToString()) - 1;
                var pageSetList = PageSetManager.GetPageSets(cycleComputer.DeviceID);
                PageSetRoot pageSetRoot = pageSetList[currentPageSet];
                // Keeps the Page in that slot before any pick replaces it, so Cancel can send it
                // back.
                this.originalPage = pageSetRoot.PageSet.Pages[currentPageIndex];
            }
        }

        public void OnAttachView()
        {
            if (C034.TransitionSource == C034.C034TransitionSource.C018)
            {
                // With no saved selection, the first pattern is preselected and saved at once, so
                // after this the properties hold a list whenever the screen is shown in C018 mode.
                if (!Xamarin.Forms.Application.Current.Properties.ContainsKey(PropertiesKey.SelectedSampleLayoutPattern))
                {
                    this.ItemDataList[0].IsSelectedLayoutPattern = true;
                    this.SavePropertiesSampleLayoutPattern(this.TransformationData());
                }
                else
                {
                    this.RestorationLayoutPattern();
                }
            }
            else if (C034.TransitionSource == C034.C034TransitionSource.C035)
            {
                this.ItemDataList[this.originalLayoutType].IsSelectedLayoutPattern = true;
            }
        }

        private void RestorationLayoutPattern()
        {
            // The stored value must be the List<DATA_FIELD_LAYOUT> written by
            // SavePropertiesSampleLayoutPattern; any other type gives null here and the IndexOf
            // call throws.
            var layout = Xamarin.Forms.Application.Current.Properties[PropertiesKey.SelectedSampleLayoutPattern] as List<DATA_FIELD_LAYOUT>;
            var i = 0;
            // Position i in enum order maps to ItemDataList[i], so the list needs at least as many
            // items as the enum has values; an item whose value is in the saved list is selected
            // and every other item is cleared.
            foreach (DATA_FIELD_LAYOUT item in Enum.GetValues(typeof(DATA_FIELD_LAYOUT)))
            {
                if (layout.IndexOf(item) != -1)
                {
                    this.ItemDataList[i].IsSelectedLayoutPattern = true;
                }
                else
                {
                    this.ItemDataList[i].IsSelectedLayoutPattern = false;
                }

                i++;
            }
        }

        private List<DATA_FIELD_LAYOUT> TransformationData()
        {
            var layout = new List<DATA_FIELD_LAYOUT>();
            var i = 0;
            // Inverse of RestorationLayoutPattern: with items 0 and 2 selected, the result holds
            // the first and third enum values.
            foreach (DATA_FIELD_LAYOUT item in Enum.GetValues(typeof(DATA_FIELD_LAYOUT)))
            {
                if (this.ItemDataList[i].IsSelectedLayoutPattern == true)
                {
                    layout.Add(item);
                }

                i++;
            }

            return layout;
        }

        private void SavePropertiesSampleLayoutPattern(List<DATA_FIELD_LAYOUT> list)
        {
            Xamarin.Forms.Application.Current.Properties[PropertiesKey.SelectedSampleLayoutPattern] = list;
            // Persists the properties dictionary so the selection outlives the app session.
            Xamarin.Forms.Application.Current.SavePropertiesAsync();
        }

        private async Task Cancel()
        {
            // In C035 mode each pick was already written to the device, so cancelling must send
            // the original page back.
            if (C034.TransitionSource == C034.C034TransitionSource.C035)
            {
                await this.ReflectSettingsAsync(this.originalPage);
            }

            // The third argument is true only on iOS.
            await NavigationU.SafePopModalAsync(
                 this.navigation,
                 typeof(C034),
                 Device.RuntimePlatform == "iOS",
                 null);
        }

        private async void Completion()
        {
            // In C035 mode nothing is saved here, because PatternSelect has already applied the
            // choice.
            if (C034.TransitionSource == C034.C034TransitionSource.C018)
            {
                this.SavePropertiesSampleLayoutPattern(this.TransformationData());
            }

            await NavigationU.SafePopModalAsync(
                 this.navigation,
                 typeof(C034),
                 Device.RuntimePlatform == "iOS",
                 null);
        }

        private void InitializeItemDataList()
        {
            this.ItemDataList = new List<C034LayoutPatternData>();
            C034LayoutPatternData data = new C034LayoutPatternData();
            // Define.LayoutPatternNum fixes the item count; every item starts unselected with the
            // empty checkbox image.
            for (int i = 0; i < Define.LayoutPatternNum; i++)
            {
                data = new C034LayoutPatternData();
                data.IsSelectedLayoutPattern = false;
                data.CheckBoxImage = "p0026_box.png";
                this.ItemDataList.Add(data);
            }
        }

        private async Task PatternSelect(object sender)
        {
            // The sender is a command parameter or the tap index string; its text must parse to an
            // integer inside ItemDataList, else a FormatException or ArgumentOutOfRangeException
            // is thrown.
            var index = int.Parse(sender.ToString());
            var item = this.ItemDataList[index];
            if (C034.TransitionSource == C034.C034TransitionSource.C018)
            {
                // C018 mode allows several patterns, so a tap toggles only this one.
                item.IsSelectedLayoutPattern = !item.IsSelectedLayoutPattern;
            }
            else if (C034.TransitionSource == C034.C034TransitionSource.C035)
            {
                // C035 mode is single-choice: all items are cleared before the tapped one is set.
                foreach (var tmp in this.ItemDataList)
                {
                    tmp.IsSelectedLayoutPattern = false;
                }

                item.IsSelectedLayoutPattern = true;
                // Both arguments are one-based, so tapping index 2 while editing page 0 requests
                // the default for layout 3 on page 1.
                var page = PageSetManager.GetDefaultLayout(index + 1, this.currentPageIndex + 1);
                await this.ReflectSettingsAsync(page);
            }
        }

        private async Task ReflectSettingsAsync(Page page)
        {
            // Fetches the page set list again, replaces the edited page in place, then sends the
            // whole page set to the device with a one-based page number.
            var pageSetList = PageSetManager.GetPageSets(cycleComputer.DeviceID);
            var pageSetRoot = pageSetList[currentPageSet];
            pageSetRoot.PageSet.Pages[currentPageIndex] = page;
            await this.cycleComputer.CretePageSetConfig().SetPageSet(pageSetRoot, currentPageSet, this.currentPageIndex + 1);
        }

        /// <summary>
        /// Adapter that lets TapEffectImageView taps reach PatternSelect with the tapped item's
        /// index string.
        /// </summary>
        public class OnClick : View.Controls.TapEffectImageView.IOnClick
        {
            private C034ViewModel model;
            public OnClick(C034ViewModel model)
            {
                this.model = model;
            }

            async void View.Controls.TapEffectImageView.IOnClick.OnClick(string index)
            {
                await this.model.PatternSelect(index);
            }
        }
    }
}
