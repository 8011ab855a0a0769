namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a value of type float into local storage slot 3
	/// </summary>
	public class Fstore_3 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fstore_3() : base(OpcodeByteValue.FSTORE_3)
		{
		}
	}
}
