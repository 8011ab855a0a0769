namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a reference into local variable slot 2
	/// </summary>
	public class Astore_2 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Astore_2() : base(OpcodeByteValue.ASTORE_2)
		{
		}
	}
}
