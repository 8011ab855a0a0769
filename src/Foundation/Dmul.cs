namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to multiply two doubles
	/// </summary>
	public class Dmul : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Dmul() : base(OpcodeByteValue.DMUL)
		{
		}
	}
}
