/*
 * XML-serializable record of an opened package, with its name and flags as attributes and the
 * target modules written as module elements inside OpensTo.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public class ModuleOpens
    {
        /// <summary>
        /// Starts with an empty list.
        /// </summary>
        public ModuleOpens()
        {
            OpensTo = new List<string>();
        }

        [XmlAttribute(AttributeName = "packageName")]
        public string PackageName { get; set; }

        [XmlAttribute(AttributeName = "flags")]
        public int Flags { get; set; }

        [XmlArray(ElementName = "OpensTo"),
          XmlArrayItem("module")]
        public List<string> OpensTo { get; set; }
    }
}
