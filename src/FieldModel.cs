/*
 * Models a class field. On top of Entity's name and modifiers, it keeps a type descriptor, an
 * optional generic signature, an optional initial value and field-only modifier bits. The
 * descriptor and the Class property are two views of one type: writing either property updates the
 * other, and Class is resolved lazily and cached. Assigning a constant, as XML does, decodes it
 * through FieldConst.Data and runs SetAssignment, which stores the value, sets Class (and so the
 * descriptor) and marks the field assigned. ToString and SourceView render the field as a
 * source-like declaration.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass
{
    [XmlType(TypeName = "Field")]
    public class FieldModel : Entity
    {
        /// <summary>
        /// FieldSignature must be non-null, because Signature and SourceView read it directly.
        /// </summary>
        public FieldModel()
        {
            this.FieldType = true;
            this.FieldSignature = new FieldSignature();
        }

        private object assignment;
        [XmlIgnore]
        public object Assignment
        {
            get { return assignment; }
            set { assignment = value; }
        }

        /// <summary>
        /// Setting Class here also rewrites the descriptor through the Class setter, so after an
        /// assignment the descriptor follows the value's type.
        /// </summary>
        public void SetAssignment(object assignment, Class type)
        {
            this.assignment = assignment;
            this.Class = type;
            this.Assigned = true;
        }

        /// <summary>
        /// Maps the value's runtime type to a type constant, with signed and unsigned pairs sharing
        /// one: byte and sbyte both give ByteType, and uint gives IntegerType. A null or any other
        /// type only stores the value, leaving Class, the descriptor and Assigned unchanged.
        /// </summary>
        public void SetAssignment(object assignment)
        {
            if (assignment is sbyte)
            {
                this.SetAssignment(assignment, global::RENSAREN.VALMELOR.LookingGlass.Class.ByteType);
            }
            else if (assignment is byte)
            {
                this.SetAssignment(assignment, global::RENSAREN.VALMELOR.LookingGlass.Class.ByteType);
            }
            else if (assignment is short)
            {
                this.SetAssignment(assignment, global::RENSAREN.VALMELOR.LookingGlass.Class.ShortType);
            }
            else if (assignment is ushort)
            {
                this.SetAssignment(assignment, global::RENSAREN.VALMELOR.LookingGlass.Class.ShortType);
            }
            else if (assignment is int)
            {
                this.SetAssignment(assignment, global::RENSAREN.VALMELOR.LookingGlass.Class.IntegerType);
            }
            else if (assignment is uint)
            {
                this.SetAssignment(assignment, global::RENSAREN.VALMELOR.LookingGlass.Class.IntegerType);
            }
            else if (assignment is long)
            {
                this.SetAssignment(assignment, global::RENSAREN.VALMELOR.LookingGlass.Class.LongType);
            }
            else if (assignment is ulong)
            {
                this.SetAssignment(assignment, global::RENSAREN.VALMELOR.LookingGlass.Class.LongType);
            }
            else if (assignment is float)
            {
                this.SetAssignment(assignment, global::RENSAREN.VALMELOR.LookingGlass.Class.FloatType);
            }
            else if (assignment is double)
            {
                this.SetAssignment(assignment, global::RENSAREN.VALMELOR.LookingGlass.Class.DoubleType);
            }
            else if (assignment is char)
            {
                this.SetAssignment(assignment, global::RENSAREN.VALMELOR.LookingGlass.Class.CharacterType);
            }
            else if (assignment is bool)
            {
                this.SetAssignment(assignment, global::RENSAREN.VALMELOR.LookingGlass.Class.BooleanType);
            }
            else if (assignment is System.String)
            {
                this.SetAssignment(assignment, Class.ForName("java.lang.String"));
            }
            else
            {
                this.assignment = assignment;
            }
        }

        /// <summary>
        /// The typed overloads skip the runtime type test. Each boxes its value and goes straight
        /// to the two-argument form.
        /// </summary>
        public void SetAssignment(byte assignment)
        {
            this.SetAssignment(assignment, Class.ByteType);
        }

        public void SetAssignment(sbyte assignment)
        {
            this.SetAssignment(assignment, Class.ByteType);
        }

        public void SetAssignment(char assignment)
        {
            this.SetAssignment(assignment, Class.CharacterType);
        }

        public void SetAssignment(double assignment)
        {
            this.SetAssignment(assignment, Class.DoubleType);
        }

        public void SetAssignment(float assignment)
        {
            this.SetAssignment(assignment, Class.FloatType);
        }

        public void SetAssignment(int assignment)
        {
            this.SetAssignment(assignment, Class.IntegerType);
        }

        public void SetAssignment(uint assignment)
        {
            this.SetAssignment(assignment, Class.IntegerType);
        }

        public void SetAssignment(long assignment)
        {
            this.SetAssignment(assignment, Class.LongType);
        }

        public void SetAssignment(ulong assignment)
        {
            this.SetAssignment(assignment, Class.LongType);
        }

        public void SetAssignment(short assignment)
        {
            this.SetAssignment(assignment, Class.ShortType);
        }

        public void SetAssignment(ushort assignment)
        {
            this.SetAssignment(assignment, Class.ShortType);
        }

        public void SetAssignment(bool assignment)
        {
            this.SetAssignment(assignment, Class.BooleanType);
        }

        public object GetAssignment()
        {
            return assignment;
        }

        /// <summary>
        /// Defaults to "I". Setting it clears the cached Class, so the next read of Class resolves
        /// the new descriptor.
        /// </summary>
        private string descriptor = "I";
        [XmlAttribute(AttributeName = "descriptor")]
        public string Descriptor
        {
            get { return descriptor; }
            set { descriptor = value; type = null; }
        }

        /// <summary>
        /// Signature reads and writes this object's Representation, so replacing the object changes
        /// what Signature returns.
        /// </summary>
        [XmlIgnore]
        public FieldSignature FieldSignature { get; set; }

        [XmlAttribute(AttributeName = "signature")]
        public string Signature
        {
            get { return FieldSignature.Representation; }
            set { FieldSignature.Representation = value; }
        }

        [XmlAttribute(AttributeName = "deprecated")]
        public bool Deprecated { get; set; }


        private bool assigned;
        [XmlAttribute(AttributeName = "assigned")]
        public bool Assigned
        {
            get { return assigned; }
            set { assigned = value; }
        }


        /// <summary>
        /// addSep starts from whether the base wrote anything, so a separator goes before volatile
        /// only when a word is already there. With public and volatile set and "," the result is
        /// "public,volatile". With only transient it is "transient".
        /// </summary>
        public override string RenderModifiersString(string sepStr)
        {
            StringBuilder buf = new StringBuilder(base.RenderModifiersString(sepStr));
            bool addSep = buf.Length > 0;
            if (Volatile)
            {
                if (addSep)
                {
                    buf.Append(sepStr);
                }
                buf.Append("volatile");
                addSep = true;
            }
            if (Transient)
            {
                if (addSep)
                {
                    buf.Append(sepStr);
                }
                buf.Append("transient");
                addSep = true;
            }
            return buf.ToString();
        }

        /// <summary>
        /// Appends an initializer only when Assigned is true, choosing a suffix or quotes from
        /// Class. A long value 5 gives " = 5L;", a char 'a' gives " = 'a';", and a string is placed
        /// between double quotes as it is. Float, int and other values are written bare.
        /// </summary>
        public override string ToString()
        {
            StringBuilder return_obj = new StringBuilder();
            return_obj.Append(this.SourceView);
            if (Assigned == true)
            {
                return_obj.Append(" = ");
                if (this.Class.Name.Equals("java.lang.String"))
                {
                    return_obj.Append("\"");
                    return_obj.Append(this.GetAssignment());
                    return_obj.Append("\"");
                }
                else if (this.Class.Equals(Class.DoubleType))
                {
                    return_obj.Append(this.GetAssignment());
                    return_obj.Append("D");
                }
                else if (this.Class.Equals(Class.LongType))
                {
                    return_obj.Append(this.GetAssignment());
                    return_obj.Append("L");
                }
                else if (this.Class.Equals(Class.CharacterType))
                {
                    return_obj.Append("'");
                    return_obj.Append(this.GetAssignment());
                    return_obj.Append("'");
                }
                else
                {
                    return_obj.Append(this.GetAssignment());
                }
            }
            return_obj.Append(";");
            return return_obj.ToString();
        }

        private FieldConst constantValue;
        [XmlElement(ElementName = "constant")]
        public FieldConst ConstantValue
        {
            get { return constantValue; }
            // Assigning also pushes the decoded Data into the field's assignment and type. A null
            // value fails on value.Data. A byte, char, short or boolean constant is stored as an
            // int, so a descriptor already given for one of those (as XML gives it) is kept.
            set
            {
                // Read before SetAssignment, because SetAssignment changes the descriptor through
                // the Class setter. For example, a declared "Z" with a stored Integer 1 gets
                // IntegerType from the int, and the check below puts "Z" back. The length check
                // keeps a multi-character descriptor out of the "BCSZ" substring test.
                string declared = this.descriptor;
                constantValue = value;
                this.SetAssignment(value.Data);
                if (value.StorageType == FieldConstantStorageType.Integer && declared.Length == 1 && "BCSZ".Contains(declared))
                {
                    this.descriptor = declared;
                }
            }
        }

        private Class type;
        [XmlIgnore]
        public Class Class
        {
            // Resolves the type from the descriptor on first read and caches it until the
            // descriptor changes.
            get
            {
                Class return_obj = type;
                if (return_obj == null)
                {
                    return_obj = GlassUtils.FindClassFromDescriptor(this.descriptor);
                    type = return_obj;
                }
                return return_obj;
            }

            set
            {
                // The type is stored before the descriptor is generated from it, so the cache and
                // the descriptor change together.
                this.type = value;
                this.descriptor = GlassUtils.GenDescriptor(type);
            }
        }

        /// <summary>
        /// Type and Dimension are computed from the descriptor on every read and are not cached.
        /// </summary>
        [XmlIgnore]
        public string Type
        {
            get { return GlassUtils.FindType(this.descriptor); }
        }

        [XmlIgnore]
        public int Dimension
        {
            get { return GlassUtils.FindDimension(this.descriptor); }
        }

        [XmlAttribute(AttributeName = "volatile")]
        public bool Volatile
        {
            get { return RuntimeModifier.IsVolatile(this.modifiers); }
            set { this.SetModifier(value, RuntimeModifier.VOLATILE); }
        }

        [XmlAttribute(AttributeName = "transient")]
        public bool Transient
        {
            get { return RuntimeModifier.IsTransient(this.modifiers); }
            set { this.SetModifier(value, RuntimeModifier.TRANSIENT); }
        }

        [XmlAttribute(AttributeName = "enum")]
        public bool Enum
        {
            get { return RuntimeModifier.IsEnum(this.modifiers); }
            // Enum is bit 0x4000, set on enum constants.
            set { this.SetModifier(value, RuntimeModifier.ENUM); }
        }

        /// <summary>
        /// Joins modifiers, type and name with single spaces. The type text comes from the generic
        /// signature when it is active and from the descriptor otherwise. With no modifier bits the
        /// result begins with a space. Setting the property hands the text to
        /// SourceViewModelSignatureParser, which fills this field.
        /// </summary>
        [XmlIgnore]
        public string SourceView
        {
            get
            {
                StringBuilder return_obj = new StringBuilder();
                return_obj.Append(this.RenderModifiersString(" "));
                return_obj.Append(" ");
                if (FieldSignature.Active)
                {
                    return_obj.Append(FieldSignature.SourceView);
                }
                else
                {
                    return_obj.Append(GlassUtils.FindFieldSourceView(this.descriptor));
                }
                return_obj.Append(" ");
                return_obj.Append(this.Name);
                return return_obj.ToString();
            }

            set { SourceViewModelSignatureParser.ParseFieldSourceView(value, this); }
        }

        /// <summary>
        /// Settable only from within this assembly.
        /// </summary>
        [XmlIgnore]
        public ClassModel ContainingClassModel { get; internal set; }
    }
}
