namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a value of type float from local storage slot 0
	/// </summary>
	public class Fload_0 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Fload_0() : base(OpcodeByteValue.FLOAD_0)
		{
		}
	}
}
