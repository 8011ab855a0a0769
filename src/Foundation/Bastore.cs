namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Opcode used to store a byte into a byte or boolean array
	/// </summary>
	public class Bastore : Opcode
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public Bastore() : base(OpcodeByteValue.BASTORE)
		{
		}
	}
}
