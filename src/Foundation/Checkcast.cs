namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to check whether an object is of a given type
	/// </summary>
	/// <remarks>
	/// The object reference on the operand stack may be null, which does not fail the cast.
	/// When the object reference is not null, the object is checked against the type pointed
	/// to in the constant pool by the constant pool index. When the object is of the type
	/// specified, the object is left on the stack. Otherwise, this opcode throws a
	/// ClassCastException.
	/// </remarks>
	public class Checkcast : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Checkcast() : base(OpcodeByteValue.CHECKCAST)
		{
		}
	}
}
