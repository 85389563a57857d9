/*
 * Graph data field settings row that links into a tree through Parent and ChildList and carries a
 * radio level and two key/value string pairs.
 */
using System.Collections.Generic;

namespace DeviceApp.ViewModel.Types
{
    public class DataFieldSettingsGraphItemData : DataFieldSettingsItemData
    {
        public DataFieldSettingsGraphItemData Parent { get; set; }
        public List<DataFieldSettingsGraphItemData> ChildList { get; set; }
        public int RadioLevel;
        public string Key = string.Empty;
        public string Value = string.Empty;

        public string Key2nd = string.Empty;
        public string Value2nd = string.Empty;

        public DataFieldSettingsGraphItemData()
        {
            // Starts with an empty child list.
            ChildList = new List<DataFieldSettingsGraphItemData>();
        }
    }
}
