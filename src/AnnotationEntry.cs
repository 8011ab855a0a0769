/*
 * Models annotations and their element values as objects that XmlSerializer can write and read.
 * The ushort index fields are marked XmlIgnore, so only names, descriptors, tags and text views
 * reach the XML. AnnotationValue keeps a raw value, a one-character tag and a text view in step.
 * Setting Value infers the tag and view from the runtime type, while setting Tag or ValueView
 * re-parses the view under the current tag. AnnotationEntry holds a type descriptor and name–value
 * pairs. TypeAnnotationEntry adds a type-use target, a type path and code positions, with
 * factories for the targets outside code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENSAREN.VALMELOR.LookingGlass {
    /// <summary>
    /// One element value whose tag characters follow the class file element_value tags. Tag and
    /// view are the serialized form, and Value is derived from them by parsing. Nested annotations
    /// and arrays have no text view and are carried as child elements instead.
    /// </summary>
    public class AnnotationValue {
        /// <summary>
        /// The default 's', with a null view, makes a fresh instance a string-tagged value whose
        /// Value is null.
        /// </summary>
        private char tag = 's';
        private ushort constValueIndex = 0;
        private ushort typeNameIndex = 0;
        private AnnotationEntry annotation;
        /// <summary>
        /// Starts as an empty list, so an array-tagged value can be filled without creating the
        /// list first.
        /// </summary>
        private List<AnnotationValue> array = new List<AnnotationValue>();
        private object value;
        private string representation;

        public AnnotationValue() { }
        /// <summary>
        /// Goes through the Value setter, so the tag and view are inferred: new AnnotationValue(42)
        /// gets tag 'I' and view "42".
        /// </summary>
        public AnnotationValue(object rawvalue) {
            DefineValue(rawvalue);
        }

        public void DefineValue(object value) {
            Value = value;
        }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "tag")]
        public AnnotationValueTag Tag {
            get {
                // The enum and the tag character convert by a plain numeric cast in both
                // directions, so each enum member's value is its tag character.
                return (AnnotationValueTag)tag;
            }
            set {
                // Both this setter and the ValueView setter re-parse, so during XML reading the
                // tag and the view can arrive in either order. Whichever one is set last parses
                // the view under the final tag.
                tag = (char)value;
                ValidateTag();
                UpdateValue();
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public ushort ConstValueIndex {
            get {
                return constValueIndex;
            }
            set {
                constValueIndex = value;
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public ushort TypeNameIndex {
            get {
                return typeNameIndex;
            }
            set {
                typeNameIndex = value;
            }
        }
        [System.Xml.Serialization.XmlElement(ElementName = "Annotation")]
        public AnnotationEntry Annotation {
            get {
                return annotation;
            }
            set {
                annotation = value;
                // Setting the tag also re-runs UpdateValue against whatever view is currently
                // stored.
                Tag = AnnotationValueTag.AnnotationTag;//@
            }
        }
        [System.Xml.Serialization.XmlArray(ElementName = "Values")]
        public List<AnnotationValue> AnnotationValueArray {
            get {
                return array;
            }
            set {
                array = value;
                Tag = AnnotationValueTag.ArrayTag;
            }
        }
        [System.Xml.Serialization.XmlAttribute("view")]
        public string ValueView {
            get {
                return representation;
            }
            set {
                // The text is parsed under the tag that is current at this moment. A later change
                // of Tag parses it again.
                representation = value;
                UpdateValue();
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public object Value {
            get {
                return value;
            }
            set {
                this.value = value;
                UpdateRepresentation();
            }
        }
        /// <summary>
        /// Writes the field directly, with no validation and no re-parse, so Value and ValueView
        /// keep their old contents.
        /// </summary>
        public char TagChar {
            get {
                return tag;
            }
            set {
                tag = value;
            }
        }

        /// <summary>
        /// Rejects any character outside the thirteen tags listed, throwing NotSupportedException.
        /// </summary>
        protected void ValidateTag() {
            switch (tag) {
                case '@': //annotation
                case 'B': //byte
                case 'C': //char
                case 'D': //double
                case 'F': //float
                case 'I': //int
                case 'J': //long
                case 'S': //short
                case 'Z': //boolean
                case '[': //array
                case 'c': //class
                case 'e': //enum
                case 's': //string
                    break;
                default:
                    throw new NotSupportedException("Annotation value tag of '" + tag + "' is not supported.");
            }
        }

        /// <summary>
        /// A null view yields a null value. The '@' and '[' tags have no text form, so they fall to
        /// the default case and leave the value untouched. Only a FormatException is caught here.
        /// Out-of-range numbers raise OverflowException, which reaches the caller.
        /// </summary>
        protected void UpdateValue() {
            try {
                if (representation == null) {
                    value = null;
                } else {
                    switch (Tag) {
                        case AnnotationValueTag.BooleanTag:
                            // Lowercasing makes "YES" match "yes" and give true. The "True" and
                            // "False" text written by bool.ToString matches none of the cases and
                            // goes to bool.Parse.
                            switch (representation.ToLower()) {
                                case "1": value = true; break;
                                case "0": value = false; break;
                                case "yes": value = true; break;
                                case "no": value = false; break;
                                default:
                                    value = bool.Parse(representation); break;
                            }
                            break;
                        // Example: "-5" parses as the sbyte -5. "200" is outside sbyte, so it
                        // becomes the byte 200.
                        case AnnotationValueTag.ByteTag:
                            // A view above sbyte's range was written from an unsigned byte.
                            value = sbyte.TryParse(representation, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out sbyte signedByte) ? signedByte : byte.Parse(representation, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case AnnotationValueTag.CharTag:
                            // char.Parse needs exactly one character, so "" or "ab" raise a
                            // FormatException that is handled below.
                            value = char.Parse(representation);
                            break;
                        case AnnotationValueTag.DoubleTag:
                            value = double.Parse(representation, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case AnnotationValueTag.FloatTag:
                            value = float.Parse(representation, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case AnnotationValueTag.IntegerTag:
                            value = int.Parse(representation, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case AnnotationValueTag.LongTag:
                            // Reads the hexadecimal text written by UpdateRepresentation, so
                            // "0000001A" gives 26. A "0x" prefix or a sign is not accepted.
                            value = long.Parse(representation, System.Globalization.NumberStyles.HexNumber);
                            break;
                        // Example: "40000" is outside short and becomes the ushort 40000, while
                        // "-3" stays a short.
                        case AnnotationValueTag.ShortTag:
                            // A view above short's range was written from an unsigned short.
                            value = short.TryParse(representation, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out short signedShort) ? signedShort : ushort.Parse(representation, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case AnnotationValueTag.ClassTag:
                            value = new ClassId(representation);
                            break;
                        case AnnotationValueTag.EnumTag: {
                                var t = new EnumId();
                                t.Parse(representation);
                                value = t;
                            }
                            break;
                        case AnnotationValueTag.StringTag:
                            value = representation;
                            break;
                        default:
                            break;
                    }
                }
            } catch (FormatException fe) {
                // On a parse failure only the value is cleared. The tag and view stay as they
                // were, and the details go to standard error.
                value = null;
                Console.Error.WriteLine("Failure to set the internal raw value from representation due to FormatException: " + fe.Message);
                Console.Error.WriteLine("Tag           : " + Tag.ToString());
                Console.Error.WriteLine("Representation: \"" + representation + "\"");
            }
        }
        /// <summary>
        /// Picks the tag from the value's runtime type, and the first check that matches wins. A
        /// type not listed, such as decimal, leaves the tag and view unchanged.
        /// </summary>
        protected void UpdateRepresentation() {
            // Null is stored as an empty string view. Reading it back under tag 's' gives ""
            // rather than null.
            if (value == null) { tag = 's'; representation = ""; return; }

            // A byte keeps its unsigned text, so 200 becomes "200". UpdateValue reads that back as
            // a byte because it is outside sbyte's range.
            if (value is byte) { tag = 'B'; representation = value.ToString(); }
            if (value is sbyte) {
                tag = 'B';
                representation = ((sbyte)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
                return;
            }
            if (value is bool) { tag = 'Z'; representation = value.ToString(); return; }
            if (value is char) { tag = 'C'; representation = value.ToString(); return; }

            // The ushort 40000 is written as "40000", which UpdateValue restores as a ushort.
            if (value is ushort) { tag = 'S'; representation = value.ToString(); return; }
            if (value is short) { tag = 'S'; representation = ((short)value).ToString(System.Globalization.CultureInfo.InvariantCulture); return; }

            if (value is int) { tag = 'I'; representation = ((int)value).ToString(System.Globalization.CultureInfo.InvariantCulture); return; }
            if (value is float) { tag = 'F'; representation = ((float)value).ToString(System.Globalization.CultureInfo.InvariantCulture); return; }
            // The "X8" format pads to at least eight uppercase hex digits: 26L gives "0000001A". A
            // negative long gives sixteen digits, so -1L gives "FFFFFFFFFFFFFFFF", which the hex
            // parse reads back as -1.
            if (value is long) { tag = 'J'; representation = ((long)value).ToString("X8"); return; }
            if (value is double) { tag = 'D'; representation = ((double)value).ToString(System.Globalization.CultureInfo.InvariantCulture); return; }

            if (value is string) { tag = 's'; representation = value.ToString(); return; }

            if (value is ClassId) {
                var v = value as ClassId;
                tag = 'c';
                representation = v.FullClassName;
                return;
            }
            // Lists and nested entries are stored through their own properties and their view is
            // set to null, so the XML carries them as child elements rather than as text.
            if (value is List<AnnotationValue>) { tag = '['; AnnotationValueArray = value as List<AnnotationValue>; representation = null; return; }
            if (value is AnnotationEntry) { tag = '@'; Annotation = value as AnnotationEntry; representation = null; return; }
            if (value is EnumId) {
                var v = value as EnumId;
                tag = 'e';
                representation = v.ToString();
                return;
            }
        }
    }
    /// <summary>
    /// A named element of an annotation, paired with its value. The name goes to the XML, while
    /// NameIndex does not.
    /// </summary>
    public class AnnotationEntryElementValuePair {
        public AnnotationEntryElementValuePair() { }
        public AnnotationEntryElementValuePair(string name, object value)
        {
            // DefineValue infers the tag from the raw value, so a string gives 's' and an int
            // gives 'I'.
            var v = new AnnotationValue();
            this.name = name;
            v.DefineValue(value);
            this.value = v;
        }
        private ushort nameIndex = 0;
        private string name;
        private AnnotationValue value;

        [System.Xml.Serialization.XmlIgnore]
        public ushort NameIndex {
            get {
                return nameIndex;
            }
            set {
                nameIndex = value;
            }
        }
        [System.Xml.Serialization.XmlElement(ElementName = "Value")]
        public AnnotationValue Value {
            get {
                return value;
            }
            set {
                this.value = value;
            }
        }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "name")]
        public string Name {
            get {
                return name;
            }
            set {
                name = value;
            }
        }
    }

    /// <summary>A range of code, between two instruction labels, in which a local variable's slot holds an annotated type.</summary>
    public class TypeAnnotationLocalRange {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "startLabel")]
        public string StartLabel { get; set; }
        /// <summary>The label of the instruction after the range; none when the range runs to the end of the code.</summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "endLabel")]
        public string EndLabel { get; set; }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "index")]
        public int Index { get; set; }
    }

    /// <summary>
    /// One step of a type path. ArgumentIndex is a byte, so its range is 0 to 255.
    /// </summary>
    public class TypePathStep {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "kind")]
        public TypePathKind Kind { get; set; }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "argumentIndex")]
        public byte ArgumentIndex { get; set; }
    }
    
    /// <summary>
    /// One annotation: a type descriptor, a visibility flag and its element–value pairs. TypeIndex
    /// and Position are left out of the XML.
    /// </summary>
    public class AnnotationEntry {
        private ushort typeIndex = 0;
        private string typeDescriptor;
        private ushort position;

        [System.Xml.Serialization.XmlAttribute(AttributeName = "visible")]
        public bool Visible { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public ushort TypeIndex {
            get {
                return typeIndex;
            }
            set {
                typeIndex = value;
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public ushort NumElementValues {
            get {
                // Counted from Pairs on each read, so Pairs must not be null at that point. The
                // cast is unchecked, so 65536 pairs would read as 0.
                return (ushort)pairs.Count;
            }
        }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "descriptor")]
        public string TypeDescriptor {
            get {
                return typeDescriptor;
            }
            set {
                typeDescriptor = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public ushort Position{
            get {
                return position;
            }
            set {
                position = value;
            }
        }

        [System.Xml.Serialization.XmlArray(ElementName = "Pairs")]
        public List<AnnotationEntryElementValuePair> Pairs {
            get {
                return pairs;
            }
            set {
                pairs = value;
            }
        }

        private List<AnnotationEntryElementValuePair> pairs = new List<AnnotationEntryElementValuePair>();
    }

    /// <summary>
    /// An annotation on a use of a type. Which of the extra fields matter depends on Target.
    /// </summary>
    public class TypeAnnotationEntry : AnnotationEntry {
        public TypeAnnotationEntry() { }

        /// <summary>
        /// Each factory sets only the target, descriptor and visibility, plus the hint or supertype
        /// index where shown. TypePath and LocalRanges stay empty, and the int indexes stay 0.
        /// </summary>
        public static TypeAnnotationEntry ForFieldType(string typeDescriptor, bool visible) {
            return new TypeAnnotationEntry {
                Target = TypeUseTarget.FieldType,
                TypeDescriptor = typeDescriptor,
                Visible = visible
            };
        }
        public static TypeAnnotationEntry ForReturnType(string typeDescriptor, bool visible) {
            return new TypeAnnotationEntry {
                Target = TypeUseTarget.MethodReturnType,
                TypeDescriptor = typeDescriptor,
                Visible = visible
            };
        }
        public static TypeAnnotationEntry ForReceiverType(string typeDescriptor, bool visible) {
            return new TypeAnnotationEntry {
                Target = TypeUseTarget.MethodReceiverType,
                TypeDescriptor = typeDescriptor,
                Visible = visible
            };
        }
        public static TypeAnnotationEntry ForParameter(string typeDescriptor, bool visible) {
            return new TypeAnnotationEntry {
                Target = TypeUseTarget.MethodFormalParameter,
                TypeDescriptor = typeDescriptor,
                Visible = visible
            };
        }
        /// <summary>
        /// The thrown class is kept by name in TargetReferenceHint, not by index.
        /// </summary>
        public static TypeAnnotationEntry ForThrows(string throwsClassName, string typeDescriptor, bool visible) {
            return new TypeAnnotationEntry {
                Target = TypeUseTarget.ThrowsType,
                TargetReferenceHint = throwsClassName,
                TypeDescriptor = typeDescriptor,
                Visible = visible
            };
        }
        /// <summary>
        /// SupertypeIndex 65535 stands for the superclass.
        /// </summary>
        public static TypeAnnotationEntry ForClassExtends(string typeDescriptor, bool visible) {
            return new TypeAnnotationEntry {
                Target = TypeUseTarget.ClassExtends,
                SupertypeIndex = 65535,
                TypeDescriptor = typeDescriptor,
                Visible = visible
            };
        }
        /// <summary>
        /// Uses the same ClassExtends target as the superclass factory, but SupertypeIndex stays 0
        /// here. The interface is recorded only by name in TargetReferenceHint.
        /// </summary>
        public static TypeAnnotationEntry ForImplements(string interfaceName, string typeDescriptor, bool visible) {
            return new TypeAnnotationEntry {
                Target = TypeUseTarget.ClassExtends,
                TargetReferenceHint = interfaceName,
                TypeDescriptor = typeDescriptor,
                Visible = visible
            };
        }


        private List<TypePathStep> typePath = new List<TypePathStep>();

        [System.Xml.Serialization.XmlAttribute(AttributeName = "target")]
        public TypeUseTarget Target { get; set; }
        [System.Xml.Serialization.XmlArray(ElementName = "TypePath")]
        public List<TypePathStep> TypePath {
            get {
                return typePath;
            }
            set {
                // A null assignment is replaced by an empty list, so TypePath is never null when
                // read.
                typePath = (value != null) ? value : new List<TypePathStep>();
            }
        }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "typeParameterIndex")]
        public int TypeParameterIndex { get; set; }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "boundIndex")]
        public int BoundIndex { get; set; }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "supertypeIndex")]
        public int SupertypeIndex { get; set; }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "targetReferenceHint")]
        public string TargetReferenceHint { get; set; }
        /// <summary>
        /// Code targets: the label of the instruction (instanceof, new, a reference or call, a
        /// cast), the type argument index of a cast or call, and the ranges of a local variable.
        /// A catch target keeps its exception table index in TypeParameterIndex.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "instructionLabel")]
        public string InstructionLabel { get; set; }
        [System.Xml.Serialization.XmlAttribute(AttributeName = "typeArgumentIndex")]
        public int TypeArgumentIndex { get; set; }
        [System.Xml.Serialization.XmlArray(ElementName = "LocalRanges")]
        public List<TypeAnnotationLocalRange> LocalRanges { get; set; } = new List<TypeAnnotationLocalRange>();
    }
}
