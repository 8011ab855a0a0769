namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a double from local storage
	/// </summary>
	public class Dload : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dload() : base(OpcodeByteValue.DLOAD)
		{
		}
	}
}
