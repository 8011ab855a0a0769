/*
 * Caller-supplied function mapping a pair of ClassId values to a single ClassId.
 */
namespace RENSAREN.VALMELOR.LookingGlass
{
    public delegate ClassId CommonAncestorResolverDelegate(ClassId left, ClassId right);

}
