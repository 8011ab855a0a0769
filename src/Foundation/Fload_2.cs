namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a value of type float from local storage slot 2
	/// </summary>
	public class Fload_2 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fload_2() : base(OpcodeByteValue.FLOAD_2)
		{
		}
	}
}
