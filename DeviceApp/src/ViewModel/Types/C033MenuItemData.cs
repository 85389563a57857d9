/*
 * Builds the entries of a two-level data field menu, where a parent item holds a read-only list of
 * child items. Each child is a graph or numerical data field, and separators can sit between
 * groups. The base constructor fixes the item kind, name, children and indent, and each subclass
 * adds its field enum, exposed through DataFieldType.
 */
using System.Linq;
using DeviceApp.Model.DataField;

namespace DeviceApp.ViewModel.Types
{
    public class C033MenuItemData : DataFieldSettingsItemData
    {
        /// <summary>
        /// Sentinel for items that carry no data field; the graph and numerical subclasses override
        /// it with their enum value cast to int.
        /// </summary>
        public virtual int DataFieldType { get; } = int.MinValue;
        public System.Collections.Generic.IReadOnlyList<C033MenuItemData> ChildList { get; }


        public C033MenuItemData(ItemType itemType, string itemName) : this(itemType, itemName, null)
        {
        }


        public C033MenuItemData(ItemType itemType, string itemName, System.Collections.Generic.IEnumerable<C033MenuItemData> childList)
        {
            ItemType = itemType;
            ItemName = itemName;
            // The children are copied into a new list, so later changes to the caller's sequence
            // do not reach this item; null gives an empty list.
            ChildList = childList?.ToList() ?? new System.Collections.Generic.List<C033MenuItemData>();

            // Parent items get indent 1 and children 2; separators and any other kind keep the
            // default 0.
            switch (ItemType)
            {
                default:
                    break;
                case ItemType.Parent:
                    Indent = 1;
                    break;
                case ItemType.Child:
                    Indent = 2;
                    break;
                case ItemType.Separator:
                    break;
            }
        }
    }


    public class C033ParentMenuItemData : C033MenuItemData
    {
        public C033ParentMenuItemData(string itemName, params C033MenuItemData[] childList) : base(ItemType.Parent, itemName, childList)
        {
        }
    }


    public class C033GraphMenuItemData : C033MenuItemData
    {
        public DATA_FIELD_GRAPH GraphType { get; }
        public override int DataFieldType => (int)GraphType;


        public C033GraphMenuItemData(DATA_FIELD_GRAPH graphType) : base(ItemType.Child, graphType.ToText())
        {
            GraphType = graphType;
        }
    }


    public class C033NumericalMenuItemData : C033MenuItemData
    {
        public DATA_FIELD_NUMBER NumberType { get; }
        public override int DataFieldType => (int)NumberType;


        public C033NumericalMenuItemData(DATA_FIELD_NUMBER numberType) : base(ItemType.Child, numberType.ToText())
        {
            NumberType = numberType;
        }
    }


    public class C033SeparatorMenuItemData : C033MenuItemData
    {
        public C033SeparatorMenuItemData() : base(ItemType.Separator, string.Empty)
        {
        }
    }
}
