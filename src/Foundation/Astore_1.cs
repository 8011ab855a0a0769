namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a reference into local variable slot 1
	/// </summary>
	public class Astore_1 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Astore_1() : base(OpcodeByteValue.ASTORE_1)
		{
		}
	}
}
