namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a value of type float from local storage slot 3
	/// </summary>
	public class Fload_3 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fload_3() : base(OpcodeByteValue.FLOAD_3)
		{
		}
	}
}
