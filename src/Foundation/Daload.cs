namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a double from an array of doubles
	/// </summary>
	public class Daload : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Daload() : base(OpcodeByteValue.DALOAD)
		{
		}
	}
}
