namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a byte from a byte/boolean array
	/// </summary>
	public class Baload : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Baload() : base(OpcodeByteValue.BALOAD)
		{
		}
	}
}
