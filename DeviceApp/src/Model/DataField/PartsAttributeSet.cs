/*
 * One named attribute of a part, from the name attribute and element text.
 */
using System.Xml.Serialization;

namespace DeviceApp.Model.DataField
{
    public class PartsAttributeSet
    {
        [XmlAttribute("name")]
        public string Name;
        [XmlText]
        public string Value;

        public PartsAttributeSet() {}
    }
}
