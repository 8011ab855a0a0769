/*
 * Describes the verification type of one stack or local slot: a category, a descriptor, a slot
 * kind, a slot position and a name. It converts both ways with VariableModel, copying the name,
 * kind, slot and descriptor, and renders itself for stack map output.
 */
using System;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public class VerificationTypeModel
    {
        /// <summary>
        /// -1 until a slot is known. Copied to and from VariableModel.Id.
        /// </summary>
        public int LocalSlotPosition { get; set; } = -1;

        private VerificationCategory category = VerificationCategory.NA;
        public VerificationTypeModel()
        { }

        public VerificationTypeModel(VerificationCategory category, VariableModel variableModel)
        {
            this.category = category;
            this.VariableModel = variableModel;
        }

        public override string ToString()
        {
            StringBuilder return_obj = new StringBuilder();
            // Categories other than the three object-like ones print their own name. Object,
            // Uninitialized and UninitializedThis need Descriptor set. They print "array " plus
            // the descriptor for an array, or otherwise an optional uninitialized prefix and the
            // class found from the descriptor.
            if (this.Category != VerificationCategory.Object && this.Category != VerificationCategory.Uninitialized
                && this.Category != VerificationCategory.UninitializedThis)
            {
                return_obj.Append(this.Category);
            }
            else if (this.Descriptor.Dimensions > 0)
            {
                return_obj.Append("array ");
                return_obj.Append(this.Descriptor);
            }
            else
            {
                if (this.Category == VerificationCategory.Uninitialized)
                {
                    return_obj.Append("uninitialized ");
                }
                if (this.Category == VerificationCategory.UninitializedThis)
                {
                    return_obj.Append("uninitialized this ");
                }
                return_obj.Append(GlassUtils.FindClassFromDescriptor(this.Descriptor.ToString()));
            }
            return return_obj.ToString();
        }

        /// <summary>
        /// Arrays use the full descriptor as the id; other types use only the class name.
        /// </summary>
        public string StorageClassId
        {
            get
            {
                string return_obj = null;
                if (this.Descriptor.Dimensions == 0)
                {
                    return_obj = this.Descriptor.ClassName;
                }
                else
                {
                    return_obj = this.Descriptor.ToString();
                }
                return return_obj;
            }
        }

        public BaseDescriptor Descriptor { get; set; }

        private String variableName;
        /// <summary>
        /// Shared by every instance, so generated names are numbered in the order their first reads
        /// happen across the program: synthetic_name_0, synthetic_name_1 and so on. Once generated,
        /// a name is kept.
        /// </summary>
        private static int syntheticVariableNameCounter = 0;
        public string VariableName
        {
            get
            {
                if (variableName == null)
                {
                    variableName = "synthetic_name_" + VerificationTypeModel.syntheticVariableNameCounter;
                    VerificationTypeModel.syntheticVariableNameCounter = VerificationTypeModel.syntheticVariableNameCounter + 1;
                }
                return variableName;
            }
            set { variableName = value; }
        }

        private VariableType vtype = VariableType.Local;
        public VariableType SlotType
        {
            get { return vtype; }
            set { vtype = value; }
        }

        public VerificationCategory Category
        {
            get { return category; }
            set { category = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public VariableModel VariableModel
        {
            // Builds a new VariableModel on each read from the raw name field, so no synthetic
            // name is generated here and the name can be null. An Unknown slot type is written to
            // the internal field because the VariableType setter rejects it.
            get
            {
                VariableModel return_obj = new VariableModel();
                return_obj.Name = this.variableName;
                if (this.SlotType == VariableType.Unknown)
                {
                    return_obj.variableType = this.SlotType;
                }
                else
                {
                    return_obj.VariableType = this.SlotType;
                }
                return_obj.Id = this.LocalSlotPosition;
                return_obj.Descripter = this.Descriptor;
                return return_obj;
            }
            set
            {
                // The descriptor object is shared, not copied. A null Name leaves variableName
                // null, so a later read of VariableName generates a synthetic name.
                this.VariableName = value.Name;
                this.SlotType = value.VariableType;
                this.LocalSlotPosition = value.Id;
                this.Descriptor = value.Descripter;
            }
        }

        private Instruction newtag;
        public Instruction NewTag
        {
            get { return this.newtag; }
            set { this.newtag = value; }
        }
    }
}
