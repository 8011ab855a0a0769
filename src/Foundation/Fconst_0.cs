namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to push the float 0.0 onto the operand stack
	/// </summary>
	public class Fconst_0 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fconst_0() : base(OpcodeByteValue.FCONST_0)
		{
		}
	}
}
