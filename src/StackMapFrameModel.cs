/*
 * Holds one stack map frame: its frame type plus ordered lists of verification types for the local
 * slots and the operand stack entries. Entries are built from variables, either with a category
 * worked out from the variable or with one the caller supplies, and are appended in call order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public class StackMapFrameModel
    {
        private FrameTagType frameType;

        /// <summary>
        /// Each read of VariableModel.VerificationTypeModel builds a new entry, whose category
        /// comes from GlassUtils.DetermineCategory.
        /// </summary>
        public void AddLocal(VariableModel variableModel)
        {
            this.Locals.Add(variableModel.VerificationTypeModel);
        }

        /// <summary>
        /// Uses the caller's category instead of the one the variable would yield.
        /// </summary>
        public void AddLocal(VerificationCategory category, VariableModel variableModel)
        {
            VerificationTypeModel record = new VerificationTypeModel(category, variableModel);
            this.Locals.Add(record);
        }

        public void AddStack(VariableModel variableModel)
        {
            this.Stack.Add(variableModel.VerificationTypeModel);
        }

        public void AddStack(VerificationCategory category, VariableModel variableModel)
        {
            VerificationTypeModel record = new VerificationTypeModel(category, variableModel);
            this.Stack.Add(record);
        }

        /// <summary>
        /// Produces "TYPE[t];STACK[a,b];LOCALS[c]". addComma is reset between the two lists so
        /// LOCALS does not begin with a comma, and an empty list prints as "[]".
        /// </summary>
        public override string ToString()
        {
            StringBuilder return_obj = new StringBuilder();
            bool addComma = false;

            return_obj.Append("TYPE[");
            return_obj.Append(this.FrameType);
            return_obj.Append("];");

            return_obj.Append("STACK[");
            foreach (VerificationTypeModel stack in this.Stack)
            {
                if (addComma == true)
                {
                    return_obj.Append(",");
                }
                return_obj.Append(stack);
                addComma = true;
            }
            addComma = false;
            return_obj.Append("];");
            
            return_obj.Append("LOCALS[");
            foreach (VerificationTypeModel stack in this.Locals)
            {
                if (addComma == true)
                {
                    return_obj.Append(",");
                }
                return_obj.Append(stack);
                addComma = true;
            }
            return_obj.Append("]");
            return return_obj.ToString();
        }

        public StackMapFrameModel()
        { }

        public FrameTagType FrameType
        {
            get { return this.frameType; }
            set { this.frameType = value; }
        }

        private List<VerificationTypeModel> locals = new List<VerificationTypeModel>();
        public List<VerificationTypeModel> Locals
        {
            get { return locals; }
            set { locals = value; }
        }

        private List<VerificationTypeModel> stack = new List<VerificationTypeModel>();
        public List<VerificationTypeModel> Stack
        {
            get { return stack; }
            set { stack = value; }
        }

        /// <summary>
        /// Set by callers only. The Add methods and the list setters do not change it.
        /// </summary>
        public int Count { get; set; }
    }
}
