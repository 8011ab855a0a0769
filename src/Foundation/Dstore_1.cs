namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a value of type double into local storage slot 1
	/// </summary>
	public class Dstore_1 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dstore_1() : base(OpcodeByteValue.DSTORE_1)
		{
		}
	}
}
