namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to negate a double from the stack
	/// </summary>
	/// <remarks>
	/// The return value of this opcode will invert the sign bit of a double, which is true in normal cases
	/// but there are also special cases. NaN returns NaN and {+inf} returns {-inf}</remarks>
	public class Dneg : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dneg() : base(OpcodeByteValue.DNEG)
		{
		}
	}
}
