namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a char into a char array
	/// </summary>
	public class Castore : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Castore() : base(OpcodeByteValue.CASTORE)
		{
		}
	}
}
