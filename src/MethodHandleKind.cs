/*
 * Method handle reference kinds 1 to 9 in a byte; zero, the default value, has no member.
 */
namespace RENSAREN.VALMELOR.LookingGlass
{
    public enum MethodHandleKind : byte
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
