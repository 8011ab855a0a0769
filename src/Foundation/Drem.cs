namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to calculate a modulo using floating point division for doubles
	/// </summary>
	public class Drem : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Drem() : base(OpcodeByteValue.DREM)
		{
		}
	}
}
