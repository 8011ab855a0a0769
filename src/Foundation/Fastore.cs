namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a float into a float array
	/// </summary>
	public class Fastore : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fastore() : base(OpcodeByteValue.FASTORE)
		{
		}
	}
}
