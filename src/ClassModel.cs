using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass;

/// <summary>
///  This class represents the ClassModel. It models the top level construct, Class, of the
///  syntax tree the XML schema defines.
/// </summary>
[XmlType(TypeName = "Class")]
public class ClassModel : Entity
{
  #region DATA_STORAGE
  /// <summary>
  /// Holds the generic view of the class; the ClassSignature setter copies its super class name
  /// into superClassName, and the SuperClassName setter writes back into it, so the two stay in
  /// step.
  /// </summary>
  private ClassSignature internalSignature;
  private String packageId = "";
  private bool enumFlag;
  private string sourceFilename;
  private List<string> interfaceList = new List<string>();
  /// <summary>
  /// Default super class; ToString leaves out the "extends" clause when the resolved name equals
  /// this exact string.
  /// </summary>
  private string superClassName = "java.lang.Object";
  private List<MethodModel> methodsList = new List<MethodModel>();
  private List<FieldModel> fieldsList = new List<FieldModel>();

  /// <summary>
  /// Holds the new debug view.
  /// </summary>
  private bool verbose;
  /// <summary>
  /// Together with majorVersion this defaults to 45.3, the pair the "1.1" emulation entry maps to
  /// and the pair GetEmulation falls back to for an unknown major.
  /// </summary>
  private UInt16 minorVersion = 3;
  private UInt16 majorVersion = 45;
  private bool forceSealed;
  /// <summary>
  /// Never null after construction; AddPermittedSubclass skips duplicates, but the
  /// PermittedSubclasses setter can replace the whole list, including with one that holds repeats.
  /// </summary>
  private List<string> permittedSubclasses = new List<string>();
  #endregion
  #region CONST_TABLES
  /// <summary>
  /// Filled once by the static constructor and only read afterwards; SetEmulation needs a key
  /// present in both emuMajorMap and emuMinorMap, so a new release must be added to both tables.
  /// </summary>
  private static Dictionary<string, UInt16> emuMajorMap;
  private static Dictionary<string, UInt16> emuMinorMap;
  /// <summary>
  /// Maps each major version to a single name, preferring the "SE" form from 49 upward, so setting
  /// "1.8" and reading Emulation back gives "SE8".
  /// </summary>
  private static Dictionary<UInt16, string> emuReverseMap;
  #endregion
  #region CONFIGURATION_DATA
  [XmlIgnore]
  public bool AutomaticLocals { get; set; } = true;
  [XmlIgnore]
  public bool AutomaticStackSize { get; set; } = true;
  [XmlIgnore]
  public bool AutomaticStackMapGeneration { get; set; } = true;
  #endregion

  #region CONSTRUCTORS_ALLOCATORS
  /// <summary>
  /// Constructor
  /// </summary>
  public ClassModel()
  {
    this.FieldType = false;
    this.ClassType = true;
    this.ClassSignature = new ClassSignature();
    InnerClasses = new List<InnerClassModel>();
    RecordComponents = new List<RecordComponentModel>();
    // Runs through SetEmulation, so an unknown Configuration.Emulation makes the constructor
    // throw; it also overwrites the 45.3 defaults with that level's pair.
    this.Emulation = Configuration.Emulation;
  }
  #endregion
  #region METHODS

  /// <summary>
  /// Method AddInterface
  /// </summary>
  /// <param name="interfaceName"></param>
  public void AddInterface(string interfaceName)
  {
    this.interfaceList.Add(interfaceName);
  }
  /// <summary>
  /// Method AddField
  /// </summary>
  /// <param name="field"></param>
  public void AddField(FieldModel field)
  {
    // Validation runs before the field is stored, so a rejected field never enters the list and
    // keeps its old ContainingClassModel.
    ValidationManager.ValidateAddField(this, field);
    this.fieldsList.Add(field);
    field.ContainingClassModel = this;
  }

  /// <summary>
  /// Method AddMethod
  /// </summary>
  /// <param name="method"></param>
  public void AddMethod(MethodModel method)
  {
    // As ClassDeconstructor does, a constructor or static initializer without a name (as
    // the Assembler gives it) is named after the class.
    if ((method.Constructor || method.StaticInitializer) && method.Name == null)
    {
      method.Name = Name;
    }
    // Both checks run before any variable of the method is changed, so a rejected method leaves
    // its "this" descriptor untouched.
    ValidationManager.ValidateMethodCodeRules(this, method);
    ValidationManager.ValidateAddMethod(this, method);
    foreach (VariableModel variable in method.Variables)
    {
      // Only the first variable of kind This gets the descriptor; the loop stops after it.
      if (variable.VariableType == VariableType.This)
      {
        // Assures a full descriptor of the current object.
        BaseDescriptor thisDescriptor = new BaseDescriptor();
        // ClassName includes the package, so the descriptor names the class in its dotted form,
        // for example "a.b.Outer".
        thisDescriptor.ClassName = ClassName;
        thisDescriptor.Dimensions = 0;
        thisDescriptor.TypeCode = 'L';
        variable.Descripter = thisDescriptor;
        break;
      }
    }
    this.methodsList.Add(method);
    method.ContainingClassModel = this;
  }

