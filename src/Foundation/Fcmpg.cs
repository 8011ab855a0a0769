namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to compare two floats, where 1 is pushed on the stack when the first
	/// value is larger than the second value.
	/// </summary>
	public class Fcmpg : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fcmpg() : base(OpcodeByteValue.FCMPG)
		{
		}
	}
}
