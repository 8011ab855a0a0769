namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to duplicate one word and insert beneath the second value on the stack
	/// </summary>
	public class Dup_x1 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dup_x1() : base(OpcodeByteValue.DUP_X1)
		{
		}
	}
}
