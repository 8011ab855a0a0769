namespace RENSAREN.VALMELOR.LookingGlass
{
    /// <summary>
    /// target_type values for type annotations. The gap from 2 to 15 is intentional, and only
    /// class, field and method targets are listed.
    /// </summary>
    public enum TypeUseTarget : byte
    {
        ClassTypeParameter = 0,
        MethodTypeParameter = 1,
        ClassExtends = 16,
        ClassTypeParameterBound = 17,
        MethodTypeParameterBound = 18,
        FieldType = 19,
        MethodReturnType = 20,
        MethodReceiverType = 21,
        MethodFormalParameter = 22,
        ThrowsType = 23
    }
}
