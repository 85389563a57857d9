/*
 * Numerical data field settings row with data and display type strings, linked into a tree through
 * Parent and ChildList, which starts empty.
 */
using System.Collections.Generic;

namespace DeviceApp.ViewModel.Types
{
    public class DataFieldSettingsNumericalItemData : DataFieldSettingsItemData
    {
        public string DataType { get; set; }
        public string DisplayType { get; set; }
        public DataFieldSettingsNumericalItemData Parent { get; set; }
        public List<DataFieldSettingsNumericalItemData> ChildList { get; set; }

        public DataFieldSettingsNumericalItemData()
        {
            ChildList = new List<DataFieldSettingsNumericalItemData>();
        }
    }
}
