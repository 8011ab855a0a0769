namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a value of type double from local storage slot 1
	/// </summary>
	public class Dload_1 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dload_1() : base(OpcodeByteValue.DLOAD_1)
		{
		}
	}
}
