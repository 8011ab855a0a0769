namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to push the float value 1.00 onto the operand stack
	/// </summary>
	public class Fconst_1 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fconst_1() : base(OpcodeByteValue.FCONST_1)
		{
		}
	}
}
