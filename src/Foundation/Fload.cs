namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a float from local storage
	/// </summary>
	public class Fload : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fload() : base(OpcodeByteValue.FLOAD)
		{
		}
	}
}
