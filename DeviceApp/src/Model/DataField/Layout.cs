/*
 * XML shape for a layout: LayoutRoot reads the layoutdataXML root into one layout with its type
 * and parts.
 */
using System.Xml.Serialization;

namespace DeviceApp.Model.DataField
{
    public class Layout
    {
        [XmlAttribute("type")]
        public string Type;

        [XmlElement("parts")]
        public Part[] Parts;
    }

    [XmlRoot("layoutdataXML")]
    public class LayoutRoot
    {
        [XmlElement("layout")]
        public Layout Layout;
    }
}
