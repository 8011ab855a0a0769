/*
 * Verification type categories numbered 0 to 9, the same values as the byte-backed
 * ByteCodeVerificationCategory but int-backed.
 */
using System;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public enum VerificationCategory
    {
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
