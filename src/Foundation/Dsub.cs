namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to subtract two doubles
	/// </summary>
	public class Dsub : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dsub() : base(OpcodeByteValue.DSUB)
		{
		}
	}
}
