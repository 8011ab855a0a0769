namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to multiply two floats
	/// </summary>
	/// <remarks>
	/// IEEE arithmetic underflow can occur with results that are too small to be representable
	/// with IEEE 754 binary32 mantissa and exponent. float arithmetic can lose least-significant
	/// bits compared to real arithmetic.
	/// </remarks>
	public class Fmul : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fmul() : base(OpcodeByteValue.FMUL)
		{
		}
	}
}
