namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used as a breakpoint in the disassembler or debugger
	/// </summary>
	public class Breakpoint : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Breakpoint() : base(OpcodeByteValue.BREAKPOINT)
		{
		}
	}
}
