namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to push the double value 1.0 onto the operand stack
	/// </summary>
	public class Dconst_1 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dconst_1() : base(OpcodeByteValue.DCONST_1)
		{
		}
	}
}
