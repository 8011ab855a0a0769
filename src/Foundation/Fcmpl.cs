namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to compare two floats, where -1 is pushed on the stack when either
	/// value is NaN.
	/// </summary>
	public class Fcmpl : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fcmpl() : base(OpcodeByteValue.FCMPL)
		{
		}
	}
}
