using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass
{
    /// <summary>
    /// One module requires entry for XML: the required module, its flags and version as attributes.
    /// </summary>
    public class ModuleRequires
    {
        [XmlAttribute(AttributeName = "moduleName")]
        public string ModuleName { get; set; }

        [XmlAttribute(AttributeName = "flags")]
        public int Flags { get; set; }

        [XmlAttribute(AttributeName = "version")]
        public string Version { get; set; }
    }
}
