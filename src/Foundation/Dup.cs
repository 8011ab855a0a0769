namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to duplicate a single one-word value on the top of the stack
	/// </summary>
	public class Dup : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dup() : base(OpcodeByteValue.DUP)
		{
		}
	}
}
