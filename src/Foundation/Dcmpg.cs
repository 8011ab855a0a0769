namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to compare two doubles, where 1 is pushed on the stack when the first
	/// value is larger than the second value.
	/// </summary>
	public class Dcmpg : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dcmpg() : base(OpcodeByteValue.DCMPG)
		{
		}
	}
}
