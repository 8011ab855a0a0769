/*
 * Stores per-opcode frame specifications and a table that finds them by opcode value.
 * InstructionFrameSpecLookup keeps one slot per opcode value in a 256-entry array and exposes it
 * to XmlSerializer through Details. Each InstructionFrameSpec lists units that pair an action with
 * either a local variable model or a stack entry. Clone and Duplicate build new spec and unit
 * objects, so a copy taken from the table can be edited apart from the stored one.
 */
using System;
using System.Xml;


namespace RENSAREN.VALMELOR.LookingGlass
{
    [System.Xml.Serialization.XmlType(TypeName = "specifications")]
    public class InstructionFrameSpecLookup
    {
        /// <summary>
        /// One slot per possible opcode value, 0 through 255.
        /// </summary>
        private const int MAX_OC_COUNT = 256;

        private InstructionFrameSpec[] values = null;

        public InstructionFrameSpecLookup() : base()
        {
            values = new InstructionFrameSpec[MAX_OC_COUNT];
        }

        /// <summary>
        /// Bounds-checked test for a stored spec. An opcode value of 300 returns false here instead
        /// of throwing, and so does an empty slot.
        /// </summary>
        public bool ContainsKey(OpcodeValues value)
        {
            bool result = false;

            int ipos = (int)value;
            if (ipos >= 0 && ipos < MAX_OC_COUNT)
            {
                result = values[ipos] != null;
            }

            return result;
        }

        /// <summary>
        /// No bounds check: a value outside the array throws IndexOutOfRangeException and an empty
        /// slot returns null, so test with ContainsKey first.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public InstructionFrameSpec this[OpcodeValues oc]
        {
            get
            {
                return values[(int)oc];
            }
            set
            {
                values[(int)oc] = value;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "details")]
        public InstructionFrameSpec[] Details
        {
            // Builds a fresh array on every read, so changing the returned array does not change
            // the lookup. Empty slots are copied too, so the array always has 256 entries, nulls
            // included. An array, not a list: XmlSerializer adds loaded items to the list a getter
            // returns, but hands a loaded array to the setter.
            get
            {
                System.Collections.Generic.List<InstructionFrameSpec> specLookup = new System.Collections.Generic.List<InstructionFrameSpec>();
                specLookup.InsertRange(0, this.values);
                return specLookup.ToArray();
            }
            // The array takes the length of the one it is given. One shorter than 256 shrinks
            // the array, and the indexer then throws for higher opcodes while ContainsKey still
            // bounds-checks against 256.
            set
            {
                System.Collections.Generic.List<InstructionFrameSpec> specLookup = new System.Collections.Generic.List<InstructionFrameSpec>(value);
                this.values = specLookup.ToArray();
            }
        }
    }

    [System.Xml.Serialization.XmlType(TypeName = "unit")]
    public class InstructionFrameSpecUnit : ICloneable
    {
        [System.Xml.Serialization.XmlElement(ElementName = "action")]
        public InstructionFrameSpecUnitAction Action
        {
            get; set;
        }

        /// <summary>
        /// The getter prefers Variable and falls back to StackEntry. Setting a VariableModel leaves
        /// StackEntry as it was, and the reverse also holds, so the getter returns Variable
        /// whenever both are set. Null or any other type clears both.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public HasVerificationType DataUnit
        {
            get
            {
                HasVerificationType hasVerType = null;
                if (this.Variable == null)
                {
                    hasVerType = StackEntry;
                }
                else
                {
                    hasVerType = this.Variable;
                }

                return hasVerType;
            }
            set
            {
                if (value == null)
                {
                    this.Variable = null;
                    this.StackEntry = null;
                }
                else if (value is VariableModel)
                {
                    this.Variable = value as VariableModel;
                }
                else if (value is GenericStackEntry)
                {
                    this.StackEntry = value as GenericStackEntry;
                }
                else
                {
                    this.Variable = null;
                    this.StackEntry = null;
                }
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "variable")]
        public VariableModel Variable
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElement(ElementName = "entry")]
        public GenericStackEntry StackEntry
        {
            get; set;
        }

        public InstructionFrameSpecUnit Duplicate()
        {
            return (InstructionFrameSpecUnit)Clone();
        }

        /// <summary>
        /// Rebuilds the stack entry's verification model field by field and reparses its descriptor
        /// from its string form, so the copy shares neither with the source. StackEntry therefore
        /// needs a model with a non-null descriptor. The variable is copied through its own
        /// Duplicate.
        /// </summary>
        public object Clone()
        {
            InstructionFrameSpecUnit result = new InstructionFrameSpecUnit();
            result.Action = this.Action;
            if (this.StackEntry != null)
            {
                GenericStackEntry entry = new GenericStackEntry();
                VerificationTypeModel model = new VerificationTypeModel();
                VerificationTypeModel toClone = this.StackEntry.VerificationTypeModel;
                model.Category = toClone.Category;
                model.Descriptor = new BaseDescriptor(toClone.Descriptor.ToString());
                model.NewTag = toClone.NewTag;
                model.SlotType = toClone.SlotType;
                model.VariableName = toClone.VariableName;
                model.LocalSlotPosition = toClone.LocalSlotPosition;
                entry.SetVerificationTypeModel(model);

                result.StackEntry = entry;
            }
            if (this.Variable != null)
            {
                result.Variable = this.Variable.Duplicate();
            }

            return result;
        }
    }

    [System.Xml.Serialization.XmlType(TypeName = "instspec")]
    public class InstructionFrameSpec : ICloneable
    {
        /// <summary>
        /// True if any unit's action is ArgumentDependent, and false for an empty list. SpecUnits
        /// must be non-null.
        /// </summary>
        public bool ArgumentSpecific
        {
            get
            {
                bool sensitive = false;
                foreach (InstructionFrameSpecUnit unit in this.SpecUnits)
                {
                    if (unit.Action == InstructionFrameSpecUnitAction.ArgumentDependent)
                    {
                        sensitive = true;
                        break;
                    }
                }
                return sensitive;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "opcode")]
        public OpcodeValues OpcodeValue
        {
            get; set;
        }

        /// <summary>
        /// Starts as an empty list, so Clone can add to the new instance's list without creating
        /// one.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "specs")]
        public virtual System.Collections.Generic.List<InstructionFrameSpecUnit> SpecUnits
        {
            get; set;
        }= new System.Collections.Generic.List<InstructionFrameSpecUnit>();

        public InstructionFrameSpec Duplicate()
        {
            return (InstructionFrameSpec)Clone();
        }

        /// <summary>
        /// Each unit is copied through Duplicate, so the new spec holds its own unit objects in the
        /// same order.
        /// </summary>
        public object Clone()
        {
            InstructionFrameSpec result = new InstructionFrameSpec();
            result.OpcodeValue = this.OpcodeValue;
            foreach (InstructionFrameSpecUnit unit in this.SpecUnits)
            {
                result.SpecUnits.Add(unit.Duplicate());
            }

            return result;
        }
    }
}
