namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a value of type float into local storage slot 0
	/// </summary>
	public class Fstore_0 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fstore_0() : base(OpcodeByteValue.FSTORE_0)
		{
		}
	}
}
