namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode for loading an item from an array of object references
	/// </summary>
	public class Aaload : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Aaload() : base(OpcodeByteValue.AALOAD)
		{
		}
	}
}
