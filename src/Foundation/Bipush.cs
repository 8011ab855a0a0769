namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to push a byte as an int onto the operand stack 
	/// </summary>
	/// <remarks>
	/// This opcode takes a signed byte as an instruction parameter, which it expands
	/// into an int value before performing the push.
	/// </remarks>
	public class Bipush : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Bipush() : base(OpcodeByteValue.BIPUSH)
		{
		}
	}
}
