namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to get a static field in the class owning this method using a field entry from the constant pool
	/// </summary>
	/// <remarks>
	/// On successfully resolving the field with the constant pool index passed to this opcode as a parameter,
	/// this opcode pushes the value of the static field onto the operand stack and continues with program
	/// execution.
	/// </remarks>
	public class Getstatic : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Getstatic() : base(OpcodeByteValue.GETSTATIC)
		{
		}
	}
}
