namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to convert a float to an long
	/// </summary>
	public class F2l : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public F2l() : base(OpcodeByteValue.F2L)
		{
		}
	}
}
