using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass;

/// <summary>
/// Models a single component in a record class declaration.
/// </summary>
public class RecordComponentModel
{
  #region CONSTRUCTORS_ALLOCATORS
  /// <summary>
  /// Constructor
  /// </summary>
  public RecordComponentModel()
  {
    // Created here so an empty component serializes an empty Annotations element rather than none.
    Annotations = new List<AnnotationEntry>();
    TypeAnnotations = new List<TypeAnnotationEntry>();
  }
  #endregion

  #region PROPERTIES
  /// <summary>
  /// Property Name - The name of the record component.
  /// </summary>
  [XmlAttribute(AttributeName = "name")]
  public string Name { get; set; }
  /// <summary>
  /// Property Descriptor - Type descriptor of the component bytecode.
  /// </summary>
  [XmlAttribute(AttributeName = "descriptor")]
  public string Descriptor { get; set; }
  /// <summary>
  /// Property Signature - Optional Signature attribute (for generics).
  /// </summary>
  [XmlAttribute(AttributeName = "signature")]
  public string Signature { get; set; }
  /// <summary>
  /// Property Annotations - Optional list of AnnotationEntry.
  /// </summary>
  [XmlArray(ElementName = "Annotations")]
  public List<AnnotationEntry> Annotations { get; set; }
  /// <summary>
  /// Property TypeAnnotations - Optional list of TypeAnnotationEntry on the component's type.
  /// </summary>
  [XmlArray(ElementName = "TypeAnnotations")]
  public List<TypeAnnotationEntry> TypeAnnotations { get; set; }
  #endregion
}