  /// <summary>
  /// Method AddPermittedSubclass
  /// </summary>
  /// <param name="subclassName"></param>
  public void AddPermittedSubclass(string subclassName)
  {
    // Keeps the list free of repeats; the lookup is linear, which matters only for long permit
    // lists.
    if (!permittedSubclasses.Contains(subclassName))
    {
      permittedSubclasses.Add(subclassName);
    }
  }

  /// <summary>
  /// Method AddRecordComponent
  /// </summary>
  /// <param name="recordComponent"></param>
  public void AddRecordComponent(RecordComponentModel recordComponent)
  {
    // Throws if RecordComponents was set to null, because the list is created only in the
    // constructor.
    RecordComponents.Add(recordComponent);
  }

  /// <summary>
  /// Method ClearSealed
  /// </summary>
  public void ClearSealed()
  {
    // IsSealed reads both the flag and the permit count, so both must be cleared here to unseal
    // the class.
    this.forceSealed = false;
    permittedSubclasses.Clear();
  }
  /// <summary>
  /// Method ClearInterfaces
  /// </summary>
  public void ClearInterfaces()
  {
    this.interfaceList.Clear();
  }
  /// <summary>
  /// Method ClearMethods
  /// </summary>
  public void ClearMethods()
  {
    this.methodsList.Clear();
  }
  /// <summary>
  /// Method ClearFields
  /// </summary>
  public void ClearFields()
  {
    this.fieldsList.Clear();
  }
  /// <summary>
  /// Method ClearRecordComponents
  /// </summary>
  public void ClearRecordComponents()
  {
    RecordComponents.Clear();
  }

  /// <summary>
  /// Method BuildAndReferenceChildAnonymousClassModel
  /// Build an anonymous child class that will be managed within this instance.
  /// </summary>
  /// <returns>ClassModel</returns>
  public ClassModel BuildAndReferenceChildAnonymousClassModel()
  {
    ClassModel cmRetVal = null;
    int anonymousInnerClassCnt = 0;
    int anonymousInnerClassCntNxt = 0;
    string anonymousInnerClassInternalName = null;
    InnerClassModel innerClassModel = null;
    /* Retrieve our next anonymous inner class external number name. */
    foreach (InnerClassModel currentInnerClass in InnerClasses)
    {
      // Only anonymous entries are counted, so named inner classes do not shift the numbering;
      // with two anonymous entries present the new class is called Name + "$3".
      if (currentInnerClass.Anonymous)
      {
        anonymousInnerClassCnt++;
      }
    }
    anonymousInnerClassCntNxt = anonymousInnerClassCnt + 1;
    /* Create the next anonymous inner class access reference name. */
    anonymousInnerClassInternalName = Name + "$" + anonymousInnerClassCntNxt.ToString();
    /* Build the anonymous inner class and set it up. */
    cmRetVal = new ClassModel();
    // Name is the bare name without the package; the package travels separately on the next line.
    cmRetVal.Name = anonymousInnerClassInternalName;
    cmRetVal.Package = Package;
    cmRetVal.Synthetic = true;
    /* Create the reference to the inner class. */
    innerClassModel = new InnerClassModel();
    innerClassModel.InnerClassInternalName = GlassUtils.InternalClassName(cmRetVal.ClassName);
    innerClassModel.OuterClassInternalName = null;
    innerClassModel.InnerClassName = null;
    innerClassModel.Anonymous = true;
    // cmRetVal is newly built, so this copies its default modifiers; changing the child's
    // modifiers later does not update this entry.
    innerClassModel.Modifiers = cmRetVal.Modifiers;
    // Only the InnerClasses entry is kept here; the returned model is not stored by this class, so
    // the caller must keep it.
    InnerClasses.Add(innerClassModel);
    return cmRetVal;
  }

