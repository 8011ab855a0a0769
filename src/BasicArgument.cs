/*
 * Describes one instruction operand (a class, field, method, variable, constant or label) for
 * emission and for XML. ClassName, ConstantValue, IntegerValue, VariableNumber and LabelValue all
 * read and write the single private value field. Setting any of them replaces what another stored,
 * and each getter returns the field only when its type fits. ArgumentFrom and GetVariableModel
 * convert to and from VariableModel. CodeTemplate builds these arguments from raw data and uses
 * them to replace the template-marked arguments of its instructions.
 */
namespace RENSAREN.VALMELOR.LookingGlass;

using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

public class BasicArgument : IEmissionArgument
{
    /// <summary>
    /// Backs the Class property too, so SpecifyClassFlag, the Class setter and a non-blank
    /// ClassName all flip the same flag that ToString and the ClassName getter check.
    /// </summary>
    private bool isclass;
    /// <summary>
    /// Shared by every value-style property; for a class argument it holds the class name, which is
    /// why ConstantValue also returns that name.
    /// </summary>
    private object value;

    public BasicArgument()
    {
        // A position of -1 makes IsTemplate false, so CodeTemplate.AddArgumentsArray never
        // replaces an argument built here, including the ones AddData creates.
        TemplatePosition = -1;
        this.MethodHandleKind = MethodHandleKind.REF_invokeStatic;
    }
    /// <summary>
    /// Copies the model's Id into the shared value as the slot number and marks the argument a variable.
    /// </summary>
    public static BasicArgument ArgumentFrom(VariableModel vm)
    {
        BasicArgument instance = new BasicArgument();
        instance.VariableNamePart = vm.Name;
        instance.VariableNumber = vm.Id;
        instance.Variable = true;
        instance.VariableDescriptor = vm.Descripter;
        instance.VariableSignature = vm.Signature;
        instance.VariableScope = vm.Scope;
        return instance;
    }
    /// <summary>
    /// Sets only the flag and leaves value alone, unlike the ClassName setter, which stores the
    /// name as well.
    /// </summary>
    public void SpecifyClassFlag(bool isclass)
    {
        this.isclass = isclass;
    }

    private string methodDescriptor;

    public void SetMethodDescriptor(string methodDescriptor)
    {
        this.methodDescriptor = methodDescriptor;
    }

    public VariableModel GetVariableModel()
    {
        // Id comes back through VariableNumber, so it reads 0 if a later ClassName, ConstantValue
        // or LabelValue write replaced the slot number.
        if (!Variable) {
            throw new InvalidOperationException("This argument is not a variable type.");
        } else {
            return new VariableModel {Name = VariableNamePart, Id = VariableNumber, Descripter = VariableDescriptor, Signature = VariableSignature, Scope = VariableScope};
        }
    }

    // IEmissionArgument Implementation... PLUS XML Serialization Details...

    public override string ToString()
    {
        // A separator space is appended after each part whenever anything is already written, so
        // empty parts still add spaces; a class-only argument "java/lang/String" prints as "Class:
        // java/lang/String" followed by five spaces.
        StringBuilder sb = new StringBuilder();
        if (isclass) {
            sb.Append("Class: ");
            sb.Append(ClassName);
        }

        if (Variable) {
            sb.Append("Variable: ");
            sb.Append(VariableNamePart);
        }
        if (sb.Length > 0) {
            sb.Append(' ');
        }
        if (FieldDescriptorPart != null) {
            sb.Append(FieldDescriptorPart);
        }
        if (VariableDescriptor != null) {
            if (sb.Length > 0) {
                sb.Append(' ');
            }
            sb.Append(VariableDescriptor);
        }
        if (sb.Length > 0) {
            sb.Append(' ');
        }
        if (FieldNamePart != null) {
            sb.Append(FieldNamePart);
        }
        if (sb.Length > 0) {
            sb.Append(' ');
        }
        if (MethodDescriptorPart != null) {
            sb.Append(MethodDescriptorPart);
        }
        if (sb.Length > 0) {
            sb.Append(' ');
        }
        if (MethodNamePart != null) {
            sb.Append(MethodNamePart);
        }
        if (sb.Length > 0) {
            sb.Append(' ');
        }
       // A string is wrapped in double quotes and a char in single quotes; 1.5 as a double prints
       // 1.5D, 7 as a long prints 7L, an int gets no suffix, and any other type (float included)
       // gets neither quote nor suffix.
       if (ConstantValue != null) {
            if (ConstantValue is string)
                sb.Append('"');
            else if (ConstantValue is char)
                sb.Append('\'');
            sb.Append(ConstantValue);
            if (ConstantValue is double)
                sb.Append('D');
            else if (ConstantValue is Int64)
                sb.Append('L');
            else if (ConstantValue is Int32) {}
            else {
                // This branch closes the quote, and only a string or char reaches it with a quote
                // to close.
                if (ConstantValue is string)
                    sb.Append('"');
                else if (ConstantValue is char)
                    sb.Append('\'');
            }
        }
        return sb.ToString();
    }

