namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a value of type float into local storage slot 2
	/// </summary>
	public class Fstore_2 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fstore_2() : base(OpcodeByteValue.FSTORE_2)
		{
		}
	}
}
