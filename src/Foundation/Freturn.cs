namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to return a float value from a method
	/// </summary>
	public class Freturn : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Freturn() : base(OpcodeByteValue.FRETURN)
		{
		}
	}
}
