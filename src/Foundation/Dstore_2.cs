namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a value of type double into local storage slot 2
	/// </summary>
	public class Dstore_2 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dstore_2() : base(OpcodeByteValue.DSTORE_2)
		{
		}
	}
}
