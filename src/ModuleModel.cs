using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass;

/// <summary>
/// Models the module information of a class.
/// </summary>
public class ModuleModel
{
  #region CONSTRUCTORS_ALLOCATORS
  /// <summary>
  /// Constructor
  /// </summary>
  public ModuleModel()
  {
    // Every list starts empty, so callers can add to it straight away; an XML load may replace a
    // list with its own.
    Requires = new List<ModuleRequires>();
    Exports = new List<ModuleExports>();
    Opens = new List<ModuleOpens>();
    Uses = new List<string>();
    // Provides holds ModuleProvides entries while Uses holds plain class names, each written as a
    // "class" element.
    Provides = new List<ModuleProvides>();
  }
  #endregion
  #region ACCESS_METHODS
  /// <summary>
  /// Property ModuleName
  /// Gets or sets the name of the module.
  /// </summary>
  [XmlAttribute(AttributeName = "moduleName")]
  public string ModuleName { get; set; }
  /// <summary>
  /// Property Version
  /// Gets or sets the version of the module.
  /// </summary>
  [XmlAttribute(AttributeName = "version")]
  public string Version { get; set; }
  /// <summary>
  /// Property Flags
  /// Gets or sets the flags associated with the module.
  /// </summary>
  [XmlAttribute(AttributeName = "flags")]
  public int Flags { get; set; }
  /// <summary>
  /// Property Requires
  /// Gets or sets a collection of ModuleRequires objects representing the modules required by this module.
  /// </summary>
  [XmlArray(ElementName = "Requires")]
  public List<ModuleRequires> Requires { get; set; }
  /// <summary>
  /// Property Exports
  /// Gets or sets a collection of ModuleExports objects representing the packages exported by this module.
  /// </summary>
  [XmlArray(ElementName = "Exports")]
  public List<ModuleExports> Exports { get; set; }
  /// <summary>
  /// Property Opens
  /// Gets or sets a collection of ModuleOpens objects representing the packages opened by this module.
  /// </summary>
  [XmlArray(ElementName = "Opens")]
  public List<ModuleOpens> Opens { get; set; }
  /// <summary>
  /// Property Uses
  /// Gets or sets a list of class names representing the classes used by this module.
  /// </summary>
  [XmlArray(ElementName = "Uses")]
  [XmlArrayItem("class")]
  public List<string> Uses { get; set; }
  /// <summary>
  /// Property Provides
  /// Gets or sets a collection of ModuleProvides objects representing the classes provided by this module.
  /// </summary>
  [XmlArray(ElementName = "Provides")]
  public List<ModuleProvides> Provides { get; set; }
  /// <summary>
  /// Property MainClass
  /// Gets or sets the main class for the module.
  /// </summary>
  [XmlAttribute(AttributeName = "mainClass")]
  public string MainClass { get; set; }
  /// <summary>
  /// Property Packages
  /// Gets or sets the packages of the module that its ModulePackages attribute lists. When it is
  /// null, the exported and opened packages are listed.
  /// </summary>
  [XmlArray(ElementName = "Packages")]
  [XmlArrayItem("package")]
  public List<string> Packages { get; set; }
  #endregion
}
