/*
 * Type codes valued as their JVM descriptor characters, held in a ushort, the same width as a C#
 * char.
 */
using System;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public enum TypeCodes : ushort
    {
        Boolean = (ushort)'Z',
        Byte = (ushort)'B',
        Char = (ushort)'C',
        Double = (ushort)'D',
        Float = (ushort)'F',
        Int = (ushort)'I',
        Long = (ushort)'J',
        Short = (ushort)'S',
        Void = (ushort)'V',
        Object = (ushort)'L',
    }
}
