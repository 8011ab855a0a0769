namespace RENSAREN.VALMELOR.LookingGlass
{
    /// <summary>
    /// target_type values for type annotations. The gap from 2 to 15 is intentional. The targets
    /// from LocalVariable on are uses of types inside a method's code.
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
        ThrowsType = 23,
        LocalVariable = 0x40,
        ResourceVariable = 0x41,
        ExceptionParameter = 0x42,
        InstanceOf = 0x43,
        New = 0x44,
        ConstructorReference = 0x45,
        MethodReference = 0x46,
        Cast = 0x47,
        ConstructorInvocationTypeArgument = 0x48,
        MethodInvocationTypeArgument = 0x49,
        ConstructorReferenceTypeArgument = 0x4A,
        MethodReferenceTypeArgument = 0x4B
    }
}
