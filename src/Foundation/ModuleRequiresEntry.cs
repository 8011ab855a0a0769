/*
 * Plain holder for one module requires entry: three ushort values with no constructor, so each
 * starts at zero.
 */
namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    // https://docs.oracle.com/javase/specs/jvms/se9/html/jvms-4.html#jvms-4.7.25
    public class ModuleRequiresEntry
    {
        public ushort RequiresIndex { get; set; }

        public ushort RequiresFlags { get; set; }

        public ushort RequiresVersionIndex { get; set; }
    }
}
