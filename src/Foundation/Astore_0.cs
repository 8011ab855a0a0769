namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a reference into local variable slot 0
	/// </summary>
	public class Astore_0 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Astore_0() : base(OpcodeByteValue.ASTORE_0)
		{
		}
	}
}
