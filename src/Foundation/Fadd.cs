namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to take two float values from the operand stack, add them together,
	/// and push the result back onto the operand stack.
	/// </summary>
	/// <remarks>
	/// IEEE arithmetic underflow can occur with results that are too small to be representable
	/// with IEEE 754 binary32 mantissa and exponent. float arithmetic can lose least-significant
	/// bits compared to real arithmetic.
	/// </remarks>
	public class Fadd : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fadd() : base(OpcodeByteValue.FADD)
		{
		}
	}
}
