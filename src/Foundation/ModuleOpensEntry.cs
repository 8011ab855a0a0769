/*
 * Holds one module opens entry as constant pool indexes and flags; the target index array starts
 * empty, not null.
 */
namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    // https://docs.oracle.com/javase/specs/jvms/se9/html/jvms-4.html#jvms-4.7.25
    public class ModuleOpensEntry
    {
        public ModuleOpensEntry()
        {
            this.OpensToIndexes = new ushort[0];
        }

        public ushort OpensIndex { get; set; }

        public ushort OpensFlags { get; set; }

        public ushort[] OpensToIndexes { get; set; }
    }
}