    [XmlAttribute(AttributeName = "variable_name_part")]
    public string VariableNamePart { get; set; } = "unknown";

    [XmlAttribute(AttributeName = "class_arg")]
    public bool Class { get { return isclass; } set { isclass = value; } }

    [XmlAttribute(AttributeName = "variable_arg")]
    public bool Variable { get; set; }

    [XmlAttribute(AttributeName = "field_desc")]
    public string FieldDescriptorPart { get; set; }


    /// <summary>
    /// Kept out of XML as its own attribute, but the name still reaches XML through the Constant
    /// element, because ConstantValue returns the same field and class_arg restores the flag.
    /// </summary>
    [XmlIgnore()]
    public string ClassName
    {
        get
        {
            // A string stored as a constant or label reads as null here unless the class flag is
            // set.
            if (isclass) {
                return value as string;
            }
            else {
                return null;
            }
        }
        set
        {
            // A null or blank name still overwrites value but leaves isclass as it was; it never
            // clears the flag.
            if (!String.IsNullOrWhiteSpace(value))
                isclass = true;
            this.value = value;
        }
    }

    [XmlAttribute(AttributeName = "method_name")]
    public string MethodNamePart { get; set; }

    [XmlAttribute(AttributeName = "field_name")]
    public string FieldNamePart { get; set; }

    [XmlAttribute(AttributeName = "method_desc")]
    public string MethodDescriptorPart { get { return methodDescriptor; } set { methodDescriptor = value; } }

    [XmlAttribute(AttributeName = "key_value")]
    public int KeyValue { get; set; }

    [XmlElement(ElementName = "Constant")]
    public Object ConstantValue { get { return value; } set { this.value = Foundation.BCEUtils.JavaNaN(value); } }

    [XmlIgnore()]
    public Int32 IntegerValue
    {
        get
        {
            // Any non-Int32 content, such as a class name or a long constant, reads as 0.
            if (value is Int32)
                return (Int32)value;
            else
                return 0;
        }
        set { this.value = value; }
    }

    [XmlIgnore()]
    public Int32 VariableNumber
    {
        get
        {
            if (value is Int32)
                return (Int32)value;
            else
                return 0;
        }
        set { this.value = value; }
    }

    /// <summary>
    /// Any string in value reads as a label, including a class name or a string constant.
    /// </summary>
    [XmlIgnore()]
    public String LabelValue { get { return value as String; } set { this.value = value; } }

    [XmlAttribute(AttributeName = "method_handle_kind")]
    public MethodHandleKind MethodHandleKind { get; set; }

    [XmlAttribute(AttributeName = "dynamic_name")]
    public string DynamicName { get; set; }

    [XmlAttribute(AttributeName = "dynamic_desc")]
    public string DynamicDescriptor { get; set; }
    // 'template' stuff
    [XmlAttribute(AttributeName = "template_pos")]
    public int TemplatePosition { get; set; }

    [XmlIgnore()]
    public bool IsTemplate { get { return TemplatePosition >= 0; } }

    [XmlAttribute(AttributeName = "variable_scope")]
    public int VariableScope { get; set; }
    /// <summary>
    /// Ignored by XML along with VariableSignature, so neither survives a serialize round trip,
    /// although ToString prints the descriptor.
    /// </summary>
    [XmlIgnore()]
    public BaseDescriptor VariableDescriptor { get; set; }
    [XmlIgnore()]
    public VariableSignature VariableSignature { get; set; }
}