  /// <summary>
  /// Method BuildAndReferenceChildNamedInnerClassModel
  /// Build a named child class that will be managed within this instance.
  /// </summary>
  /// <param name="innerClassName">The simple name of the inner class.</param>
  /// <returns>ClassModel</returns>
  public ClassModel BuildAndReferenceChildNamedInnerClassModel(string innerClassName)
  {
    ClassModel cmRetVal = null;
    string innerClassInternalName = null;
    InnerClassModel innerClassModel = null;
    if (innerClassName == null)
    {
      // The null check comes first so a null name raises ArgumentNullException rather than the
      // more general ArgumentException below.
      throw new ArgumentNullException("innerClassName", "Inner class name cannot be null.");
    }
    if (String.IsNullOrWhiteSpace(innerClassName))
    {
      throw new ArgumentException("Inner class name cannot be empty or contain only whitespace.", "innerClassName");
    }

    /* Check for duplicate simple names among inner classes. */
    foreach (InnerClassModel currentInnerClass in InnerClasses)
    {
      // Names can be null if not explicitly set.
      if (currentInnerClass.InnerClassName != null && currentInnerClass.InnerClassName.Equals(innerClassName))
      {
        // Uses an ordinal, case-sensitive match on simple names only; anonymous entries hold a
        // null name and are skipped.
        throw new ArgumentException($"An inner class with the name '{innerClassName}' already exists in this class.", "innerClassName");
      }
    }

    /* Create the inner class internal name. */
    innerClassInternalName = Name + "$" + innerClassName;
    /* Build the inner class and set it up. */
    cmRetVal = new ClassModel();
    cmRetVal.Name = innerClassInternalName;
    cmRetVal.Package = Package;
    cmRetVal.Synthetic = false;
    /* Create the reference to the inner class. */
    innerClassModel = new InnerClassModel();
    innerClassModel.InnerClassInternalName = GlassUtils.InternalClassName(cmRetVal.ClassName);
    innerClassModel.OuterClassInternalName = GlassUtils.InternalClassName(ClassName);
    innerClassModel.InnerClassName = innerClassName;
    innerClassModel.Anonymous = false;
    innerClassModel.Modifiers = cmRetVal.Modifiers;
    InnerClasses.Add(innerClassModel);
    return cmRetVal;
  }

  /// <summary>
  /// Method AutoAllocate
  /// Used to locate and allocate the memory internal to the class object. Methods will autoallocate variable positions, along with any
  /// other construct that can be allocated without an API need/concern to the setter.
  /// </summary>
  public void AutoAllocate()
  {
    foreach (MethodModel aMethodModel in methodsList)
    {
      // Each method allocates its own locals; the class itself allocates nothing.
      aMethodModel.AutoAllocate();
    }
  }
  /// <summary>
  /// Method RenderModifiersString Interface override
  /// </summary>
  /// <param name="sepStr">String to be used between modifier types in the string returned.</param>
  /// <returns>String A string defining the current ClassModel's modifiers.</returns>
  public override string RenderModifiersString(string sepStr)
  {
    /* Render the base class modifiers first. */
    StringBuilder sbRetVal = new StringBuilder(base.RenderModifiersString(sepStr));
    // Tells whether a separator is needed before the next word; it is true when the base class
    // already rendered modifiers.
    bool entryFlag = (sbRetVal.Length > 0);
    // Interfaces are always abstract through the Interface setter, so "abstract" is left out for
    // them to avoid rendering "abstract interface".
    if (this.Abstract == true && this.Interface == false)
    {
      if (entryFlag == true) sbRetVal.Append(sepStr);
      sbRetVal.Append("abstract");
      entryFlag = true;
    }
    /* Interface and Class should be mutually exclusive types, do not overload use.  */
    if (this.Interface == true)
    {
      if (entryFlag == true)
      {
        sbRetVal.Append(sepStr);
      }
      sbRetVal.Append("interface");
      entryFlag = true;
    }
    else
    {
      if (entryFlag == true)
      {
        sbRetVal.Append(sepStr);
      }
      // Every non-interface gets "class", so an enum or annotation renders as, for example,
      // "public class enum".
      sbRetVal.Append("class");
      entryFlag = true;
    }
    /* Additional JDK specific rendering need*/
    if (this.Annotation == true)
    {
      if (entryFlag == true)
      {
        sbRetVal.Append(sepStr);
      }
      sbRetVal.Append("annotation");
      entryFlag = true;
    }
    if (this.Enum == true)
    {
      if (entryFlag == true)
      {
        sbRetVal.Append(sepStr);
      }
      sbRetVal.Append("enum");
      entryFlag = true;
    }
    if (this.Module == true)
    {
      if (entryFlag == true)
      {
        sbRetVal.Append(sepStr);
      }
      // Last word in the list, so entryFlag is not updated after it.
      sbRetVal.Append("module");
    }
    return sbRetVal.ToString();
  }

