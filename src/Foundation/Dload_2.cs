namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a value of type double from local storage slot 2
	/// </summary>
	public class Dload_2 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dload_2() : base(OpcodeByteValue.DLOAD_2)
		{
		}
	}
}
