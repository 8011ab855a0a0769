namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to convert a float to an integer
	/// </summary>
	public class F2i : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public F2i() : base(OpcodeByteValue.F2I)
		{
		}
	}
}
