namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to duplicate a dual (two) word value on the top of the stack
	/// </summary>
	public class Dup2 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dup2() : base(OpcodeByteValue.DUP2)
		{
		}
	}
}
