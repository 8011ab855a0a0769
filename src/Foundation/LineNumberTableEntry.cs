using RENSAREN.IO.DataBag;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// Represents a line number table entry as defined by the JVM.
    /// </summary>
    public class LineNumberTableEntry
    {
        /// <summary>
        /// The entry keeps no values of its own; both properties read the opcode live, so edits to
        /// the opcode show up here.
        /// </summary>
        private readonly Opcode source;

        /// <summary>
        /// Initializes a new instance of <see cref="LineNumberTableEntry"/>
        /// based on the specified source opcode.
        /// </summary>
        /// <param name="source">A read-only source opcode representative of the line table entry.</param>
        public LineNumberTableEntry(Opcode source)
        {
            this.source = source;
        }

        /// <summary>Gets a read-only value: Program Counter (PC) index of where the line number applies from (inclusive).</summary>
        public ushort StartPc => (ushort)source.PC;

        /// <summary>Gets a read-only value: Source code line number representative of a Program Counter region between PC start and end.</summary>
        public ushort LineNumber => source.LineNumber;
    }
}
