/*
 * Storage kinds for a field's constant value, including Null and Unknown.
 */
using System;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public enum FieldConstantStorageType
    {
        Null,
        Unknown,
        Integer,
        Long,
        String,
        Float,
        Double
    }
}
