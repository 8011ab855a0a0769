namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to throw an exception to the surrounding context in the Java virtual machine
	/// </summary>
	/// <remarks>
	/// This opcode is an uncoditional transfer of control given the the right circumstances.
	/// If the referenced exception has a handler for it, the program counter is set to the
	/// **offset** of the handler, and program execution continues. Otherwise, the current
	/// method completes abruptly and the exception is rethrown in the invoking frame.
	/// </remarks>
	public class Athrow : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Athrow() : base(OpcodeByteValue.ATHROW)
		{
		}
	}
}
