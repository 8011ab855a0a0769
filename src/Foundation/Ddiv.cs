namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to divide two doubles
	/// </summary>
	public class Ddiv : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Ddiv() : base(OpcodeByteValue.DDIV)
		{
		}
	}
}
