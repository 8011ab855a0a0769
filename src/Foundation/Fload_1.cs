namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a value of type float from local storage slot 1
	/// </summary>
	public class Fload_1 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fload_1() : base(OpcodeByteValue.FLOAD_1)
		{
		}
	}
}
