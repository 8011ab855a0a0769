namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to duplicate one word and insert beneath the third value on the stack
	/// </summary>
	public class Dup_x2 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dup_x2() : base(OpcodeByteValue.DUP_X2)
		{
		}
	}
}
