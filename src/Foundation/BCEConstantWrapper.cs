namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Provides a container for the value of a constant and the class that it represents
	/// if the constant represents something like an enumeration.
	/// </summary>
	/// <remarks>
	/// This data type is not a part of the standard Java 5.0 class file format, but is used to 
	/// support the schema used for representing constant values that we must represent in 
	/// order to support the addition of the annotation data structures.
	/// </remarks>
	public class BCEConstantWrapper
	{
		private object value;
		private BCEClass valuesClass;

		/// <summary>
		/// Convenience constructor.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="valuesClass"></param>
		public BCEConstantWrapper(object value, BCEClass valuesClass)
		{
			this.value = value;
			this.valuesClass = valuesClass;
		}

		/// <summary>
		/// Either return the ToString() value of the value, or if the value is null, return
		/// a string that represents "null".
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// A null value prints as the literal text "null", so it cannot be told apart from the
			// string "null".
			return (this.value ?? "null").ToString();
		}

		/// <summary>
		/// The actual value of the constant.
		/// </summary>
		public object Value { get { return this.value; } set { this.value = value; } }
		/// <summary>
		/// The class that defines the value if the value is not a primitive.
		/// </summary>
		public BCEClass ValuesClass { get { return this.valuesClass; } set { this.valuesClass = value; } }
	}
}
