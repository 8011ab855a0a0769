/*
 * Wraps a verification type model built from a BaseDescriptor, with its category set by
 * GlassUtils.DetermineCategory. The static properties are factories that build a fresh entry on
 * each read. Some of them then overwrite the computed category with a special one such as Null,
 * Top or Uninitialized. GenMockLocal turns the entry's model into a local-variable slot.
 */
using System;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public class GenericStackEntry : HasVerificationType
    {
        public VerificationTypeModel VerificationTypeModel { get; set; }

        private static int varcnt = 0;

        /// <summary>
        /// Defaults to an int descriptor.
        /// </summary>
        public GenericStackEntry()
            : this(new BaseDescriptor("I")) { }

        public GenericStackEntry(BaseDescriptor descriptor)
        {
            VerificationTypeModel vtModel = new VerificationTypeModel();

            vtModel.Descriptor = descriptor;
            vtModel.Category = GlassUtils.DetermineCategory(descriptor);

            SetVerificationTypeModel(vtModel);
        }

        public void SetVerificationTypeModel(VerificationTypeModel vtm)
        {
            VerificationTypeModel = vtm;
        }

        /// <summary>
        /// Changes this entry's model in place, so the entry now describes local slot varnum; the
        /// returned VariableModel comes from that same model.
        /// </summary>
        public VariableModel GenMockLocal(int varnum)
        {
            VerificationTypeModel.LocalSlotPosition = varnum;
            VerificationTypeModel.SlotType = VariableType.Local;

            return VerificationTypeModel.VariableModel;
        }

        /// <summary>
        /// Successive reads give "mockgenvar_0", "mockgenvar_1" and so on, because the counter is
        /// static and advances on every read across all instances.
        /// </summary>
        private string NextVarName
        {
            get
            {
                string varname = "mockgenvar_" + varcnt;

                varcnt++;

                return varname;
            }
        }

        // static instance creators
        public static GenericStackEntry DoubleInstance { get { return new GenericStackEntry(new BaseDescriptor("D")); } }
        public static GenericStackEntry FloatInstance { get { return new GenericStackEntry(new BaseDescriptor("F")); } }
        public static GenericStackEntry IntegerInstance { get { return new GenericStackEntry(new BaseDescriptor("I")); } }
        public static GenericStackEntry LongInstance { get { return new GenericStackEntry(new BaseDescriptor("J")); } }
        /// <summary>
        /// Keeps an Object descriptor but replaces the category computed in the constructor with
        /// Null.
        /// </summary>
        public static GenericStackEntry NullInstance
        {
            get
            {
                GenericStackEntry ins = new GenericStackEntry(new BaseDescriptor("Ljava/lang/Object;"));

                ins.VerificationTypeModel.Category = VerificationCategory.Null;

                return ins;
            }
        }
        public static GenericStackEntry ObjectInstance { get { return new GenericStackEntry(new BaseDescriptor("Ljava/lang/Object;")); } }
        public static GenericStackEntry ThrowableInstance { get { return new GenericStackEntry(new BaseDescriptor("Ljava/lang/Throwable;")); } }
        /// <summary>
        /// Built on a "J" descriptor, with its category forced to Top after construction.
        /// </summary>
        public static GenericStackEntry TopInstance
        {
            get
            {
                GenericStackEntry ins = new GenericStackEntry(new BaseDescriptor("J"));

                ins.VerificationTypeModel.Category = VerificationCategory.Top;

                return ins;
            }
        }
        /// <summary>
        /// Both uninitialized factories use a "V" descriptor and differ only in the category
        /// written after construction.
        /// </summary>
        public static GenericStackEntry UninitializedInstance
        {
            get
            {
                GenericStackEntry ins = new GenericStackEntry(new BaseDescriptor("V"));

                ins.VerificationTypeModel.Category = VerificationCategory.Uninitialized;

                return ins;
            }
        }
        public static GenericStackEntry UninitializedThisInstance
        {
            get
            {
                GenericStackEntry ins = new GenericStackEntry(new BaseDescriptor("V"));

                ins.VerificationTypeModel.Category = VerificationCategory.UninitializedThis;

                return ins;
            }
        }

        public static GenericStackEntry StringInstance
        {
            get
            {
                return new GenericStackEntry(new BaseDescriptor("Ljava/lang/String;"));
            }
        }
    }
}
