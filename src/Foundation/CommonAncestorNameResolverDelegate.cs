/*
 * Caller-supplied function mapping two internal class names to one name.
 */
namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public delegate string CommonAncestorNameResolver(
        string leftInternalName,
        string rightInternalName
        );
}
