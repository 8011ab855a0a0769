using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// This type represents the new format of an annotation defined in Version 48 of the class file format
	/// that was added to Java 5.0. This format of the element is very different from the upstream author's
	/// approach, but gets the heart of the event across.
	/// </summary>
	/// <remarks>
	/// This object gets wrapped in XML under the following element:
	///		field/annotation/entry
	/// or
	///		method/annotation/entry
	/// or
	///		class/annotation/entry
	/// or
	///		method/argument[@index=int]/annotation/entry
	/// </remarks>
	public class BCEAnnotationEntry
	{
		private ushort typeIndex = 0;
		private string typeDescriptor = null;
		private ushort position = 0;
		[XmlAttribute(AttributeName = "visible")]
		public bool Visible { get; set; } // from the RuntimeVisibleTypeAnnotations, otherwise false
		[XmlIgnore]
		public ushort TypeIndex { get { return this.typeIndex; } set { this.typeIndex = value; } }
		[XmlIgnore]
		public ushort NumElementValues { get { return (ushort)this.pairs.Count; } }
		[XmlAttribute(AttributeName = "descriptor")]
		public string TypeDescriptor { get { return this.typeDescriptor; } set { this.typeDescriptor = value; } }
		[XmlIgnore]
		public ushort Position { get { return this.position; } set { this.position = value; } }

		// Container for the pairs of elements that bind annotations up appropriately
		private List<BCEAnnotationEntryElementValuePair> pairs = new();
		[XmlArray(ElementName = "Pairs")]
		public List<BCEAnnotationEntryElementValuePair> Pairs { get { return this.pairs; } set { this.pairs = value; } }

		/// <summary>
		/// Do-nothing constructor necessary for serializers and tests to work properly. :)
		/// </summary>
		public BCEAnnotationEntry()
		{
		}
	}
}
