namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode for storing into a reference in an array
	/// </summary>
	public class Aastore : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Aastore() : base(OpcodeByteValue.AASTORE)
		{
		}
	}
}
