namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a value of type double from local storage slot 3
	/// </summary>
	public class Dload_3 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dload_3() : base(OpcodeByteValue.DLOAD_3)
		{
		}
	}
}
