/*
 * XML-mapped page part whose attributes are name/value pairs. The helper properties pick an
 * attribute by name, and the IsExist overloads test whether the part shows any of the given
 * numerical or graphical data fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace DeviceApp.Model.DataField
{
    public class Part
    {
        public static readonly string NdataTypeAttributeName = "Ndatatype";
        public static readonly string GraphTypeAttributeName = "GraphType";
        public static readonly string DataModeAttributeName = "datamode";

        [XmlAttribute("id")]
        public string ID;
        [XmlAttribute("viewtype")]
        public string ViewType;
        [XmlAttribute("allowViewType")]
        public string AllowViewType;
        [XmlElement("partsAttributeSet")]
        public PartsAttributeSet[] PartsAttributeSets;

        [XmlIgnore]
        public PartsAttributeSet NdataTypePartSet
        {
            // First attribute with this name, or null; PartsAttributeSets must not be null.
            get { return this.PartsAttributeSets.FirstOrDefault(x => x.Name == NdataTypeAttributeName); }
        }
        [XmlIgnore]
        public PartsAttributeSet GraphTypePartSet
        {
            get { return this.PartsAttributeSets.FirstOrDefault(x => x.Name == GraphTypeAttributeName); }
        }
        [XmlIgnore]
        public PartsAttributeSet DataModePartSet
        {
            get { return this.PartsAttributeSets.FirstOrDefault(x => x.Name == DataModeAttributeName); }
        }

        public Part() {}

        /// <summary>
        /// A part without an Ndatatype attribute never matches.
        /// </summary>
        public bool IsExist(IEnumerable<DATA_FIELD_NUMBER> dataFieldNumber)
        {
            var numericalTypePart = this.NdataTypePartSet;
            if (numericalTypePart == null)
            {
                return false;
            }

            // True when any given field matches. The Ndatatype value must be the same, and when
            // the field defines data modes, the part must either lack a datamode attribute or have
            // a numeric datamode among them; for example, modes {1, 2} accept datamode "2" and
            // reject "3".
            return dataFieldNumber.Any(n =>
            {
                if (n.ToNdataType() != numericalTypePart.Value)
                {
                    return false;
                }

                var targetDataMode = n.ToDataModeSet();
                if (targetDataMode.Any())
                {
                    var partDataModePartSet = this.DataModePartSet;
                    // The datamode text must parse as an integer.
                    return (partDataModePartSet == null) || targetDataMode.Contains(int.Parse(partDataModePartSet.Value));
                }
                else
                {
                    return true;
                }
            });
        }

        public bool IsExist(IEnumerable<DATA_FIELD_GRAPH> dataFieldGraph)
        {
            var graphTypePart = this.GraphTypePartSet;
            if (graphTypePart == null)
            {
                return false;
            }

            // A graph matches when only its GraphType value text is equal.
            return dataFieldGraph.Any(g => g.ToGraphType() == graphTypePart.Value);
        }
    }
}
