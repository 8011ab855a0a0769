namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to return an object reference from a method
	/// </summary>
	public class Areturn : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Areturn() : base(OpcodeByteValue.ARETURN)
		{
		}
	}
}
