namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a char from a char array
	/// </summary>
	public class Caload : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Caload() : base(OpcodeByteValue.CALOAD)
		{
		}
	}
}
