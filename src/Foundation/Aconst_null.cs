namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to push a null reference onto the operand stack
	/// </summary>
	public class Aconst_null : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Aconst_null() : base(OpcodeByteValue.ACONST_NULL)
		{
		}
	}
}
