namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a reference from local variable slot 0
	/// </summary>
	public class Aload_0 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Aload_0() : base(OpcodeByteValue.ALOAD_0)
		{
		}
	}
}
