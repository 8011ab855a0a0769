using System;
using System.Linq;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// IMPORTATION/EXPORTATION
    /// 
    /// (1) Equality - Since Enums do not expose a compareTo method, an int can be triangulated
    /// from an enumerated type and the relational operators exposed to the Enum object can be
    /// used to compare the ordinal scenario with the input scenario.
    /// 
    /// (2) Exportation - The ordinal enumerated value can arrive into this type via byte stream
    /// or scenario enumeration. From the byte stream, the file connector module would insert the
    /// data after casting it from byte to byte (it is expected to be truncated to 0-9).
    /// 
    /// From a programmatic enumeration, every enumerator has an ordinal representation we can implicitly
    /// cast it to, by invoking the syntax. (byte)enum.value.
    /// </summary>
    public enum ByteCodeVerificationCategory : byte
    {
        /// <summary>
        /// Values match VerificationCategory and the frame tag bytes. Bytes read from a file above
        /// 9 fall outside every member.
        /// </summary>
        Top = 0,
        Integer = 1,
        Float = 2,
        Double = 3,
        Long = 4,
        Null = 5,
        UninitializedThis = 6,
        Object = 7,
        Uninitialized = 8,
        NA = 9
    }
}
