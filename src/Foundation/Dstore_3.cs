namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a value of type double into local storage slot 3
	/// </summary>
	public class Dstore_3 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dstore_3() : base(OpcodeByteValue.DSTORE_3)
		{
		}
	}
}
