namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a reference into local variable slot 3
	/// </summary>
	public class Astore_3 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Astore_3() : base(OpcodeByteValue.ASTORE_3)
		{
		}
	}
}
