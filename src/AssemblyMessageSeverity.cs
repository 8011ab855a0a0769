/*
 * Assembly message severities; values rise from Verbose, 0, to Critical, 4.
 */
namespace RENSAREN.VALMELOR.LookingGlass
{
    public enum AssemblyMessageSeverity
    {
        Verbose,
        Information,
        Warning,
        Error,
        Critical
    }
}
