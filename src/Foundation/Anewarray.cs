namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to create an array of references to new objects
	/// </summary>
	/// <remarks>This opcode takes the index to a class object from the constant pool
	/// as an instruction parameter.</remarks>
	public class Anewarray : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Anewarray() : base(OpcodeByteValue.ANEWARRAY)
		{
		}
	}
}
