namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a reference into a local variable slot
	/// </summary>
	public class Astore : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Astore() : base(OpcodeByteValue.ASTORE)
		{
		}
	}
}
