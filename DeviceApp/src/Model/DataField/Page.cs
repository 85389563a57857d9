/*
 * XML-serializable page model. PageSet carries a named, tagged array of pages, and PageRoot wraps
 * a single page under layoutdataXML. Page exposes its parts split by category and checks its
 * layout against a given list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace DeviceApp.Model.DataField
{
    public class Page
    {
        [XmlAttribute("number")]
        public string Number;

        [XmlAttribute("layouttype")]
        public string LayoutType;

        [XmlAttribute("enabled")]
        public int EnableValue;

        [XmlElement("parts")]
        public Part[] Parts;

        [XmlIgnore]
        public bool Enable
        {
            // Only an enabled attribute of exactly 1 counts as enabled. The setter writes 1 for
            // true and 0 for false.
            get { return EnableValue == 1; }
            set { EnableValue = Convert.ToInt32(value); }
        }

        public static readonly string NumericalCategoryAttributeName = DATA_FIELD_CATEGORY.Numerical.ToString();
        public static readonly string GraphicalCategoryAttributeName = DATA_FIELD_CATEGORY.Graphical.ToString();

        [XmlIgnore]
        public IEnumerable<Part> NumericalParts => Parts.Where(p => p.ViewType == NumericalCategoryAttributeName);

        [XmlIgnore]
        public IEnumerable<Part> GraphicalParts => Parts.Where(p => p.ViewType == GraphicalCategoryAttributeName);

        // 対応しているレイアウトボタンか
        public bool IsExist(IEnumerable<DATA_FIELD_LAYOUT> dataFieldLayouts)
        {
            // LayoutType stores the layout's integer value as text, so layout value 3 matches "3"
            // but not "03".
            return dataFieldLayouts.Any(layout => ((int)layout).ToString() == LayoutType);
        }
    }

    [XmlRoot("layoutdataXML")]
    public class PageRoot
    {
        [XmlElement("page")]
        public Page page;
    }

    public class PageSet
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlAttribute("id")]
        public string ID;

        [XmlElement("page")]
        public Page[] Pages;

        [XmlAttribute("tag")]
        public string Tag;
    }
}
