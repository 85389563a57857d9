/*
 * Builds the selectable tree of numerical data fields for the settings list, then adjusts it for
 * the connected device. BuildData reads the embedded SI parameter table into rows and groups them
 * into one top row per category. It links each node to its parent through SetParent and publishes
 * the tree as ItemsList. SetLightDetails and DisableLimitedDataFields then walk that same
 * ItemsList, so BuildData must run first. The first renames and grays out the per-light battery
 * rows; the second stops taps on fields that the cycle computer's protocol version or the current
 * cell size cannot show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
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
        /// Holds one chosen category, data mode and display mode; a new instance starts at INVALID
        /// with empty strings, meaning nothing is chosen yet.
        /// </summary>
        private class SelectData
        {
            public DATA_FIELD_NUMBER DataCategory { get; set; } = DATA_FIELD_NUMBER.INVALID;
            public string DataType { get; set; } = string.Empty;
            public string DisplayMode { get; set; } = string.Empty;
        }

        /// <summary>
        /// Builds the field tree from the parameter table that NumericalView draws the cells from,
        /// so every choice here is one a cell can show. Each category gets a top row; a category
        /// with one table row is chosen from the top row itself, one with a single data mode lists
        /// its display types, and one with several modes lists a row per mode, with a row per
        /// display type under a mode that has several, in display-type order since DoCheckItem
        /// indexes those by display mode.
        /// </summary>
        private void BuildData()
        {
            XDocument table;
            using (var stream = typeof(C038ViewModel).Assembly.GetManifestResourceStream("DeviceApp.Resource.DataFields.NumericalDataFieldsParametersForSI.xml"))
            {
                table = XDocument.Load(stream);
            }
            // Each Parameter element becomes a selectable leaf. Its name joins Label and SubLabel
            // and is trimmed, so an empty SubLabel leaves no trailing space. DataType keeps the
            // DataMode text, and the category comes from NDataType together with the numeric
            // DataMode.
            var rows = table.Element("NumericalDataFieldsParametersForSI").Elements("Parameter").Select(x => new DataFieldSettingsNumericalItemData
            {
                ItemType = ItemType.Child,
                ItemName = (x.Element("Label").Value + " " + x.Element("SubLabel").Value).Trim(),
                DataCategory = CreateDataFeildNumber(x.Attribute("NDataType").Value, int.Parse(x.Attribute("DataMode").Value)),
                DataType = x.Attribute("DataMode").Value,
                DisplayType = x.Attribute("DisplayType").Value,
            }).ToList();

            // Categories are visited in enum declaration order, which fixes the order of the top
            // rows in the list.
            foreach (DATA_FIELD_NUMBER category in Enum.GetValues(typeof(DATA_FIELD_NUMBER)))
            {
                // Rows whose type maps to INVALID are dropped here, so INVALID never gets a top
                // row.
                var categoryRows = rows.Where(r => r.DataCategory == category && category != DATA_FIELD_NUMBER.INVALID).ToList();
                if (categoryRows.Count == 0)
                {
                    continue;
                }
                var top = new DataFieldSettingsNumericalItemData { ItemType = ItemType.Parent, ItemName = category.ToText(), Indent = 1, DataCategory = category };
                if (categoryRows.Count == 1)
                {
                    top.ItemType = ItemType.Child;
                    top.OnlyTop = true;
                    top.DataType = categoryRows[0].DataType;
                    top.DisplayType = categoryRows[0].DisplayType;
                }
                else
                {
                    // Modes keep the order in which they first appear in the table.
                    var modes = categoryRows.GroupBy(r => r.DataType).ToList();
                    foreach (var mode in modes)
                    {
                        // Display types are sorted as numbers, so 2 comes before 10; a DisplayType
                        // that is not a number makes int.Parse throw.
                        var modeRows = mode.OrderBy(r => int.Parse(r.DisplayType)).ToList();
                        // A mode heading is added only when the category has several modes and
                        // this mode has several display types. For example, mode 1 with one row
                        // and mode 2 with three rows put row 1 directly at indent 2. Mode 2 gets a
                        // heading named after its first row, with three children at indent 3. A
                        // category with only one mode puts all its rows at indent 2.
                        if (modes.Count > 1 && modeRows.Count > 1)
                        {
                            modeRows.ForEach(r => r.Indent = 3);
                            top.ChildList.Add(new DataFieldSettingsNumericalItemData { ItemType = ItemType.Parent, ItemName = modeRows[0].ItemName, Indent = 2, DataType = mode.Key, ChildList = modeRows });
                        }
                        else
                        {
                            modeRows.ForEach(r => r.Indent = 2);
                            top.ChildList.AddRange(modeRows);
                        }
                    }
                }
                // Links the new subtree back to its top row and lets children without a DataType
                // inherit one.
                this.SetParent(top, top.ChildList);
                this.definitionList.Add(top);
            }

            // A separator row closes the list after the last category.
            this.definitionList.Add(new DataFieldSettingsNumericalItemData { ItemType = ItemType.Separator });

            this.ItemsList = new RangeObservableCollection<DataFieldSettingsNumericalItemData>(this.definitionList);
        }

        /// <summary>
        /// Walks the subtree depth-first. Each node gets its parent, and a null DataType is filled
        /// from the parent before the node's own children are visited.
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
            // Light index i is zero-based while LightID is one-based. Index 0 pairs the Battery
            // mode "10" row whose DisplayType is "0" with light 1, shown as L1. Every lookup uses
            // FirstOrDefault and is then dereferenced, so the tree must contain that Battery mode
            // with one row per light.
            for (int i = 0; i < CacheDataProvider.Define.MAX_LIGHTS; i++)
            {
                var light_data = ItemsList
                    .FirstOrDefault(item => item.DataCategory == DATA_FIELD_NUMBER.Battery)
                        .ChildList.FirstOrDefault(childItem => childItem.DataType == "10")
                            .ChildList.FirstOrDefault(grandSonItem => grandSonItem.DisplayType == i.ToString());
                var detailsItem = lightDetailsSensorList.FirstOrDefault(s => s.Sensor.LightID == (i + 1));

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
            foreach (var limitedData in Model.DataField.Define.NumericalLimitedDataFieldDataList) 
            {
                if (cycleComputer.HasOlderdProtocolVersionThan(limitedData.LimitedProtocolVersionThreshold))
                {
                    if (limitedData.LimitedCellSize == DataFieldLayoutCellSize.ALL || limitedData.LimitedCellSize.ToAllowViewType() == cellAllowViewType)
                    {
                        // The first attribute picks a top row by its category's NDataType text.
                        // Each later attribute steps into the child whose DataType matches, so a
                        // set of two selects one mode under a category.
                        var limitedDataField = ItemsList.Where(item=>item.Indent==1).FirstOrDefault(item => item.DataCategory.Value.ToNdataType() == limitedData.LimitedPartsAttributeSet[0].Value);
                        for (var i = 1; i < limitedData.LimitedPartsAttributeSet.Count(); i++)
                        {
                            limitedDataField = limitedDataField.ChildList.FirstOrDefault(child => child.DataType == limitedData.LimitedPartsAttributeSet[i].Value);
                        }
                        if (limitedDataField != null)
                        {
                            Common.Logger.D("Limited numerical DF : " + limitedDataField.ItemName);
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
