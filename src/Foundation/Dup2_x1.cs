namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to duplicate two words and insert beneath the third value on the stack
	/// </summary>
	public class Dup2_x1 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dup2_x1() : base(OpcodeByteValue.DUP2_X1)
		{
		}
	}
}
