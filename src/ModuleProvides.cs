/*
 * XML-serializable record of a provided service, with its name as an attribute and the
 * implementing classes as class elements inside ProvidesWith.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public class ModuleProvides
    {
        public ModuleProvides()
        {
            ProvidesWith = new List<string>();
        }

        [XmlAttribute(AttributeName = "serviceName")]
        public string ServiceName { get; set; }

        [XmlArray(ElementName = "ProvidesWith"),
          XmlArrayItem("class")]
        public List<string> ProvidesWith { get; set; }
    }
}
