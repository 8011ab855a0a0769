namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Placeholder opcode with the byte value 0
	/// </summary>
	public class Dummy : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dummy() : base(OpcodeByteValue.NOP)
		{
		}
	}
}
