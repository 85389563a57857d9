    /*
     * Lets the user choose whether a data field cell is shown as numbers or as a graph, pushing
     * C038 or C037 accordingly. Cancel pops the page and hands SafePopAsync RestoreDataFields,
     * which puts the cell's saved ViewType and PartsAttributeSets back into the page set and sends
     * it to the device. The graph option is greyed out when the AllowViewType property is "N".
     */
    using System.Windows.Input;
    using DeviceApp.Model.CycleComputer;
    using DeviceApp.Model.DataField;
    using DeviceApp.View;
using Xamarin.Forms;

    namespace DeviceApp.ViewModel
{
    internal class C036ViewModel : NotifyPropertyChangedBase
    {
        private readonly INavigation Navigation;

        public ICommand CancelCommand { get; }

        public ICommand NumericalCommand { get; }

        public ICommand GraphCommand { get; }

        private bool graphIsGrayOut;

        public C036ViewModel(INavigation navigation)
        {
            this.Navigation = navigation;
            this.CancelCommand = new Command(() => this.Cancel());
            this.NumericalCommand = new Command(() => this.Numerical());
            this.GraphCommand = new Command(() => this.Graph());
            // A value that is not a string becomes null here and, like any text other than "N",
            // leaves the graph option enabled.
            var allowViewType = Xamarin.Forms.Application.Current.Properties[PropertiesKey.AllowViewType] as string;
            this.GraphIsGrayOut = allowViewType == "N";
        }

        public bool GraphIsGrayOut
        {
            get
            {
                return this.graphIsGrayOut;
            }

            set
            {
                if (this.graphIsGrayOut != value)
                {
                    this.graphIsGrayOut = value;
                    this.OnPropertyChanged("IsGrayOut");
                }
            }
        }

        private async void Cancel()
        {
            await NavigationU.SafePopAsync(this.Navigation, typeof(C036), async () => await this.RestoreDataFields(), true);
        }

        private async System.Threading.Tasks.Task RestoreDataFields()
        {
            // Every value comes from application properties; the target computer and the original
            // view type and attribute sets are what this method writes back.
            var cycleComputer = Xamarin.Forms.Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
            var originalPartsAttributeSets = Xamarin.Forms.Application.Current.Properties[PropertiesKey.OriginalPartsAttributeSets] as PartsAttributeSet[];
            var originalViewType = Xamarin.Forms.Application.Current.Properties[PropertiesKey.OriginalViewType] as string;
            // These keys must hold strings, since as gives null for any other type and int.Parse
            // then throws.
            var pageSetIndex = int.Parse(Xamarin.Forms.Application.Current.Properties[PropertiesKey.CustomPageSetIndex] as string);
            var pageIndex = int.Parse(Xamarin.Forms.Application.Current.Properties[PropertiesKey.CustomPageIndex] as string);
            var cellId = int.Parse(Xamarin.Forms.Application.Current.Properties[PropertiesKey.CustomPageCellId] as string);

            var pageSetList = PageSetManager.GetPageSets(cycleComputer.DeviceID);
            var pageSetRoot = pageSetList[pageSetIndex];
            // Only the first part whose ID text equals the cell id is restored; if none matches,
            // the page set is still sent unchanged.
            foreach (var part in pageSetRoot.PageSet.Pages[pageIndex].Parts)
            {
                if (part.ID == cellId.ToString())
                {
                    part.ViewType = originalViewType;
                    part.PartsAttributeSets = originalPartsAttributeSets;
                    break;
                }
            }
            // The page number sent is one-based, hence pageIndex + 1.
            await cycleComputer.CretePageSetConfig().SetPageSet(pageSetRoot, pageSetIndex, pageIndex + 1);
        }

        private async void Numerical()
        {
            // Each choice pushes a new page instance, so no state is carried between visits.
            await NavigationU.SafePushAsync(this.Navigation, new C038(), true, null);
        }

        private async void Graph()
        {
            await NavigationU.SafePushAsync(this.Navigation, new C037(), true, null);
        }
    }
}
