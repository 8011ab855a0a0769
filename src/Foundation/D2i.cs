namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to convert a double to an integer
	/// </summary>
	public class D2i : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public D2i() : base(OpcodeByteValue.D2I)
		{
		}
	}
}
