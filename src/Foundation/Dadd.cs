namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to take two double values from the operand stack, add them together,
	/// and push the result back onto the operand stack.
	/// </summary>
	public class Dadd : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dadd() : base(OpcodeByteValue.DADD)
		{
		}
	}
}
