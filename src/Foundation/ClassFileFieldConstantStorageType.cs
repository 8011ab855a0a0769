using System;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// An enumerated type implying what type of *Constant Model the data stored in
    /// SeFieldModel.ObjectValue (Object) represents - used only for syntax highlighting
    /// purposes and decompilation.............
    /// </summary>
    public enum ClassFileFieldConstantStorageType
    {
        /// <summary>
        /// Same members and order as FieldConstantStorageType, so the two convert by ordinal cast.
        /// </summary>
        Null,
        Unknown,
        Integer,
        Long,
        String,
        Float,
        Double
    }
}
