namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to calculate a modulo using floating point division for floats
	/// </summary>
	public class Frem : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Frem() : base(OpcodeByteValue.FREM)
		{
		}
	}
}
