namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to convert a double to a float
	/// </summary>
	public class D2f : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public D2f() : base(OpcodeByteValue.D2F)
		{
		}
	}
}
