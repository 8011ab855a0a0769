namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a float from a float array
	/// </summary>
	public class Faload : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Faload() : base(OpcodeByteValue.FALOAD)
		{
		}
	}
}
