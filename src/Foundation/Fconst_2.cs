namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to push the float value 2.0 onto the operand stack
	/// </summary>
	public class Fconst_2 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fconst_2() : base(OpcodeByteValue.FCONST_2)
		{
		}
	}
}
