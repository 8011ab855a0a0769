namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a value of type double from local storage slot 0
	/// </summary>
	public class Dload_0 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dload_0() : base(OpcodeByteValue.DLOAD_0)
		{
		}
	}
}
