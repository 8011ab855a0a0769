namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to duplicate two words and insert beneath the fourth value on the stack
	/// </summary>
	public class Dup2_x2 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dup2_x2() : base(OpcodeByteValue.DUP2_X2)
		{
		}
	}
}
