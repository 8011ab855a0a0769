/*
 * Small integral kinds up to Integer; NA is value zero, the default.
 */
using System;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public enum IntegerType
    {
        NA,
        Byte,
        Boolean,
        Char,
        Short,
        Integer
    }
}
