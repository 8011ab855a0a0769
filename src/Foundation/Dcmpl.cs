namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to compare two doubles, where -1 is pushed on the stack when either
	/// value is NaN.
	/// </summary>
	public class Dcmpl : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dcmpl() : base(OpcodeByteValue.DCMPL)
		{
		}
	}
}
