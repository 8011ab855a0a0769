/*
 * Classifies a variable's origin; Unknown, value zero, is the default.
 */
namespace RENSAREN.VALMELOR.LookingGlass
{
    public enum VariableType
    {
        Unknown,
        Parameter,
        Local,
        This
    }
}
