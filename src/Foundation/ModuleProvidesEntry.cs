/*
 * Holds one module provides entry: a constant pool index and an index array that starts empty.
 */
namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public class ModuleProvidesEntry
    {
        public ModuleProvidesEntry()
        {
            this.ProvidesWithIndexes = new ushort[0];
        }

        public ushort ProvidesIndex { get; set; }

        public ushort[] ProvidesWithIndexes { get; set; }
    }
}
