/*
 * JVM method handle reference kinds 1 to 9, held in a byte; same values as MethodHandleKind.
 */
namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public enum BCEMethodHandleKind : byte
    {
        REF_getField = 1,
        REF_getStatic = 2,
        REF_putField = 3,
        REF_putStatic = 4,
        REF_invokeVirtual = 5,
        REF_invokeStatic = 6,
        REF_invokeSpecial = 7,
        REF_newInvokeSpecial = 8,
        REF_invokeInterface = 9
    }
}