  /// <summary>
  /// Method ToString  Interface override
  /// </summary>
  /// <returns>String A string representing the ClassModel.</returns>
  public override string ToString()
  {
    StringBuilder sbRender = new StringBuilder();
    int index = 0;
    int interfaceCount = this.interfaceList.Count;
    int fieldCount = this.fieldsList.Count;
    int methodCount = this.methodsList.Count;
    // When a signature is active its generic views take precedence over the plain super class and
    // interface list below.
    bool signatureActive = (this.ClassSignature != null && this.ClassSignature.Active);
    sbRender.AppendLine("/**");
    // Fixed banner text written into every rendered outline.
    sbRender.AppendLine("  * This class is modeled by the Contoso Labs LookingGlass System.");
    sbRender.AppendLine("  * Modeled Source Module: " + SourceFilename);
    sbRender.AppendLine("  */");
    if (Package != null && Package.Length > 0)
    {
      sbRender.Append("package ");
      sbRender.Append(Package);
      sbRender.AppendLine(";");
    }
    sbRender.Append(this.RenderModifiersString(" "));
    sbRender.Append(" ");
    sbRender.Append(Name);

    if (signatureActive)
    {
      sbRender.Append(this.ClassSignature.SourceView);
    }

    // Throws a NullReferenceException if the chosen name is null, since Equals is called on it.
    string resolvedSuperClassName = signatureActive
      ? this.ClassSignature.SuperClass.SourceView
      : this.SuperClassName;
    if (!resolvedSuperClassName.Equals("java.lang.Object"))
    {
      sbRender.Append(" extends ");
      sbRender.Append(resolvedSuperClassName);
    }

    if (signatureActive && this.ClassSignature.SuperInterfaces.Count > 0)
    {
      sbRender.Append(" implements ");
      for (index = 0; index < this.ClassSignature.SuperInterfaces.Count; index++)
      {
        if (index > 0) sbRender.Append(", ");
        sbRender.Append(this.ClassSignature.SuperInterfaces[index].SourceView);
      }
    }
    else if (interfaceCount > 0)
    {
      sbRender.Append(" implements ");
      for (index = 0; index < interfaceCount; index++)
      {
        if (index > 0) sbRender.Append(", ");
        sbRender.Append(interfaceList[index]);
      }
    }
    // AppendLine already ends the line, so a new line goes before the brace and after it, and the
    // brace sits on a line of its own.
    sbRender.AppendLine(Environment.NewLine + "{");
    for (index = 0; index < fieldCount; index++)
    {
      sbRender.Append("    ");
      sbRender.AppendLine(fieldsList[index].ToString());
    }
    for (index = 0; index < methodCount; index++)
    {
      sbRender.AppendLine(methodsList[index].ToString());
    }
    sbRender.Append("}");
    return sbRender.ToString();
  }
  #endregion
  #region ACCESS_METHODS
  #region XML_ACCESS_METHODS

  /// <summary>
  /// Property Preview
  /// </summary>
  [XmlIgnore]
  public bool Preview
  {
    get
    {
      bool boolRetVal = false;
      // Preview class files mark themselves with minor version 65535, and only major 0x38 (56,
      // "SE12") and above support it.
      if (this.MajorVersion >= 0x38 && this.MinorVersion == 65535)
      {
        boolRetVal = true;
      }
      return boolRetVal;
    }
    set
    {
      // Clearing preview on a new enough major resets the minor to 0, dropping any other minor
      // value it held.
      if (this.MajorVersion >= 0x38)
      {
        if (value)
        {
          /* Set the preview flags. */
          this.MinorVersion = 65535;
        }
        else
        {
          /* Set the just incase flags. Default. */
          this.MinorVersion = 0;
        }
      }
      else if (value)
      {
        // Below major 0x38 a true value is only reported and the minor stays unchanged; a false
        // value is dropped without a warning.
        Console.Error.WriteLine("Warning: Cannot set IsPreview to true when MajorVersion is less than 0x38. The value will be ignored.");
      }
    }
  }

  /// <summary>
  /// Property CommonAncestorResolver
  /// Defines the method for which the common ancestor for the given StackMapFrame can be resolved.
  /// </summary>
  [XmlIgnore]
  public CommonAncestorResolverDelegate CommonAncestorResolver { get; set; }

  [XmlAttribute(AttributeName = "package")]
  public string Package
  {
    get { return packageId; }
    set { packageId = value; }
  }
  /// <summary>
  /// Property Record
  /// </summary>
  [XmlAttribute(AttributeName = "record")]
  public bool Record { get; set; }
  /// <summary>
  /// Property RecordComponents
  /// </summary>
  [XmlArray(ElementName = "RecordComponents")]
  public List<RecordComponentModel> RecordComponents { get; set; }
  /// <summary>
  /// Property ForceSealed
  /// </summary>
  [XmlAttribute(AttributeName = "force_sealed")]
  public bool ForceSealed
  {
    get
    {
      return forceSealed;
    }
    set
    {
      forceSealed = value;
    }
  }
  /// <summary>
  /// Property IsSealed
  /// </summary>
  public bool IsSealed => forceSealed || permittedSubclasses.Count > 0;
  /// <summary>
  /// Property PermittedSubclasses
  /// </summary>
  [XmlArray(ElementName = "PermittedSubclasses")]
  public List<string> PermittedSubclasses
  {
    get
    {
      return permittedSubclasses;
    }
    set
    {
      permittedSubclasses = value;
    }
  }

