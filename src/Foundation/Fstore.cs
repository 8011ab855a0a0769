namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a value of type float from the operand stack
	/// </summary>
	public class Fstore : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fstore() : base(OpcodeByteValue.FSTORE)
		{
		}
	}
}
