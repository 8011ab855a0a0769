namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to load a reference from local variable slot 2
	/// </summary>
	public class Aload_2 : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Aload_2() : base(OpcodeByteValue.ALOAD_2)
		{
		}
	}
}