  /// <summary>
  /// Property Verbose
  /// </summary>
  [XmlAttribute(AttributeName = "verbose")]
  public bool Verbose
  {
    get
    {
      return verbose;
    }
    set
    {
      verbose = value;
    }
  }
  /// <summary>
  /// Property MajorVersion
  /// </summary>
  [XmlIgnore]
  public UInt16 MajorVersion
  {
    get
    {
      return majorVersion;
    }
    set
    {
      majorVersion = value;
    }
  }
  /// <summary>
  /// Property Emulation
  /// </summary>
  [XmlAttribute(AttributeName = "emulation")]
  public string Emulation
  {
    get
    {
      // Reading this property can change state: for an unknown major it resets the version to
      // 45.3.
      return GetEmulation();
    }
    set
    {
      SetEmulation(value);
    }

  }
  /// <summary>
  /// Property MinorVersion
  /// Declared after Emulation, so XML sets it after Emulation has set the minor of its release.
  /// </summary>
  [XmlAttribute(AttributeName = "minor")]
  public UInt16 MinorVersion
  {
    get
    {
      return minorVersion;
    }
    set
    {
      minorVersion = value;
    }
  }
  /// <summary>
  /// Property SuperClass
  ///
  /// This is the simple kind of super class reference. Only handles base level non-generic types. For generic code, we use the
  /// Entity.Signature parameter.
  /// </summary>
  [XmlAttribute(AttributeName = "extends")]
  public string SuperClassName
  {
    get { return superClassName; }
    set
    {
      superClassName = value;
      // internalSignature is null only after Signature is set to null; otherwise the generic super
      // class is kept in step with this plain name.
      if (internalSignature != null)
      {
        internalSignature.SuperClass.Name = superClassName;
      }
    }
  }
  /// <summary>
  /// Property SourceFilename
  /// </summary>
  [XmlAttribute(AttributeName = "sourcefile")]
  public string SourceFilename
  {
    get
    {
      if (sourceFilename == null)
      {
        // The default is cached, so a later change to Name does not change it; for Name "Foo" it
        // stays "Foo.java".
        sourceFilename = Name + ".java";
      }
      return sourceFilename;
    }
    set
    {
      this.sourceFilename = value;
    }
  }
  /// <summary>
  /// Property Deprecated
  ///
  /// Model supports setting the "Deprecated" flag on a class because Java supports it (it's really just an
  /// indication to the compiler), but in practice it's probably not 100% portable and may not have a
  /// meaning outside of the Java environment.
  /// </summary>
  [XmlAttribute(AttributeName = "deprecated")]
  public bool Deprecated { get; set; }
  /// <summary>
  /// Property InterfaceList
  /// </summary>
  [XmlElement(ElementName = "Interfaces")]
  public List<string> InterfaceList
  {
    get { return interfaceList; }
    set { interfaceList = value; }
  }
  /// <summary>
  /// Property Methods
  /// </summary>
  [XmlElement(ElementName = "Methods")]
  public List<MethodModel> Methods
  {
    get { return methodsList; }
    set { methodsList = value; }
  }
  /// <summary>
  /// Property Fields
  /// </summary>
  [XmlElement(ElementName = "Fields")]
  public List<FieldModel> Fields
  {
    get { return fieldsList; }
    set { fieldsList = value; }
  }
  #endregion
  #region CALCULATED_ACCESS_METHODS
  /// <summary>
  /// Property ClassName
  /// </summary>
  [XmlIgnore]
  public string ClassName
  {
    get
    {
      StringBuilder sbRetVal = new StringBuilder();
      if (Package != null && Package.Length > 0)
      {
        sbRetVal.Append(Package);
        sbRetVal.Append('.');
      }
      sbRetVal.Append(Name);
      return sbRetVal.ToString();
    }
    set
    {
      // Splits at the last dot, so "a.b.C" gives Package "a.b" and Name "C"; a null value throws
      // here.
      int index = value.LastIndexOf(".");
      if (index == -1)
      {
        Package = "";
        Name = value;
      }
      else
      {
        Package = value.Substring(0, index);
        Name = value.Substring(index + 1);
      }
    }
  }
  /// <summary>
  /// Property BaseName
  /// </summary>
  [XmlIgnore]
  public string BaseName
  {
    get
    {
      string nmBase = Name;
      // For "Outer$Inner$Deep" this gives "Deep"; a name without '$' is returned whole.
      int index = Name.LastIndexOf('$');
      if (index > -1)
      {
        /* Remove all tokens up to the token post the last index on a nested enclosing class. */
        nmBase = nmBase.Substring(index + 1);
      }
      return nmBase;
    }
  }
  /// <summary>
  /// Property ClassFilename
  /// </summary>
  [XmlIgnore]
  public string ClassFilename
  {
    // On a Unix separator "a.b.C" maps to "a/b/C.class"; nested '$' names are left as they are.
    get { return ClassName.Replace('.', System.IO.Path.DirectorySeparatorChar) + ".class"; }
  }
  /// <summary>
  /// Property HasConstructor
  /// </summary>
  [XmlIgnore]
  public bool HasConstructor
  {
    get
    {
      int index = 0;
      bool retVal = false;
      /* See if what we were provided holds a constructor. */
      for (index = 0; index < methodsList.Count; index++)
      {
        // The loop does not stop at the first match; the result is the same, only the scan runs
        // over every method.
        if (methodsList[index].Constructor == true)
        {
          retVal = true;
        }
      }
      return retVal;
    }
  }
  /// <summary>
  /// Property HasStaticInitializer
  /// </summary>
  [XmlIgnore]
  public bool HasStaticInitializer
  {
    get
    {
      MethodModel methodModelAt = null;
      int index = 0;
      bool retVal = false;
      /* See if what we were provided holds a static initializer. */
      for (index = 0; index < methodsList.Count; index++)
      {
        methodModelAt = methodsList[index];
        if (methodModelAt.StaticInitializer)
        {
          retVal = true;
        }
      }
      return retVal;
    }
  }
  /// <summary>
  /// Property EnumFlag
  /// </summary>
  [XmlIgnore]
  public bool EnumFlag
  {
    get
    {
      return enumFlag;
    }
    set
    {
      this.enumFlag = value;
      this.Enum = value;
      // Turning the flag on or off always clears Interface, and the model does not clear Abstract
      // with it.
      this.Interface = false;
    }
  }
  #endregion
  #region FIELD_ACCESS_METHODS
  /// <summary>
  /// Property ClassSignature
  /// </summary>
  [XmlIgnore]
  public ClassSignature ClassSignature
  {
    get { return internalSignature; }
    set
    {
      internalSignature = value;
      if (internalSignature != null)
      {
        /* Keep the super class name in sync. */
        SuperClassName = internalSignature.SuperClass.Name;
      }
    }
  }
  /// <summary>
  /// Property Signature
  /// </summary>
  [XmlAttribute(AttributeName = "signature")]
  public string Signature
  {
    get
    {
      if (this.ClassSignature == null)
      {
        return null;
      }
      else
      {
        return this.ClassSignature.Representation;
      }
    }
    set
    {
      // A null value clears the signature, but the next check then builds a new empty one, so the
      // property never ends up null through this setter.
      if (value == null)
      {
        this.ClassSignature = null;
      }
      if (this.ClassSignature == null)
      {
        this.ClassSignature = new ClassSignature();
      }
      this.ClassSignature.Representation = value;
    }
  }
  /// <summary>
  /// Property InnerClasses
  /// </summary>
  [XmlElement(ElementName = "InnerClasses")]
  public List<InnerClassModel> InnerClasses { get; set; }
  /// <summary>
  /// Property EnclosingClassName
  /// </summary>
  [XmlAttribute(AttributeName = "enclosingClass")]
  public string EnclosingClassName { get; set; }
  /// <summary>
  /// Property EnclosingMethod
  /// </summary>
  [XmlElement(ElementName = "EnclosingMethod")]
  public MethodModel EnclosingMethod { get; set; }
  /// <summary>
  /// Property NestHost
  /// </summary>
  [XmlAttribute(AttributeName = "nestHost")]
  public string NestHost { get; set; }
  /// <summary>
  /// Property NestMembers
  /// The members that the NestMembers attribute of a class read from a class file listed. When it
  /// is null, the inner classes nested in this class are listed.
  /// </summary>
  [XmlArray(ElementName = "NestMembers")]
  public List<string> NestMembers { get; set; }
  #endregion
  #region MODIFIER_ACCESS_METHODS
  /// <summary>
  /// Property Abstract
  /// </summary>
  [XmlAttribute(AttributeName = "abstract")]
  public bool Abstract
  {
    get
    {
      return RuntimeModifier.IsAbstract(modifiers);
    }
    set
    {
      SetModifier(value, RuntimeModifier.ABSTRACT);
    }
  }

