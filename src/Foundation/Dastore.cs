namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a double into an array of doubles
	/// </summary>
	public class Dastore : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dastore() : base(OpcodeByteValue.DASTORE)
		{
		}
	}
}
