namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to take the length of an array
	/// </summary>
	/// <remarks>This opcode consumes an array reference that has to have already been placed
	/// on the operand stack by another opcode.</remarks>
	public class Arraylength : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Arraylength() : base(OpcodeByteValue.ARRAYLENGTH)
		{
		}
	}
}
