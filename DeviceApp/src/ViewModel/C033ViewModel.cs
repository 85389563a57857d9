using CacheDataProvider;
using DeviceApp.Model.DataField;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.ViewModel.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    /// <summary>
    /// C033 ViewModel
    /// </summary>
    public class C033ViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /** private **/

        /// <summary>
        /// Does the list scroll?
        /// </summary>
        private bool IsScroll = true;

        /// <summary>
        /// Start page selecting graphical
        /// </summary>
        private int GraphicalIndex => 0;

        /// <summary>
        /// Start page selecting numerical
        /// </summary>
        private int NumericalIndex => GraphicalParentData.IsOpened ? 2 + GraphicalParentData.ChildList.Count : 2;

        /// <summary>
        /// Page number text
        /// </summary>
        private string pageNumber;

        /// <summary>
        /// List for definitions
        /// </summary>
        private List<C033MenuItemData> definitionList;

        /// <summary>
        /// Target layout pages list
        /// </summary>
        private List<DeviceApp.Model.DataField.Page> targetPages;

        /// <summary>
        /// {Parent menu item data} Numerical
        /// </summary>
        private C033MenuItemData NumericalParentData { get => ItemsList[NumericalIndex]; }

        /// <summary>
        /// {Parent menu item data} Graphical
        /// </summary>
        private C033MenuItemData GraphicalParentData { get => ItemsList[GraphicalIndex]; }

        /// <summary>
        /// Is the confirm button enabled?
        /// </summary>
        private bool isEnabledConfirmButton;

        /// <summary>
        /// C032 cover view visible?
        /// </summary>
        private bool isVisibleCoverView;
        /// <summary>
        /// Filter condition data
        /// </summary>
        private SamplePageFilterCondition condition;
        /// <summary>
        /// Filter condition data at the start of the page
        /// </summary>
        private SamplePageFilterCondition originalCondition;

        /// <summary>
        /// Cancel command
        /// </summary>
        public ICommand CancelCommand { get; }
        /// <summary>
        /// Clear command
        /// </summary>
        public ICommand ClearCommand { get; }
        /// <summary>
        /// All command
        /// </summary>
        public ICommand AllCommand { get; }
        /// <summary>
        /// Confirm command
        /// </summary>
        public ICommand ConfirmCommand { get; }
        /// <summary>
        /// Select layout pattern button command
        /// </summary>
        public ICommand SelectLayoutPatternButtonCommand { get; }
        /// <summary>
        /// List item tapped command
        /// </summary>
        public ICommand ListItemTappedCommand { get; }

        /// <summary>
        /// Page number text
        /// </summary>
        public string PageNumber
        {
            get => pageNumber;
            private set
            {
                // Notifies only on a real change, so a search with an unchanged count does not
                // refresh the label.
                if (pageNumber != value)
                {
                    pageNumber = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Item list
        /// </summary>
        public RangeObservableCollection<C033MenuItemData> ItemsList { get; private set; }

        /// <summary>
        /// Is the confirm button enabled?
        /// </summary>
        public bool IsEnabledConfirmButton
        {
            get { return isEnabledConfirmButton; }
            set
            {
                // Raised only on change, so repeated searches with the same outcome do not rebind
                // the button.
                if (isEnabledConfirmButton != value)
                {
                    isEnabledConfirmButton = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// C032 cover view visible?
        /// </summary>
        public bool IsVisibleCoverView
        {
            get { return isVisibleCoverView; }
            set
            {
                // Raised only on change. Refresh sets this on every call.
                if (isVisibleCoverView != value)
                {
                    isVisibleCoverView = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Sample pager scroll action
        /// </summary>
        public Action<object, ScrollToPosition, bool> ScrollTo { get; set; }

        /// <summary>
        /// Sample pager list view selected item null
        /// </summary>
        public Action ListViewSelectedItemNull { get; set; }

        /// <summary>
        /// Event to notify Page of property value change
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when a attribute change on ViewModel
        /// </summary>
        /// <param name="propertyName">Property name</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// View model creation
        /// </summary>
        /// <param name="navigation">Page navigation</param>
        public C033ViewModel(INavigation navigation)
        {
            // Data initialization
            InitializeData();

            //Get filter condition from application properties
            if (Application.Current.Properties.ContainsKey(PropertiesKey.SamplePageFilterCondition))
            {
                condition = Application.Current.Properties[PropertiesKey.SamplePageFilterCondition] as SamplePageFilterCondition;
            }
            else
            {
                condition = new SamplePageFilterCondition() { Layouts = new List<DATA_FIELD_LAYOUT>(), Numbers = new List<DATA_FIELD_NUMBER>(), Graphs = new List<DATA_FIELD_GRAPH>() };
            }

            //Retain the value of application properties at the start of the page
            originalCondition = condition.Copy();

            //List item tapped command
            ListItemTappedCommand = new Command<C033MenuItemData>((C033MenuItemData sender) =>
            {
                OnListItemTapped(sender);
            });

            //Cancel command
            CancelCommand = new Command(async () =>
            {
                //Revert the filter condition to the setting at the start
                Application.Current.Properties[PropertiesKey.SamplePageFilterCondition] = originalCondition;
                await Application.Current.SavePropertiesAsync();

                await NavigationU.SafePopModalAsync(navigation, typeof(C033), Device.RuntimePlatform == Device.iOS);
            });

            //Clear command (select release)
            ClearCommand = new Command(() =>
            {
                foreach (var item in GraphicalParentData.ChildList)
                {
                    item.IsChecked = false;
                }

                // The numerical group is read from NumericalIndex, which depends on whether the
                // graph group is open. The loop is correct whether either group is open or closed.
                foreach (var item in NumericalParentData.ChildList)
                {
                    item.IsChecked = false;
                }

                Search();
            });

            //All command (select all)
            AllCommand = new Command(() =>
            {
                //Open any table that is closed
                OpenAllItem();

                foreach (var item in GraphicalParentData.ChildList)
                {
                    item.IsChecked = true;
                }

                foreach (var item in NumericalParentData.ChildList)
                {
                    item.IsChecked = true;
                }

                Search();
            });

            //Confirm command
            ConfirmCommand = new Command(async () =>
            {
                // Confirm does nothing when no page matches. The enabled flag set in Search
                // expresses the same rule.
                if (targetPages.Count == 0) return;

                //Save filter condition to application properties
                Application.Current.Properties[PropertiesKey.SamplePageFilterCondition] = condition;
                await Application.Current.SavePropertiesAsync();

                await NavigationU.SafePopModalAsync(navigation, typeof(C033), Device.RuntimePlatform == Device.iOS);
            });

            //Select layout pattern button command
            SelectLayoutPatternButtonCommand = new Command(async () =>
            {
                //Pass value to transition source
                C034.TransitionSource = C034.C034TransitionSource.C033;

                await NavigationU.SafePushModalAsync(navigation, new C034(), true);
            });
        }

        /// <summary>
        /// Open all the tables that are closed
        /// </summary>
        private void OpenAllItem()
        {
            // Only groups that are closed get their rows inserted. Inserting an open group again
            // would duplicate its rows in ItemsList.
            if (!GraphicalParentData.IsOpened || !NumericalParentData.IsOpened)
            {
                if (!GraphicalParentData.IsOpened)
                {
                    GraphicalParentData.IsOpened = true;
                    // Graph rows go in directly after the graph parent at index 0. This block must
                    // finish, with IsOpened set and rows inserted, before NumericalParentData is
                    // read again, because NumericalIndex depends on the graph parent's IsOpened
                    // state.
                    ItemsList.InsertRange(GraphicalIndex + 1, GraphicalParentData.ChildList);
                }

                if (!NumericalParentData.IsOpened)
                {
                    NumericalParentData.IsOpened = true;
                    // NumericalIndex is evaluated here, after the graph rows are in, so it already
                    // includes their count. With 17 graph rows, the numerical parent sits at 19
                    // and its rows start at 20.
                    ItemsList.InsertRange(NumericalIndex + 1, NumericalParentData.ChildList);
                }
            }
        }

        /// <summary>
        /// Called when list item tapped
        /// </summary>
        /// <param name="item">List data</param>
        private void OnListItemTapped(C033MenuItemData item)
        {
            //Null the item of ItemsList
            ListViewSelectedItemNull();

            int itemIndex = ItemsList.IndexOf(item);

            if (item.ItemType == ItemType.Parent)
            {
                //Open or close
                if (!item.IsOpened)
                {
                    // Rows are inserted while IsOpened is still false. The flag is flipped further
                    // down, so the branch taken depends on the state before the tap.
                    ItemsList.InsertRange(itemIndex + 1, item.ChildList);
                    if (IsScroll)
                    {
                        ScrollTo(item, ScrollToPosition.Start, true);
                    }
                }
                else
                {
                    // CountNodeChild counts the tapped parent itself as well as every visible
                    // descendant. The number of rows to remove is therefore count - 1.
                    int count = 0;

                    //List containing child nodes
                    List<C033MenuItemData> openedChildList = new List<C033MenuItemData>();
                    CountNodeChild(item, ref count, openedChildList);

                    //Change the state of the child node to closed
                    foreach (var childItem in openedChildList)
                    {
                        childItem.IsOpened = false;
                    }

                    // Rows are removed from just below the parent. With 17 closed children, count
                    // is 18 and 17 rows go from itemIndex + 1.
                    ItemsList.RemoveAtRange(itemIndex + 1, count - 1);
                }

                // The open state flips only after the rows have been inserted or removed. This
                // keeps IsOpened matching what ItemsList shows.
                item.IsOpened = !item.IsOpened;
            }

            // Inversion of the state of check
            item.IsChecked = !item.IsChecked;

            //Search if it is the target of the filter
            if (item.ItemType == ItemType.Child) Search();
        }

        /// <summary>
        /// Count the child nodes under the node
        /// </summary>
        /// <param name="node">Node</param>
        /// <param name="count">Number of nodes</param>
        /// <param name="openedChildList">List containing child nodes</param>
        private void CountNodeChild(C033MenuItemData node, ref int count, List<C033MenuItemData> openedChildList)
        {
            // The root node is left out of the list, because count is still 0 on the first call.
            // Only descendants are marked closed by the caller.
            if (count != 0) openedChildList.Add(node);

            // count becomes the total number of visible rows from the starting node down. It is
            // passed by ref so every recursive level adds to the same total.
            count++;

            //Next if not opened
            if (!node.IsOpened) return;

            var childList = node.ChildList;
            for (int i = 0; i < childList.Count; i++)
            {
                CountNodeChild(childList[i], ref count, openedChildList);
            }
        }

        /// <summary>
        /// Restore filter conditions (reflect filter conditions)
        /// </summary>
        private void Restoration()
        {
            //If the filter is not set, do nothing
            if (!condition.ExistsCondition) return;

            foreach (var child in GraphicalParentData.ChildList)
            {
                // DataFieldType is cast to the graph enum. Only graph rows are in this list, so
                // the cast matches how ConvertGraphData builds condition.Graphs.
                if (condition.Graphs.Contains((DATA_FIELD_GRAPH)child.DataFieldType))
                {
                    child.IsChecked = true;
                }
                else
                {
                    child.IsChecked = false;
                }
            }

            foreach (var child in NumericalParentData.ChildList)
            {
                if (condition.Numbers.Contains((DATA_FIELD_NUMBER)child.DataFieldType))
                {
                    child.IsChecked = true;
                }
                else
                {
                    child.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Refresh
        /// </summary>
        public void Refresh() 
        {
            //Layout pattern is not selected on the screen
            if (!Application.Current.Properties.ContainsKey(PropertiesKey.SelectedSampleLayoutPattern))
            {
                //It is impossible to set filter conditions because it is covered with a cover view.
                IsVisibleCoverView = true;
            }
            else
            {
                IsVisibleCoverView = false;
            }

            //When returning to the SP003 screen, the selected attribute is double opened, so it is released, restored, and searched
            Restoration();

            Search();

            //When opening C033 from row button, if you open it is reverse call, do not scroll
            IsScroll = false;

            //There is a filter condition on startup
            if (condition.Graphs.Count > 0 && !GraphicalParentData.IsOpened)
            {
                // Going through OnListItemTapped also inverts the parent's check state. Search is
                // not called from here, because parent taps never call it.
                OnListItemTapped(GraphicalParentData);
            }

            //There is a filter condition on startup
            if (condition.Numbers.Count > 0 && !NumericalParentData.IsOpened)
            {
                // This runs after the graph group may have opened, so NumericalParentData already
                // resolves through the shifted NumericalIndex.
                OnListItemTapped(NumericalParentData);
            }

            IsScroll = true;
        }

        /// <summary>
        /// Search
        /// </summary>
        private void Search()
        {
            //If you go back to SP003 without selecting a screen. Returns if layout pattern is not selected.
            if (!Application.Current.Properties.ContainsKey(PropertiesKey.SelectedSampleLayoutPattern)) return;

            //Set search conditions
            condition.Layouts = Application.Current.Properties[PropertiesKey.SelectedSampleLayoutPattern] as List<DATA_FIELD_LAYOUT>;
            // The numerical and graph lists are rebuilt from the check marks every time, so
            // condition always mirrors the rows as ticked now.
            condition.Numbers = ConvertNumberData();
            condition.Graphs = ConvertGraphData();

            // The number of pages returned drives both the count label and whether Confirm is
            // allowed.
            targetPages = PageSetManager.GetSamplePages(condition);

            //Set the number of pages
            PageNumber = string.Format(AppResources.C033Number, targetPages.Count);

            //The submit button is not enabled if there are no pages that match the filter criteria
            IsEnabledConfirmButton = targetPages.Count != 0;
        }

        /// <summary>
        /// Convert to graph data
        /// </summary>
        private IList<DATA_FIELD_GRAPH> ConvertGraphData()
        {
            // Every graph row is read, whether or not its group is open. Closed groups still add
            // their ticked fields to the filter.
            return GraphicalParentData.ChildList.Where(item => item.IsChecked == true).Select(item => (DATA_FIELD_GRAPH)item.DataFieldType).ToList();
        }

        /// <summary>
        /// Convert to numerical data
        /// </summary>
        private IList<DATA_FIELD_NUMBER> ConvertNumberData()
        {
            return NumericalParentData.ChildList.Where(item => item.IsChecked == true).Select(item => (DATA_FIELD_NUMBER)item.DataFieldType).ToList();
        }

        /// <summary>
        /// Initialize
        /// </summary>
        private void InitializeData()
        {
            var viewModel = this;

            //Initialize with C033 each item hierarchy data
            var listData = new List<C033MenuItemData>
            {
                //Graphical
                new C033ParentMenuItemData(
                    AppResources.Graph,
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.PedalingChart),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.GearChart),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.Training),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.TSS),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.MMP),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.Intensity),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.Level),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.Balance),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.Efficiency),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.Course),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.Profile),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.Partner),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.CueSheet),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.LiveSegment),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.SegmentProfile),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.LapList),
                    new C033GraphMenuItemData(DATA_FIELD_GRAPH.CdA)),

                new C033SeparatorMenuItemData(),

                //Numerical
                new C033ParentMenuItemData(
                    AppResources.Numerical,
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.Date),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.ClockTime),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.Timer),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.Distance),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.Speed),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.Cadence),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.HeartRate),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.Calories),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.TrainingTimer),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.PowerTraining),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.Power),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.PowerBalance),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.TorqueL),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.TorqueR),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.TorqueLR),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.TorqueEffectiveness),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.PedalingL),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.PedalingLEfficiency),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.PedalingR),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.PedalingREfficiency),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.PedalingLR),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.PedalingLRBalance),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.PedalingLREfficiency),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.Temperature),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.AtmospherePressure),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.Altitude),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.Grade),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.LapCount),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.GPS),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.Gear),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.Battery),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.RoadSurface),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.LivePartner),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.Course),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.LiveSegment),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.WindInfo),
                    new C033NumericalMenuItemData(DATA_FIELD_NUMBER.CdA)),

                    new C033SeparatorMenuItemData(),
            };


            viewModel.definitionList = listData;

            // The list starts with four collapsed rows: graph parent, separator, numerical parent,
            // separator. GraphicalIndex 0 and NumericalIndex 2 rely on this order.
            ItemsList = new RangeObservableCollection<C033MenuItemData>(definitionList);
        }
    }
}
