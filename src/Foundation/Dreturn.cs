namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to return a double value from a method
	/// </summary>
	public class Dreturn : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dreturn() : base(OpcodeByteValue.DRETURN)
		{
		}
	}
}
