/*
 * Drives a settings screen where the user picks which numerical data field one cell of a custom
 * page on the cycle computer shows. The constructor reads the target device, page set, page and
 * cell IDs from Application.Current.Properties, converts a graph cell to the numeric Date field,
 * and calls BuildData. OnAttachView reads the cell's current attributes, expands and checks the
 * matching row in a flattened tree list, and loads light sensor details. Each tap on a selectable
 * row writes the choice to the device at once through UpdateSettingsAsync. Cancel writes back the
 * attributes saved in Properties, while Completion only closes the page.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config;
using DeviceApp.Model.DataField;
using CacheDataProvider;
using DeviceApp.ViewModel.Types;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.View;

namespace DeviceApp.ViewModel
{
	public partial class C038ViewModel
	{
		/// <summary>
		/// Used to pop this page and, when the screen was opened from a popup, to remove the page
		/// beneath it as well.
		/// </summary>
		INavigation navigation;

		/// <summary>
		/// Holds the last tapped selection; its three values become the Ndatatype, datamode and
		/// displaymode attributes.
		/// </summary>
		private SelectData selectData = new SelectData();

		/// <summary>
		/// Read once in the constructor; together with the device ID they locate the one cell every
		/// write targets.
		/// </summary>
		private readonly int currentPageSet;
		private readonly int currentPageIndex;
		private readonly int currentPartsId;
		/// <summary>
		/// Compared against "N" when closing; any other value, including null, also removes the
		/// page below this one.
		/// </summary>
		private readonly string cellAllowViewType;

		private readonly CycleComputer cycleComputer;

		private readonly Model.CycleComputer.Config.System.SystemConfig1 config1;
		private readonly Model.CycleComputer.Config.System.SystemConfig3 config3;

		/// <summary>
		/// Searched by the index helpers; CheckItem uses a position in this list as a position in
		/// ItemsList, so the two must share top-level order.
		/// </summary>
		private List<DataFieldSettingsNumericalItemData> definitionList = new List<DataFieldSettingsNumericalItemData>();

		/// <summary>
		/// Stays empty unless OnAttachView finds a light sensor.
		/// </summary>
		private IList<BikeLightDetailsSensor> lightDetailsSensorList = new List<BikeLightDetailsSensor>();

		public ICommand CancelCommand { get; }
		public ICommand CompletionCommand { get; }


		/// <summary>
		/// Assigned by the view and invoked without a null check, so it must be set before
		/// OnAttachView or any tap.
		/// </summary>
		public Action<object, ScrollToPosition, bool> ScrollTo { get; set; }
		public Action ListViewSelectedItemNull { get; set; }


		/// <summary>
		/// A flattened tree: opening a row inserts its ChildList right after it, and closing
		/// removes all visible descendants.
		/// </summary>
		public RangeObservableCollection<DataFieldSettingsNumericalItemData> ItemsList { get; set; }
		public ICommand ListItemTappedCommand { get; set; }

		/// <summary>
		/// int.Parse throws if any index key in Properties is missing or not numeric.
		/// CheckOriginalPartsAttributeSets is async void and not awaited, so its device write can
		/// still be running when BuildData is called.
		/// </summary>
		public C038ViewModel(INavigation navigation)
		{
			this.navigation = navigation;

			this.CancelCommand = new Command(() =>
			{
				this.Cancel();
			});
			this.CompletionCommand = new Command(() =>
			{
				this.Completion();
			});

			this.ListItemTappedCommand = new Command<object>(sender =>
			{
				this.OnListItemTapped(sender);
			});

			this.cycleComputer = Application.Current.Properties[PropertiesKey.ConfigurationTargetCycleComputer] as CycleComputer;
			this.currentPageSet = int.Parse(Application.Current.Properties[PropertiesKey.CustomPageSetIndex] as string);
			this.currentPageIndex = int.Parse(Application.Current.Properties[PropertiesKey.CustomPageIndex] as string);
			this.currentPartsId = int.Parse(Application.Current.Properties[PropertiesKey.CustomPageCellId] as string);
			this.cellAllowViewType = Application.Current.Properties[PropertiesKey.AllowViewType] as string;

			this.CheckOriginalPartsAttributeSets();

			this.config1 = this.cycleComputer.CreateSystemConfig1();
			this.config3 = this.cycleComputer.CreateSystemConfig3();

			this.BuildData();
		}

		/// <summary>
		/// If the cell has a GraphType attribute, in any letter case, its attributes are replaced
		/// with the Date field, datamode 0 and displaymode 0, and written once; the loop stops at
		/// the first match.
		/// </summary>
		private async void CheckOriginalPartsAttributeSets()
		{
			var partsAttribute = PageSetManager.GetPartsAttributeSet(currentPageSet, currentPageIndex, currentPartsId, this.cycleComputer.DeviceID);

			foreach (var part in partsAttribute)
			{
				if (string.Equals(part.Name, "GraphType", StringComparison.OrdinalIgnoreCase))
				{
					await this.UpdateSettingsAsync(new[]
					{
						new PartsAttributeSet(){ Name = "Ndatatype", Value = DATA_FIELD_NUMBER.Date.ToNdataType() },
						new PartsAttributeSet(){ Name = "datamode", Value = "0" },
						new PartsAttributeSet(){ Name = "displaymode", Value = "0" },
					});

					break;
				}
			}
		}


		private async void Cancel()
		{
			// The restore runs inside the pop callback, so the original attributes reach the
			// device before the navigation finishes.
			await this.navigation.SafePopAsyncWithIndicator(typeof(C038), async () =>
			{
				await this.RestoreDataFields();

				// Popupから呼ばれた場合は、元のPageに戻る
				if (this.cellAllowViewType != "N")
				{
					// Count - 2 is the page just under this one, so closing returns two levels.
					this.navigation.RemovePage(this.navigation.NavigationStack[this.navigation.NavigationStack.Count - 2]);
				}
			}, true);
		}

		/// <summary>
		/// Reads the indexes from Properties again rather than from the fields. If no part ID
		/// matches, nothing is changed, but the page set is still written.
		/// </summary>
		private async Task RestoreDataFields()
		{
			var originalPartsAttributeSets = Application.Current.Properties[PropertiesKey.OriginalPartsAttributeSets] as PartsAttributeSet[];

			var originalViewType = Application.Current.Properties[PropertiesKey.OriginalViewType] as string;

			var pageSetIndex = int.Parse(Application.Current.Properties[PropertiesKey.CustomPageSetIndex] as string);
			var pageIndex = int.Parse(Application.Current.Properties[PropertiesKey.CustomPageIndex] as string);
			var cellId = int.Parse(Application.Current.Properties[PropertiesKey.CustomPageCellId] as string);

			var currentPageSetRoot = Model.DataField.PageSetManager.GetPageSets(this.cycleComputer.DeviceID)[pageSetIndex];

			foreach (var part in currentPageSetRoot.PageSet.Pages[pageIndex].Parts)
			{
				if (part.ID == cellId.ToString())
				{
					part.ViewType = originalViewType;
					part.PartsAttributeSets = originalPartsAttributeSets;

					break;
				}
			}

			// SetPageSet takes the page as a 1-based number, hence pageIndex + 1.
			await this.cycleComputer.CretePageSetConfig().SetPageSet(currentPageSetRoot, pageSetIndex, pageIndex + 1);
		}

		/// <summary>
		/// Saves nothing, because each tap has already written its choice to the device.
		/// </summary>
		private async void Completion()
		{
			await this.navigation.SafePopAsync(typeof(C038), () =>
			{
				// Popupから呼ばれた場合は、元のPageに戻る
				if (this.cellAllowViewType != "N")
				{
					this.navigation.RemovePage(this.navigation.NavigationStack[this.navigation.NavigationStack.Count - 2]);
				}

				return Task.CompletedTask;
			}, true);
		}

		public async void OnAttachView()
		{
			var partsAttributeSets = PageSetManager.GetPartsAttributeSet(this.currentPageSet, this.currentPageIndex, this.currentPartsId, this.cycleComputer.DeviceID);
			var nDataType = string.Empty;
			var dataMode = string.Empty;
			var displayMode = string.Empty;
			// If a name occurs twice, the last value wins; a missing datamode or displaymode
			// leaves an empty string, and int.Parse then throws.
			foreach (var partsAttribute in partsAttributeSets)
			{
				if (partsAttribute.Name == "Ndatatype")
				{
					nDataType = partsAttribute.Value;
				}
				else if (partsAttribute.Name == "datamode")
				{
					dataMode = partsAttribute.Value;
				}
				else if (partsAttribute.Name == "displaymode")
				{
					displayMode = partsAttribute.Value;
				}
			}
			this.CheckItem(nDataType, int.Parse(dataMode), int.Parse(displayMode));

			ISensorConfigable sensorConfigable = null;
			// When connected, the sensor configuration is fetched from the device; otherwise the
			// first registered sensor of type LIGHT is used.
			if (this.cycleComputer.IsConnected)
			{
				sensorConfigable = await this.cycleComputer.CreateCurrentBike().CreateBikeSensors().GetSensorConfigable(SENSOR_TYPE.LIGHT);
			}
			else
			{
				sensorConfigable = this.cycleComputer.CreateCurrentBike()
				                                     .CreateBikeSensors().GetRegisteredSensorConfigables()
				                                     .FirstOrDefault(s => s.Value.SensorType == SENSOR_TYPE.LIGHT);
			}
			if (sensorConfigable != null)
			{
				// The cast throws if the light sensor configuration is not a BikeLightsSensor.
				this.lightDetailsSensorList = await ((BikeLightsSensor)sensorConfigable).GetRegisteredLightDetailsSensors();
			}

			this.SetLightDetails();

			this.DisableLimitedDataFields();
		}

		private async void OnListItemTapped(object sender)
		{
			// Clears the list's own selection highlight first, so the same row can be tapped
			// again.
			this.ListViewSelectedItemNull();

			var tappedItem = sender as DataFieldSettingsNumericalItemData;

			// Taps on disabled rows or on the row that is already checked do nothing.
			if (!tappedItem.IsEnableTapped || tappedItem.IsChecked)
			{
				return;
			}
			var tappedIndex = this.ItemsList.IndexOf(sender as DataFieldSettingsNumericalItemData);
			// A row flagged OnlyTop is a selection in itself. Every row and its direct children
			// are unchecked, and a missing data type or display type falls back to "0" before the
			// write.
			if (tappedItem.OnlyTop)
			{
				foreach (var item in this.ItemsList)
				{
					foreach (var child in item.ChildList)
					{
						child.IsChecked = false;
					}

					item.IsChecked = false;
				}

				tappedItem.IsChecked = true;

				this.selectData.DataCategory = tappedItem.DataCategory.Value;
				this.selectData.DataType = tappedItem.DataType ?? "0";
				this.selectData.DisplayMode = tappedItem.DisplayType ?? "0";

				await this.UpdateSettingsAsync(new[]
				{
					new PartsAttributeSet(){ Name = "Ndatatype", Value = this.selectData.DataCategory.ToNdataType() },
					new PartsAttributeSet(){ Name = "datamode", Value = this.selectData.DataType },
					new PartsAttributeSet(){ Name = "displaymode", Value = this.selectData.DisplayMode },
				});
				return;
			}
			switch (tappedItem.ItemType)
			{
				case ItemType.Parent:
					// CountNodeChild counts the tapped row plus each visible descendant, so
					// removeCount - 1 rows lie below it. Example: 3 children, one of them open
					// with 2 rows under it, gives 1 + 3 + 2 = 6, and 5 rows are removed from
					// tappedIndex + 1. Each descendant is marked closed, so reopening shows only
					// direct children.
					if (tappedItem.IsOpened)
					{
						var removeCount = 0;
						var openedChildList = new List<DataFieldSettingsNumericalItemData>();
						this.CountNodeChild(tappedItem, ref removeCount, openedChildList);
						foreach (var item in openedChildList)
						{
							item.IsOpened = false;
						}
						this.ItemsList.RemoveAtRange(tappedIndex + 1, removeCount - 1);
					}
					else
					{
						// Opening inserts only direct children; deeper levels stay hidden until
						// their own row is tapped.
						this.ItemsList.InsertRange(tappedIndex + 1, tappedItem.ChildList);
						this.ScrollTo.Invoke(tappedItem, ScrollToPosition.MakeVisible, true);
					}

					// Toggled after the list edit, since CountNodeChild relies on the old IsOpened
					// value.
					tappedItem.IsOpened = !tappedItem.IsOpened;

					break;
				case ItemType.Child:
					foreach (var item in this.ItemsList)
					{
						foreach (var child in item.ChildList)
						{
							child.IsChecked = false;
						}

						item.IsChecked = false;
					}

					// The tapped row and each of its ancestors end up checked, so the path to the
					// choice stays marked when rows are collapsed.
					tappedItem.IsChecked = true;

					this.ApplyParentChecked(tappedItem);

					// Each value falls back to the parent's, then to the grandparent's, whose
					// category must be set because .Value is read unguarded; the display mode
					// falls back to "0".
					this.selectData.DataCategory = tappedItem.DataCategory ?? tappedItem.Parent.DataCategory ?? tappedItem.Parent.Parent.DataCategory.Value;
					this.selectData.DataType = tappedItem.DataType ?? (tappedItem.Parent.DataType ?? tappedItem.Parent.Parent.DataType);
					this.selectData.DisplayMode = tappedItem.DisplayType ?? "0";

					await this.UpdateSettingsAsync(new[]
					{
						new PartsAttributeSet(){ Name = "Ndatatype", Value = this.selectData.DataCategory.ToNdataType() },
						new PartsAttributeSet(){ Name = "datamode", Value = this.selectData.DataType },
						new PartsAttributeSet(){ Name = "displaymode", Value = this.selectData.DisplayMode },
					});

					break;
				default:
					break;
			}
		}

		/// <summary>
		/// 親をチェックしていく
		/// </summary>
		private void ApplyParentChecked(DataFieldSettingsNumericalItemData targetItem)
		{
			// The recursion climbs Parent links until a root row is reached and checks every
			// ancestor on the way.
			if (targetItem.Parent == null)
			{
				return;
			}

			targetItem.Parent.IsChecked = true;

			this.ApplyParentChecked(targetItem.Parent);
		}

		/// <summary>
		/// 指定したノードの開いている子ノードの数を取得する(孫なども含まれるため注意)
		/// </summary>
		private void CountNodeChild(DataFieldSettingsNumericalItemData node, ref int count, List<DataFieldSettingsNumericalItemData> openedChildList)
		{
			// A count of 0 marks the starting node, which is counted but not added to
			// openedChildList.
			if (count != 0)
			{
				openedChildList.Add(node);
			}
			count++;
			// Closed nodes are counted but not descended into, because their children are not in
			// the visible list.
			if (!node.IsOpened)
			{
				return;
			}

			var childList = node.ChildList;
			for (int i = 0; i < childList.Count; i++)
			{
				this.CountNodeChild(childList[i], ref count, openedChildList);
			}
		}

		private async Task UpdateSettingsAsync(PartsAttributeSet[] changeAttributeSets)
		{
			var pageSetRoot = Model.DataField.PageSetManager.GetPageSets(this.cycleComputer.DeviceID)[this.currentPageSet];

			foreach (var part in pageSetRoot.PageSet.Pages[this.currentPageIndex].Parts)
			{
				if (part.ID == this.currentPartsId.ToString())
				{
					// Forces the cell to the numeric view type, which is how a graph cell turns
					// into a number cell.
					part.ViewType = "Numerical";
					part.PartsAttributeSets = changeAttributeSets;

					break;
				}
			}

			// Writes the whole page set; the page is passed as a 1-based number.
			await this.cycleComputer.CretePageSetConfig().SetPageSet(pageSetRoot, this.currentPageSet, this.currentPageIndex + 1);
		}

		/// <summary>
		/// Expects ItemsList to already hold targetItem's children right after it, as CheckItem
		/// ensures. Returns the row that ends up checked, so the caller can check its ancestors.
		/// </summary>
		private DataFieldSettingsNumericalItemData DoCheckItem(DataFieldSettingsNumericalItemData targetItem, string nDataType, int dataMode, int displayMode)
		{
			var index = this.GetCategoryIndex(nDataType, dataMode);
			if (targetItem != null && targetItem.ChildList.Count >= 1)
			{
				var index1 = this.GetDataModeIndex(nDataType, dataMode);
				// For three levels, the data-mode child sits at index + 1 + index1, so its
				// children go in from index + index1 + 2. Example: category at 4 and data mode
				// child 1 put the child at 6 and its children from 7. displayMode is used directly
				// as a position among those children.
				if (targetItem.ChildList[index1].ChildList.Count >= 1)
				{
					this.ItemsList.InsertRange(index + index1 + 2, targetItem.ChildList[index1].ChildList);
					targetItem.ChildList[index1].IsOpened = true;
					targetItem.ChildList[index1].ChildList[displayMode].IsChecked = true;
					return targetItem.ChildList[index1].ChildList[displayMode];
				}
				else
				{
					// For two levels, each child stands for a data mode and display mode pair, so
					// the child is found by matching both values.
					var index2 = this.GetDisplayTypeIndex(nDataType, dataMode, displayMode);
					this.ItemsList.InsertRange(index + 2, targetItem.ChildList[index2].ChildList);
					targetItem.ChildList[index2].IsChecked = true;
				    return targetItem.ChildList[index2];
				}
			}
			else
			{
				// A category with no children, or a null target, is checked itself.
				targetItem.IsChecked = true;
                return targetItem;
			}

		}

		/// <summary>
		/// The category index comes from definitionList, which matches ItemsList only while no rows
		/// above the category are open.
		/// </summary>
		private void CheckItem(string nDataType, int dataMode, int displayMode)
		{
			var index = this.GetCategoryIndex(nDataType, dataMode);
			var targetItem = this.ItemsList[index];
			targetItem.IsOpened = true;
			this.ItemsList.InsertRange(index + 1, targetItem.ChildList);
		    var parentItem = this.DoCheckItem(targetItem, nDataType, dataMode, displayMode);
            this.ApplyParentChecked(parentItem);

			this.ScrollTo.Invoke(targetItem, ScrollToPosition.MakeVisible, true);
		}

		/// <summary>
		/// Returns the position of the first matching category, or definitionList.Count when none
		/// matches.
		/// </summary>
		private int GetCategoryIndex(string nDataType, int dataMode)
		{
			var index = 0;
			var dataFieldNumber = CreateDataFeildNumber(nDataType, dataMode);

			foreach (var definitionListItem in this.definitionList)
			{
				if (definitionListItem.DataCategory == dataFieldNumber)
				{
					break;
				}
				index++;
			}

			return index;
		}

		/// <summary>
		/// Matches a child's DataType string against dataMode in the matching category; returns -1
		/// when nothing matches.
		/// </summary>
		private int GetDataModeIndex(string nDataType, int dataMode)
		{
			var dataFieldNumber = CreateDataFeildNumber(nDataType, dataMode);
			foreach (var item in this.definitionList)
			{
				if (item.DataCategory == dataFieldNumber)
				{
					var childIndex = 0;
					foreach (var child in item.ChildList)
					{
						if (child.DataType == dataMode.ToString())
						{
							return childIndex;
						}
						childIndex++;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Like GetDataModeIndex, but the child's DisplayType must match as well.
		/// </summary>
		private int GetDisplayTypeIndex(string nDataType, int dataMode, int displayType)
		{
			var dataFieldNumber = CreateDataFeildNumber(nDataType, dataMode);
			foreach (var item in this.definitionList)
			{
				if (item.DataCategory == dataFieldNumber)
				{
					var childIndex = 0;
					foreach (var child in item.ChildList)
					{
						if (child.DataType == dataMode.ToString()
						   && child.DisplayType == displayType.ToString())
						{
							return childIndex;
						}
						childIndex++;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Maps the device's Ndatatype name to a data field. Names shared by several fields are
		/// split by data mode: the sets are tested in order and the first containing dataMode wins,
		/// and with no match the result stays INVALID.
		/// </summary>
		private static DATA_FIELD_NUMBER CreateDataFeildNumber(string nDataType, int dataMode)
		{
			var dataFieldNumber = DATA_FIELD_NUMBER.INVALID;
			switch (nDataType)
			{
				case "CLOCK":
					dataFieldNumber = DATA_FIELD_NUMBER.ClockTime;
					break;
				case "CALORIES_OUT":
					dataFieldNumber = DATA_FIELD_NUMBER.Calories;
					break;
				case "TRAINING_TIMER":
					dataFieldNumber = DATA_FIELD_NUMBER.TrainingTimer;
					break;
				case "POWER_TRAINING":
					dataFieldNumber = DATA_FIELD_NUMBER.PowerTraining;
					break;
				case "TORQUE_EFFECT":
					dataFieldNumber = DATA_FIELD_NUMBER.TorqueEffectiveness;
					break;
				case "GENERAL":
					dataFieldNumber = DATA_FIELD_NUMBER.LapCount;
					break;
				case "DI2":
					dataFieldNumber = DATA_FIELD_NUMBER.Gear;
					break;
				case "ROAD_SURFACE":
					dataFieldNumber = DATA_FIELD_NUMBER.RoadSurface;
					break;
				case "LIVE_PARTNER":
					dataFieldNumber = DATA_FIELD_NUMBER.LivePartner;
                    break;
				case "LIVE_SEGMENT":
					dataFieldNumber = DATA_FIELD_NUMBER.LiveSegment;
					break;
				case "ATMOSPHERE":
					dataFieldNumber = DATA_FIELD_NUMBER.AtmospherePressure;
					break;
			    case "WIND_INFO":
			        dataFieldNumber = DATA_FIELD_NUMBER.WindInfo;
			        break;
				case "POWER":
					var powerSet = DATA_FIELD_NUMBER.Power.ToDataModeSet();
					var powerBalanceSet = DATA_FIELD_NUMBER.PowerBalance.ToDataModeSet();
					if (powerSet.Contains(dataMode))
					{
						dataFieldNumber = DATA_FIELD_NUMBER.Power;
					}
					else if (powerBalanceSet.Contains(dataMode))
					{
						dataFieldNumber = DATA_FIELD_NUMBER.PowerBalance;
					}
					break;
				case "PEDALING_L":
					var torqueLSet = DATA_FIELD_NUMBER.TorqueL.ToDataModeSet();
					var pedalingLSet = DATA_FIELD_NUMBER.PedalingL.ToDataModeSet();
					var pedalingLEfficiencySet = DATA_FIELD_NUMBER.PedalingLEfficiency.ToDataModeSet();
					if (torqueLSet.Contains(dataMode))
					{
						dataFieldNumber = DATA_FIELD_NUMBER.TorqueL;
					}
					else if (pedalingLSet.Contains(dataMode))
					{
						dataFieldNumber = DATA_FIELD_NUMBER.PedalingL;
					}
					else if (pedalingLEfficiencySet.Contains(dataMode))
					{
						dataFieldNumber = DATA_FIELD_NUMBER.PedalingLEfficiency;
					}
					break;
				case "PEDALING_R":
					var torqueRSet = DATA_FIELD_NUMBER.TorqueR.ToDataModeSet();
					var pedalingRSet = DATA_FIELD_NUMBER.PedalingR.ToDataModeSet();
					var pedalingREfficiencySet = DATA_FIELD_NUMBER.PedalingREfficiency.ToDataModeSet();
					if (torqueRSet.Contains(dataMode))
					{
						dataFieldNumber = DATA_FIELD_NUMBER.TorqueR;
					}
					else if (pedalingRSet.Contains(dataMode))
					{
						dataFieldNumber = DATA_FIELD_NUMBER.PedalingR;
					}
					else if (pedalingREfficiencySet.Contains(dataMode))
					{
						dataFieldNumber = DATA_FIELD_NUMBER.PedalingREfficiency;
					}
					break;
				case "PEDALING_LR":
					var torqueLRSet = DATA_FIELD_NUMBER.TorqueLR.ToDataModeSet();
					var pedalingLRSet = DATA_FIELD_NUMBER.PedalingLR.ToDataModeSet();
					var pedalingLRBalanceSet = DATA_FIELD_NUMBER.PedalingLRBalance.ToDataModeSet();
					var pedalingLREfficiencySet = DATA_FIELD_NUMBER.PedalingLREfficiency.ToDataModeSet();
					if (torqueLRSet.Contains(dataMode))
					{
						dataFieldNumber = DATA_FIELD_NUMBER.TorqueLR;
					}
					else if (pedalingLRSet.Contains(dataMode))
					{
						dataFieldNumber = DATA_FIELD_NUMBER.PedalingLR;
					}
					else if (pedalingLRBalanceSet.Contains(dataMode))
					{
						dataFieldNumber = DATA_FIELD_NUMBER.PedalingLRBalance;
					}
					else if (pedalingLREfficiencySet.Contains(dataMode))
					{
						dataFieldNumber = DATA_FIELD_NUMBER.PedalingLREfficiency;
					}
					break;
				default:
					try
					{
						// Any other name is parsed as an enum member name, ignoring case; a failed
						// parse gives INVALID.
						dataFieldNumber = (DATA_FIELD_NUMBER)Enum.Parse(typeof(DATA_FIELD_NUMBER), nDataType, true);
					}
					catch
					{
						dataFieldNumber = DATA_FIELD_NUMBER.INVALID;
					}
					break;
			}
			return dataFieldNumber;
		}
	}
}
