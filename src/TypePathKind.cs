/*
 * Type path step kinds for type annotations, byte values 0 to 3.
 */
using System;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public enum TypePathKind : byte
    {
        Array = 0,
        Nested = 1,
        Wildcard = 2,
        TypeArgument = 3
    }
}