  /// <summary>
  /// Property Interface
  /// </summary>
  [XmlAttribute(AttributeName = "interface")]
  public bool Interface
  {
    get
    {
      return RuntimeModifier.IsInterface(modifiers);
    }
    set
    {
      SetModifier(value, RuntimeModifier.INTERFACE);
      if (value)
      {
        // Interfaces are forced to be abstract; clearing Interface later leaves Abstract set.
        this.Abstract = true;
      }
    }
  }
  /// <summary>
  /// Property Annotation
  /// </summary>
  [XmlAttribute(AttributeName = "annotation")]
  public bool Annotation
  {
    get
    {
      return RuntimeModifier.IsAnnotation(modifiers);
    }
    set
    {
      SetModifier(value, RuntimeModifier.ANNOTATION);
    }
  }
  /// <summary>
  /// Property Enum
  /// </summary>
  [XmlAttribute(AttributeName = "enum")]
  public bool Enum
  {
    get
    {
      return RuntimeModifier.IsEnum(modifiers);
    }
    set
    {
      SetModifier(value, RuntimeModifier.ENUM);
    }
  }
  /// <summary>
  /// Property Module
  /// </summary>
  [XmlAttribute(AttributeName = "module")]
  public bool Module
  {
    get
    {
      return RuntimeModifier.IsModule(modifiers);
    }
    set
    {
      SetModifier(value, RuntimeModifier.MODULE);
    }
  }
  /// <summary>
  /// Property Super
  /// </summary>
  [XmlAttribute(AttributeName = "super")]
  public bool Super
  {
    get
    {
      return RuntimeModifier.IsSuper(modifiers);
    }
    set
    {
      SetModifier(value, RuntimeModifier.SUPER);
    }
  }
  /// <summary>
  /// Property SourceDebugExtension
  /// </summary>
  public byte[] SourceDebugExtension { get; set; }
  /// <summary>
  /// Property ModuleInfo
  /// </summary>
  public ModuleModel ModuleInfo { get; set; }
  #endregion
  #endregion
  #region ACCESS_METHODS_IMPLEMENTATION
  /// <summary>
  /// Method GetEmulation
  /// </summary>
  /// <returns>String</returns>
  private string GetEmulation()
  {
    string emulationRetVal = "1.1";
    // Java 1.1 is the fallback both for the returned text and for the stored version.
    if (emuReverseMap.ContainsKey(MajorVersion))
    {
      emulationRetVal = emuReverseMap[MajorVersion];
    }
    else
    {
      // Assign a value in lieu of an exception to limit code path.
      emulationRetVal = "1.1";
      MajorVersion = 45;
      MinorVersion = 3;
    }
    return emulationRetVal;
  }
  /// <summary>
  /// Method SetEmulation
  /// Emulation values are based around the SE [1.1, 1.2,.1.3,1.4,SE5,SE6,SE7,SE8,SE9,SE10,SE11,SE12] macros values or a direct version number.
  /// An exception is generated if an unknown emulation level is supplied.
  /// </summary>
  /// <param name="emuIn">An emulation level.</param>
  private void SetEmulation(string emuIn)
  {
    string work = null;
    int index = -1;
    if (emuIn != null)
    {
      // The input is upper-cased and its spaces removed; "se 8" becomes "SE8".
      work = emuIn.ToUpper().Replace(" ", "");
      index = work.LastIndexOf('.');
      // Cuts an "SE" name at its last dot, so "SE8.0" looks up "SE8".
      if (work.StartsWith("SE") && index > -1)
        work = work.Substring(0, index);

      /* Validate readability. */
      if (emuMajorMap.ContainsKey(work) && emuMinorMap.ContainsKey(work))
      {
        MajorVersion = emuMajorMap[work];
        MinorVersion = emuMinorMap[work];
      }
      else
      {
        // Throws before changing anything, so an invalid level keeps the current major and minor.
        throw new ArgumentException("Invalid emulation level passed: " + work);
      }
    }
    else
    {
      throw new ArgumentNullException("emuIn", "Emulation value cannot be null.");
    }
  }
  #endregion
  #region EMULATION_TABLES
  static ClassModel()
  {
    emuMajorMap = new Dictionary<string, UInt16>();
    emuMinorMap = new Dictionary<string, UInt16>();
    emuReverseMap = new Dictionary<UInt16, string>();
    /* VERSION MAJOR MAP TABLE */
    emuMajorMap["1.1"] = 45;
    emuMajorMap["1.2"] = 46;
    emuMajorMap["1.3"] = 47;
    emuMajorMap["1.4"] = 48;
    emuMajorMap["1.5"] = 49;
    emuMajorMap["SE5"] = 49;
    emuMajorMap["1.6"] = 50;
    emuMajorMap["SE6"] = 50;
    emuMajorMap["1.7"] = 51;
    emuMajorMap["SE7"] = 51;
    emuMajorMap["1.8"] = 52;
    emuMajorMap["SE8"] = 52;
    emuMajorMap["1.9"] = 53;
    emuMajorMap["SE9"] = 53;
    // From 1.10 on both the "1.x" and "SEx" forms are accepted up to 1.11; later releases have
    // only the "SE" form.
    emuMajorMap["1.10"] = 54;
    emuMajorMap["SE10"] = 54;
    emuMajorMap["1.11"] = 55;
    emuMajorMap["SE11"] = 55;
    // Each release after SE8 adds one to the major version, so SE12 is 56 and SE28 is 72.
    emuMajorMap["SE12"] = 56;
    emuMajorMap["SE13"] = 57;
    emuMajorMap["SE14"] = 58;
    emuMajorMap["SE15"] = 59;
    emuMajorMap["SE16"] = 60;
    emuMajorMap["SE17"] = 61;
    emuMajorMap["SE18"] = 62;
    emuMajorMap["SE19"] = 63;
    emuMajorMap["SE20"] = 64;
    emuMajorMap["SE21"] = 65;
    emuMajorMap["SE22"] = 66;
    emuMajorMap["SE23"] = 67;
    emuMajorMap["SE24"] = 68;
    emuMajorMap["SE25"] = 69;
    emuMajorMap["SE26"] = 70;
    emuMajorMap["SE27"] = 71;
    emuMajorMap["SE28"] = 72;

    /* VERSION MINOR MAP TABLE */
    emuMinorMap["1.1"] = 3;
    emuMinorMap["1.2"] = 0;
    emuMinorMap["1.3"] = 0;
    emuMinorMap["1.4"] = 0;
    emuMinorMap["1.5"] = 0;
    emuMinorMap["SE5"] = 0;
    emuMinorMap["1.6"] = 0;
    emuMinorMap["SE6"] = 0;
    emuMinorMap["1.7"] = 0;
    emuMinorMap["SE7"] = 0;
    emuMinorMap["1.8"] = 0;
    emuMinorMap["SE8"] = 0;
    emuMinorMap["1.9"] = 0;
    emuMinorMap["SE9"] = 0;
    emuMinorMap["1.10"] = 0;
    emuMinorMap["SE10"] = 0;
    emuMinorMap["1.11"] = 0;
    emuMinorMap["SE11"] = 0;
    emuMinorMap["SE12"] = 0;
    emuMinorMap["SE13"] = 0;
    emuMinorMap["SE14"] = 0;
    emuMinorMap["SE15"] = 0;
    emuMinorMap["SE16"] = 0;
    emuMinorMap["SE17"] = 0;
    emuMinorMap["SE18"] = 0;
    emuMinorMap["SE19"] = 0;
    emuMinorMap["SE20"] = 0;
    emuMinorMap["SE21"] = 0;
    emuMinorMap["SE22"] = 0;
    emuMinorMap["SE23"] = 0;
    emuMinorMap["SE24"] = 0;
    emuMinorMap["SE25"] = 0;
    emuMinorMap["SE26"] = 0;
    emuMinorMap["SE27"] = 0;
    emuMinorMap["SE28"] = 0;

    /* REVERSE MAP TABLE */
    emuReverseMap[45] = "1.1";
    emuReverseMap[46] = "1.2";
    emuReverseMap[47] = "1.3";
    emuReverseMap[48] = "1.4";
    emuReverseMap[49] = "SE5";
    emuReverseMap[50] = "SE6";
    emuReverseMap[51] = "SE7";
    emuReverseMap[52] = "SE8";
    emuReverseMap[53] = "SE9";
    emuReverseMap[54] = "SE10";
    emuReverseMap[55] = "SE11";
    emuReverseMap[56] = "SE12";
    emuReverseMap[57] = "SE13";
    emuReverseMap[58] = "SE14";
    emuReverseMap[59] = "SE15";
    emuReverseMap[60] = "SE16";
    emuReverseMap[61] = "SE17";
    emuReverseMap[62] = "SE18";
    emuReverseMap[63] = "SE19";
    emuReverseMap[64] = "SE20";
    emuReverseMap[65] = "SE21";
    emuReverseMap[66] = "SE22";
    emuReverseMap[67] = "SE23";
    emuReverseMap[68] = "SE24";
    emuReverseMap[69] = "SE25";
    emuReverseMap[70] = "SE26";
    emuReverseMap[71] = "SE27";
    emuReverseMap[72] = "SE28";
  }
  #endregion
}
