namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a value of type float into local storage slot 1
	/// </summary>
	public class Fstore_1 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fstore_1() : base(OpcodeByteValue.FSTORE_1)
		{
		}
	}
}
