namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a value of type double from the operand stack
	/// </summary>
	public class Dstore : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dstore() : base(OpcodeByteValue.DSTORE)
		{
		}
	}
}
