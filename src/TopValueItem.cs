/*
 * Describes one value item of the menu, built either around an existing XML node or from separate
 * parts. The part-based form turns itself into an equivalent "Value" element with a "Parameter"
 * child each time ItemNode is read. The XML-based form returns its original node unchanged.
 * Setting ForceTitleTranslate raises OnTitleChanged so listeners can refresh the title.
 */
using System;
using System.Xml;
using Lornevia.CommonAndInterfaces.ManagedInterfaces;

namespace Lornevia.MenuManagement
{
    public class TopValueItem : IMenuItemNode
    {
        public enum ValueType 
        { 
            Integer,
            Double
        };

        public enum UnitType
        {
            None,
            Speed,
            Latitude,
            Longitude,
            Depth
        };
        private XmlNode itemNode = null;

        public string ValueName { get; private set; }
        public string ValueNamespace { get; private set; }
        public string ParameterPath { get; private set; }
        public ValueType ParameterType { get; private set; }
        public UnitType ParameterUnitType { get; private set; }
        public int MaxLength { get; set; }
        public string ValueUnit { get; set; }

        public event EventHandler OnTitleChanged;
        private string forceTitleTranslate = "";

        /// <summary>
        /// Only ValueName, visibility and the timeout flag come from this constructor.
        /// ValueNamespace stays null, so ItemName equals ValueName, and MaxLength stays 0.
        /// </summary>
        public TopValueItem(XmlNode itemNode, bool isDefaultVisible, bool timeoutSignalled)
        {
            // No handler can be attached yet at this point, so OnTitleChanged is not raised here.
            ForceTitleTranslate = "";
            this.itemNode = itemNode;
            IsVisible = isDefaultVisible;
            TimeoutSignalled = timeoutSignalled;

            if (itemNode.Attributes != null)
            {
                XmlAttribute attrName = itemNode.Attributes["name"];
                XmlAttribute attrNamespace = itemNode.Attributes["namespace"];
                if (attrName != null)
                {
                    // The namespace is folded into the name: namespace "ns" with name "Depth"
                    // gives "nsDepth". Without a "name" attribute, ValueName stays null.
                    ValueName = (attrNamespace != null ? attrNamespace.InnerText : "") + attrName.InnerText;
                }
            }
        }

        public TopValueItem(string valueName, string valueNamespace, string parameterPath, ValueType parameterType, 
            UnitType parameterUnitType, bool isDefaultVisible)
        {
            TimeoutSignalled = false;
            ForceTitleTranslate = "";
            ValueName = valueName;
            ValueNamespace = valueNamespace;
            ParameterPath = parameterPath;
            ParameterType = parameterType;
            ParameterUnitType = parameterUnitType;
            // The default of 11 applies only to items built from parts.
            MaxLength = 11;
            ValueUnit = "";
            IsVisible = isDefaultVisible;
        }

        public XmlNode ItemNode
        {
            // For items built from parts, each read builds a new element in a new document, so
            // changes made to a returned node are not kept.
            get { return MakeItemNode(); }
        }

        public string ItemName
        {
            // Null parts concatenate as empty strings.
            get { return ValueNamespace + ValueName; }
        }

        public bool IsVisible { get; set; }

        public string ForceTitleTranslate
        {
            get { return forceTitleTranslate; }
            set
            {
                // Raised on every assignment, even when the value does not change, with this
                // object as sender and null arguments.
                forceTitleTranslate = value;
                if (OnTitleChanged != null)
                    OnTitleChanged(this, null);
            }
        }

        private XmlNode MakeItemNode()
        {
            if (itemNode != null) return itemNode;
            var doc = new XmlDocument();
            XmlElement valueElement = doc.CreateElement("Value");
            AddAttribute(valueElement, "name", ValueName);
            AddAttribute(valueElement, "namespace", ValueNamespace);
            // The prefix attribute reuses ValueName.
            AddAttribute(valueElement, "prefix", ValueName);
            AddAttribute(valueElement, "maxLength", MaxLength.ToString());
            // An empty unit adds no attribute, because AddAttribute skips empty values.
            AddAttribute(valueElement, "unit", ValueUnit);

            XmlElement paramElement = doc.CreateElement("Parameter");
            valueElement.AppendChild(paramElement);
            AddAttribute(paramElement, "type", ConvertToString(ParameterType));
            AddAttribute(paramElement, "name", ParameterPath);
            // "Auto" equals MenuXmlText.LocationAutomatic.
            AddAttribute(paramElement, "location", "Auto");
            AddAttribute(paramElement, "format", "F1");
            // UnitType.None converts to "", so no unitType attribute is written.
            AddAttribute(paramElement, "unitType", ConvertToString(ParameterUnitType));
            return valueElement;
        }

        private string ConvertToString(UnitType parameterUnitType)
        {
            switch (parameterUnitType)
            {
                case UnitType.Depth: return "Depth";
                case UnitType.Latitude: return "Latitude";
                case UnitType.Longitude: return "Longitude";
                case UnitType.Speed: return "Speed";
                default: return "";
            }
        }

        private string ConvertToString(ValueType parameterType)
        {
            switch (parameterType)
            {
                case ValueType.Double: return "double";
                case ValueType.Integer: return "integer";
                default: return "";
            }
        }

        private void AddAttribute(XmlElement valueElement, string attributeName, string attributeValue)
        {
            // Null or empty values add no attribute, so a null ValueNamespace leaves out the
            // namespace attribute.
            if (string.IsNullOrEmpty(attributeName) || string.IsNullOrEmpty(attributeValue))
                return;
            // The attribute is created by the element's own document, because an attribute from
            // another document cannot be appended.
            XmlAttribute attr = valueElement.OwnerDocument.CreateAttribute(attributeName);
            attr.InnerText = attributeValue;
            valueElement.Attributes.Append(attr);
        }

        public bool TimeoutSignalled { get; set; }
    }
}
