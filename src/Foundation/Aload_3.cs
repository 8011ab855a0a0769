namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a reference from local variable slot 3
	/// </summary>
	public class Aload_3 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Aload_3() : base(OpcodeByteValue.ALOAD_3)
		{
		}
	}
}
