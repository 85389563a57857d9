/*
 * Root of a page-set XML document, mapping its pageset element to PageSet.
 */
using System.Xml.Serialization;

namespace DeviceApp.Model.DataField
{
    [XmlRoot("layoutdataXML")]
    public class PageSetRoot
    {
        [XmlElement("pageset")]
        public PageSet PageSet;

        public PageSetRoot() { }
    }
}
