namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a value of type double into local storage slot 0
	/// </summary>
	public class Dstore_0 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dstore_0() : base(OpcodeByteValue.DSTORE_0)
		{
		}
	}
}
