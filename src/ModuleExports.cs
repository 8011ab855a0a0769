/*
 * XML-serializable record of an exported package, with its name and flags as attributes and the
 * modules it is exported to as a list of module elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public class ModuleExports
    {
        public ModuleExports()
        {
            ExportsTo = new List<string>();
        }

        [XmlAttribute(AttributeName = "packageName")]
        public string PackageName { get; set; }

        [XmlAttribute(AttributeName = "flags")]
        public int Flags { get; set; }

        [XmlArray(ElementName = "ExportsTo"),
          XmlArrayItem("module")]
        public List<string> ExportsTo { get; set; }
    }
}
