namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a reference from a local value
	/// </summary>
	public class Aload : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Aload() : base(OpcodeByteValue.ALOAD)
		{
		}
	}
}
