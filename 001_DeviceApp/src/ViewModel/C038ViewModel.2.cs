using System;
using System.Collections.Generic;
using System.Linq;
using DeviceApp.Common;
using DeviceApp.Model;
using DeviceApp.Model.BLE;
using DeviceApp.Model.BLE.CycleComputer;
using DeviceApp.Model.CycleComputer;
using DeviceApp.Model.CycleComputer.Config.Bikes;
using DeviceApp.Model.DataField;
using DeviceApp.Resource;
using DeviceApp.View;
using DeviceApp.View.DataFieldLayouts;
using DeviceApp.View.Popup;
using DeviceApp.ViewModel.Types;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;

namespace DeviceApp.ViewModel
{
    public partial class C038ViewModel
    {
        /// <summary>
        /// Holds one data-field choice; INVALID and empty strings mean nothing has been chosen yet.
        /// </summary>
        private class SelectData
        {
            public DATA_FIELD_NUMBER DataCategory { get; set; } = DATA_FIELD_NUMBER.INVALID;
            public string DataType { get; set; } = string.Empty;
            public string DisplayMode { get; set; } = string.Empty;
        }

        /// <summary>
        /// Walks the whole tree depth-first, so each node links to its parent and any child without
        /// its own DataType takes the parent's, which is then passed further down.
        /// </summary>
        private void SetParent(DataFieldSettingsNumericalItemData parent, List<DataFieldSettingsNumericalItemData> childList)
        {
            foreach (var child in childList)
            {
                child.Parent = parent;
                if (child.DataType == null)
                {
                    child.DataType = parent.DataType;
                }
                SetParent(child, child.ChildList);
            }
        }

        private void SetLightDetails()
        {
            for (int i = 0; i < CacheDataProvider.Define.MAX_LIGHTS; i++)
            {
                // The path runs Battery category, then the child with DataType "10", then the
                // grandchild whose DisplayType is the zero-based index i. A missing level throws
                // here, since nothing checks for null.
                var light_data = ItemsList
                    .FirstOrDefault(item => item.DataCategory == DATA_FIELD_NUMBER.Battery)
                        .ChildList.FirstOrDefault(childItem => childItem.DataType == "10")
                            .ChildList.FirstOrDefault(grandSonItem => grandSonItem.DisplayType == i.ToString());
                // LightID is one-based, so index 0 matches light 1, which is also why the name
                // shows "L" plus i + 1.
                var detailsItem = lightDetailsSensorList.FirstOrDefault(s => s.Sensor.LightID == (i + 1));

                // A slot with no registered light stays listed but greyed out and shows only its
                // number. For example, the second slot becomes "L2".
                if (detailsItem != null)
                {
                    light_data.IsGrayOut = false;
                    light_data.ItemName = string.Format("L{0} {1}", i + 1, detailsItem.Sensor.LightType.ToText());
                }
                else
                {
                    light_data.IsGrayOut = true;
                    light_data.ItemName = string.Format("L{0}", i + 1);
                }
            }
        }

        private void DisableLimitedDataFields()
        {
            // A field is locked only when the connected unit's protocol is older than the
            // threshold and the limit covers this layout cell size, or all sizes.
            foreach (var limitedData in DeviceApp.Model.DataField.Define.NumericalLimitedDataFieldDataList) 
            {
                if (cycleComputer.HasOlderdProtocolVersionThan(limitedData.LimitedProtocolVersionThreshold))
                {
                    if (limitedData.LimitedCellSize == DataFieldLayoutCellSize.ALL || limitedData.LimitedCellSize.ToAllowViewType() == cellAllowViewType)
                    {
                        // The first attribute matches a top-level item, one with Indent 1. Each
                        // later attribute goes one level deeper by DataType.
                        var limitedDataField = ItemsList.Where(item=>item.Indent==1).FirstOrDefault(item => item.DataCategory.Value.ToNdataType() == limitedData.LimitedPartsAttributeSet[0].Value);
                        for (var i = 1; i < limitedData.LimitedPartsAttributeSet.Count(); i++)
                        {
                            // If a level is missing the result is null here, and the next pass of
                            // the loop throws on the null, so only the last level is truly allowed
                            // to be absent.
                            limitedDataField = limitedDataField.ChildList.FirstOrDefault(child => child.DataType == limitedData.LimitedPartsAttributeSet[i].Value);
                        }
                        if (limitedDataField != null)
                        {
                            Common.Logger.D("Limited numerical DF : " + limitedDataField.ItemName);
                            // Locking a node also locks its whole subtree, so no deeper choice
                            // under it can be tapped.
                            limitedDataField.IsEnableTapped = false;
                            DisableChildList(limitedDataField);
                        }
                    }
                }
            }
        }

        private void DisableChildList(DataFieldSettingsNumericalItemData targetData)
        {
            foreach (var child in targetData.ChildList)
            {
                child.IsEnableTapped = false;
                DisableChildList(child);
            }
        }
    }

}
