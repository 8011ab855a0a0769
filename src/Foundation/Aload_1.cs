namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a reference from local variable slot 1
	/// </summary>
	public class Aload_1 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Aload_1() : base(OpcodeByteValue.ALOAD_1)
		{
		}
	}
}
