namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to convert a double to an long
	/// </summary>
	public class D2l : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public D2l() : base(OpcodeByteValue.D2L)
		{
		}
	}
}
