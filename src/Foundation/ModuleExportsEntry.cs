/*
 * Holds one module exports entry as constant pool indexes and flags; the target index array starts
 * empty, not null.
 */
namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    // https://docs.oracle.com/javase/specs/jvms/se9/html/jvms-4.html#jvms-4.7.25
    public class ModuleExportsEntry
    {
        public ModuleExportsEntry()
        {
            this.ExportsToIndexes = new ushort[0];
        }

        public ushort ExportsIndex { get; set; }

        public ushort ExportsFlags { get; set; }

        public ushort[] ExportsToIndexes { get; set; }
    }
}
