namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to push the double 0.0 onto the operand stack
	/// </summary>
	public class Dconst_0 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dconst_0() : base(OpcodeByteValue.DCONST_0)
		{
		}
	}
}
