using RENSAREN.IO.DataBag;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Represents a steps down an annotation type path.
	/// </summary>
	/// <remarks>This structure was added in Java 8 to support an additional visibility requirement in the
	/// JVM class file structure.</remarks>
	public class BCETypePathStep
	{
		/// <summary>
		/// Writes the properties associated with the step
		/// </summary>
		/// <param name="pb"></param>
		public void Output(PrimitiveBag pb)
		{
			pb.Put(Kind);
			pb.Put(ArgumentIndex);
		}

		/// <summary>
		/// Reads the properties associated with the step
		/// </summary>
		/// <param name="pb"></param>
		public void Input(PrimitiveBag pb)
		{
			// Kind comes first, then the argument index, one byte each, the same order Output
			// writes them.
			Kind = pb.Get();
			ArgumentIndex = pb.Get();
		}

		public byte Kind { get; set; } = 0;
		public byte ArgumentIndex { get; set; } = 0;
	}
}
