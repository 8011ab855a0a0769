namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to convert a float to a double
	/// </summary>
	public class F2d : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public F2d() : base(OpcodeByteValue.F2D)
		{
		}
	}
}
