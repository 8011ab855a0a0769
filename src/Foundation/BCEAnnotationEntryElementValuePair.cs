using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// This new data structure implements the "pair" of element name and constant value pointers
	/// that were added to the annotation data structure in version 48 of the class file format
	/// that Java 5.0 uses. This format is different from the prior format approach and is incompatible
	/// with the design of the upstream author's approach to things.
	/// </summary>
	/// <remarks>
	/// This object will be wrapped inside of an XmlEntry inside of the annotations. The XPath expression is
	/// of the following form:
	///		.../entry/Pairs/Pair[@name="name"]/Value[@tag="char"][@view="3"]
	///	Where the XPath has the predicate [@name="name"] bound to it somewhere, allowing it to be looked up
	///	based on the name of the element that is providing the value.
	/// </remarks>
	public class BCEAnnotationEntryElementValuePair
	{
		private ushort nameIndex = 0;
		private string name = null;
		private BCEAnnotationValue value = null;

		/// <summary>
		/// Default constructor necessary for XML serializers.
		/// </summary>
		public BCEAnnotationEntryElementValuePair()
		{
		}

		/// <summary>
		/// Convenience constructor
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public BCEAnnotationEntryElementValuePair(string name, object value)
		{
			// The raw value is wrapped so that the tag and the "view" text are derived once, at
			// construction.
			BCEAnnotationValue bcv = new BCEAnnotationValue();
			this.name = name;
			// DefineValue chooses the tag from the runtime type of value. A null value gives the
			// 's' tag with an empty view.
			bcv.DefineValue(value);
			this.value = bcv;
		}

		/// <summary>
		/// Gets or sets the index for the element name
		/// </summary>
		[XmlIgnore]
		public ushort NameIndex { get { return this.nameIndex; } set { this.nameIndex = value; } }
		/// <summary>
		/// Gets or sets the value associated with the element
		/// </summary>
		[XmlElement(ElementName = "Value")]
		public BCEAnnotationValue Value { get { return this.value; } set { this.value = value; } }
		/// <summary>
		/// Gets or sets the name of the element
		/// </summary>
		[XmlAttribute(AttributeName = "name")]
		public string Name { get { return this.name; } set { this.name = value; } }
	}
}
