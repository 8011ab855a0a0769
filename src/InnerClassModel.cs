using System;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass;

/// <summary>
/// Represents an inner class model.
/// </summary>
[XmlType(TypeName = "InnerClass")]
public class InnerClassModel
{
  #region DATA_STORAGE
  /// <summary>
  /// Represents a calculated relative modeled inner class path. Should be calculated and applied at build time.
  /// </summary>
  public string CalculatedRelativePath { get; set; }
  #endregion
  #region CONSTRUCTORS_ALLOCATORS
  /// <summary>
  /// Constructor
  /// </summary>
  public InnerClassModel()
  {
  }

  #endregion

  #region ACCESS_METHODS
  /// <summary>
  /// Property InnerClassInternalName
  /// Returns the internal name of the referenced inner class.
  /// </summary>
  public String InnerClassInternalName { get; set; }

  /// <summary>
  /// Property OuterClassInternalName
  /// Returns the internal name of the referenced outer class.
  /// </summary>
  public String OuterClassInternalName { get; set; }

  /// <summary>
  /// Property FullInnerClassName
  /// Returns the InnerClassInternalName with '/' and '$' replaced by '.'.
  /// </summary>
  public String FullInnerClassName
  {
    get
    {
      if (string.IsNullOrEmpty(InnerClassInternalName))
      {
        return null;
      }
      // Both separators become dots, so "a/b/Outer$Inner" gives "a.b.Outer.Inner"; a '$' that is
      // part of a real name is turned into a dot as well.
      return InnerClassInternalName.Replace('/', '.').Replace('$', '.');
    }
  }

  /// <summary>
  /// Property FullOuterClassName
  /// Returns the OuterClassInternalName with '/' and '$' replaced by '.'.
  /// </summary>
  public String FullOuterClassName
  {
    get
    {
      if (string.IsNullOrEmpty(OuterClassInternalName))
      {
        return null;
      }
      // Same mapping as FullInnerClassName; a null or empty internal name gives null rather than
      // an empty string.
      return OuterClassInternalName.Replace('/', '.').Replace('$', '.');
    }
  }

  /// <summary>
  /// Property InnerClassName
  /// Gets or sets the simple name of the inner class.
  /// May be null if inner class was compiled without source code.
  /// </summary>
  public String InnerClassName { get; set; }

  /// <summary>
  /// Property Modifiers
  /// Gets or sets the class access modifiers.
  /// </summary>
  public int Modifiers { get; set; }

  /// <summary>
  /// Property Anonymous
  /// Gets or sets a flag indicating whether the inner class is anonymous.
  /// </summary>
  public bool Anonymous { get; set; }

  /// <summary>
  /// Property TopLevel
  /// Gets or sets a flag indicating whether the inner class is a top-level class.
  /// </summary>
  public bool TopLevel { get; set; }

  /// <summary>
  /// Property IsPublic
  /// Returns true if the class is declared public.
  /// </summary>
  public bool IsPublic
  {
    get
    {
      // All Is* properties read the same int Modifiers, so setting Modifiers updates every flag at
      // once.
      return RuntimeModifier.IsPublic(Modifiers);
    }
  }

  /// <summary>
  /// Property IsPrivate
  /// Returns true if the class is declared private.
  /// </summary>
  public bool IsPrivate
  {
    get
    {
      return RuntimeModifier.IsPrivate(Modifiers);
    }
  }

  /// <summary>
  /// Property IsProtected
  /// Returns true if the class is declared protected.
  /// </summary>
  public bool IsProtected
  {
    get
    {
      return RuntimeModifier.IsProtected(Modifiers);
    }
  }

  /// <summary>
  /// Property IsStatic
  /// Returns true if the class is declared static.
  /// </summary>
  public bool IsStatic
  {
    get
    {
      return RuntimeModifier.IsStatic(Modifiers);
    }
  }

  /// <summary>
  /// Property IsFinal
  /// Returns true if the class is declared final.
  /// </summary>
  public bool IsFinal
  {
    get
    {
      return RuntimeModifier.IsFinal(Modifiers);
    }
  }

  /// <summary>
  /// Property IsInterface
  /// Returns true if the class is an interface.
  /// </summary>
  public bool IsInterface
  {
    get
    {
      return RuntimeModifier.IsInterface(Modifiers);
    }
  }

  /// <summary>
  /// Property IsAbstract
  /// Returns true if the class is declared abstract.
  /// </summary>
  public bool IsAbstract
  {
    get
    {
      return RuntimeModifier.IsAbstract(Modifiers);
    }
  }

  /// <summary>
  /// Property IsSynthetic
  /// Returns true if the class is synthetic (compiler-generated).
  /// </summary>
  public bool IsSynthetic
  {
    get
    {
      return RuntimeModifier.IsSynthetic(Modifiers);
    }
  }

  /// <summary>
  /// Property IsAnnotation
  /// Returns true if the class is an annotation.
  /// </summary>
  public bool IsAnnotation
  {
    get
    {
      return RuntimeModifier.IsAnnotation(Modifiers);
    }
  }

  /// <summary>
  /// Property IsEnum
  /// Returns true if the class is an enum.
  /// </summary>
  public bool IsEnum
  {
    get
    {
      return RuntimeModifier.IsEnum(Modifiers);
    }
  }
  #endregion
}
