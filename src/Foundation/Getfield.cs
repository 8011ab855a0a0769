namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to get a field value from an object from the object reference on the operand stack
	/// </summary>
	/// <remarks>
	/// With this instruction, the object reference on the operand stack must be of a type that is
	/// referenced by the field reference listed in the constant pool. In this manner, the constant
	/// pool references the object type and its field value. When the works, the value for the field
	/// is pushed onto the operand stack using the correct opcode for the data type.
	/// </remarks>
	public class Getfield : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Getfield() : base(OpcodeByteValue.GETFIELD)
		{
		}
	}
}
