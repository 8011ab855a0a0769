using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// This structure represents a combination of a constant or a constant array or an annotation. The Annotation was
	/// added to Version 48 of the class file format, which is why the representation here is a little different than how
	/// the upstream authors store these things. Regardless of the version of the file format, this new representation
	/// will write the same way as it reads.
	/// </summary>
	/// <remarks>
	/// NOTE ON XML SERIALIZATION: The annotation structures are nested in between a number of containers and classes,
	/// so there's some complex XPath involved in this combination of xml serialized objects. It seems to be impossible
	/// to get an array of objects where each member object has a different element name, which is needed for all of
	/// the variations of supported values, so the Value class has to stand on its own without being wrapped in
	/// a containing class. The expectation is that XPath will be used to pull out the element name to decode
	/// the value from it. The XML Serialization does not even have a hook to check for the storage type that
	/// determines the type of value found in the XML, so it isn't possible to determine the real value type using
	/// members of the Value class. The XPath used to serialize the Value class tends to be something like:
	///		field/Annotation/element_value/const_value
	/// </remarks>
	public class BCEAnnotationValue
	{
		/// <summary>
		/// Used only while reading or writing the class file. It is not serialized and plays no
		/// part in the Value, Tag or ValueView state.
		/// </summary>
		private ushort constValueIndex = 0;
		private ushort typeNameIndex = 0;

		// Data storage
		private BCEAnnotationEntry annotation = null;
		private object value = null;
		private string representation = null;
		/// <summary>
		/// The default 's' is the same tag UpdateRepresentation gives a null value, so a new
		/// instance and one cleared with null agree.
		/// </summary>
		private char tag = 's';
		/// <summary>
		/// Starts as an empty list so the "Values" array always has a list to serialize, even for
		/// scalar tags.
		/// </summary>
		private List<BCEAnnotationValue> array = new List<BCEAnnotationValue>();

		/// <summary>
		/// Default constructor
		/// </summary>
		public BCEAnnotationValue()
		{
		}

		/// <summary>
		/// Convenience constructor that sets value
		/// </summary>
		/// <param name="rawvalue">The value data to store.</param>
		public BCEAnnotationValue(object rawvalue)
		{
			// Goes through the Value setter, so the tag and representation are worked out from the
			// runtime type of rawvalue.
			DefineValue(rawvalue);
		}

		/// <summary>
		/// Stores the value you submit to this method, and updates whatever internal representations are 
		/// used for serialization. The values that it tries to store are restricted to the same set of types 
		/// that the actual class file format supports, but you can still pass any type you feel like. 
		/// The value will automatically convert to a supported type.
		/// </summary>
		/// <param name="value">The data value to store.</param>
		public void DefineValue(object value)
		{
			// All we really have to do is just set the value here, which will drop it through
			// all of the relevant serialization things we need.
			this.Value = value;
		}

		/// <summary>
		/// Gets or sets the tag defining what type of value is stored in Value.
		/// </summary>
		[XmlAttribute(AttributeName = "tag")]
		public BCEAnnotationValueTag Tag
		{
			// The enum is built directly from the stored char, so each enum member's value must
			// equal its class file tag character.
			get { return (BCEAnnotationValueTag)(this.tag); }
			set
			{
				// ValidateTag reads the field, so the char has to be stored before validating.
				// Casting with (char) keeps only the low 16 bits of the enum value.
				this.tag = (char)value;

				// Make sure that the tag is valid and not going to cause crazy casting conflicts later on!
				this.ValidateTag();

				// Update the relevant properties based on the new tag value!
				this.UpdateValue();
			}
		}

		/// <summary>
		/// Gets or sets the index to a Const Value entry in the constant pool.
		/// Use this property only when reading and writing class files. It is not used at any other time.
		/// </summary>
		[XmlIgnore]
		public ushort ConstValueIndex
		{
			get { return this.constValueIndex; }
			set { this.constValueIndex = value; }
		}

		/// <summary>
		/// Gets or sets the index to a string that represents the names of the types that this annotation value
		/// represents. This is normally the full class name of a Java type converted to a path name so forward
		/// slashes are used in place of periods have a leading letter that is an 'L' and a terminating semicolon.
		/// </summary>
		[XmlIgnore]
		public ushort TypeNameIndex
		{
			get { return this.typeNameIndex; }
			set { this.typeNameIndex = value; }
		}

		/// <summary>
		/// Gets or sets the nested annotation value.
		/// </summary>
		[XmlElement(ElementName = "Annotation")]
		public BCEAnnotationEntry Annotation
		{
			get { return this.annotation; }
			set
			{
				// Set the new annotation value and then set the tag to Annotation so that
				// on output, the value data gets written correctly.
				this.annotation = value;

				// Update the tag value so that we can save things correctly
				this.Tag = BCEAnnotationValueTag.AnnotationTag;
			}
		}

		/// <summary>
		/// This is the wrapper property that surfaces the list of the array items when an Array is identified.
		/// </summary>
		[XmlArray(ElementName = "Values")]
		public List<BCEAnnotationValue> AnnotationValueArray
		{
			get { return this.array; }
			set
			{
				// The list is kept by reference, not copied. Setting the tag afterwards runs
				// UpdateValue, and '[' has no parse case either.
				this.array = value;
				this.Tag = BCEAnnotationValueTag.ArrayTag;
			}
		}

		/// <summary>
		/// Gets or sets the string representation of the value. Setting it parses the
		/// representation into the actual value using the current tag.
		/// </summary>
		[XmlAttribute(AttributeName = "view")]
		public String ValueView
		{
			get { return this.representation; }
			set
			{
				// The text is parsed with whatever tag is current at that moment. A "view" read
				// before "tag" is parsed as a string under the default 's'.
				this.representation = value;
				this.UpdateValue();
			}
		}

		/// <summary>
		/// The actual data value.
		/// </summary>
		[XmlIgnore]
		public object Value
		{
			get { return this.value; }
			set
			{
				// Assigning Value always works the tag out again from the value's type, so it
				// overwrites any tag set earlier.
				this.value = value;

				// Update all the other representations for storage
				this.UpdateRepresentation();
			}
		}

		/// <summary>
		/// The actual tag value.
		/// </summary>
		public char TagChar
		{
			// Writing here skips both ValidateTag and UpdateValue, so Value and ValueView are not
			// brought back into line.
			get { return this.tag; }
			set { this.tag = value; }
		}

		/// <summary>
		/// This method checks that the type tag that the user is trying to place on this annotation value
		/// is one that is supported by the class file format specification. If it is not, the assignment is
		/// rejected and an exception is thrown.
		/// </summary>
		protected void ValidateTag()
		{
			// The accepted set is the thirteen element_value tag characters. Any other char throws
			// NotSupportedException.
			switch (this.tag)
			{
				case 'B':
				case 'C':
				case 'D':
				case 'F':
				case 'I':
				case 'J':
				case 'S':
				case 'Z':
				case 's':
				case 'e':
				case 'c':
				case '@':
				case '[': return;
				default: throw new NotSupportedException("Annotation value tag of '" + this.tag + "' is not supported.");
			}
		}

		/// <summary>
		/// Take the value representation and update the actual value using it.
		/// </summary>
		protected void UpdateValue()
		{
			try
			{
                // Array and annotation values carry a null representation, which also leaves Value
                // null.
                if (this.representation == null)
				{
					this.value = null;
					return;
				}

				// '@' and '[' have no case here, so Value keeps whatever it held before.
				switch (this.Tag)
				{
					case BCEAnnotationValueTag.ByteTag: this.value = SByte.Parse(this.representation); break;
					case BCEAnnotationValueTag.CharTag: this.value = Char.Parse(this.representation); break;
					case BCEAnnotationValueTag.DoubleTag: this.value = Double.Parse(this.representation, CultureInfo.InvariantCulture); break;
					case BCEAnnotationValueTag.FloatTag: this.value = Single.Parse(this.representation, CultureInfo.InvariantCulture); break;
					case BCEAnnotationValueTag.IntegerTag: this.value = Int32.Parse(this.representation); break;
					// Longs are read as hex to match the "X8" form written by
					// UpdateRepresentation. For example, "000000FF" becomes 255.
					case BCEAnnotationValueTag.LongTag: this.value = Int64.Parse(this.representation, NumberStyles.HexNumber); break;
					case BCEAnnotationValueTag.ShortTag: this.value = Int16.Parse(this.representation); break;
					case BCEAnnotationValueTag.BooleanTag:
					{
						// Matching is case-insensitive: "1"/"yes" give true and "0"/"no" give
						// false. Anything else must be "true" or "false", as Boolean.Parse
						// requires.
						switch (this.representation.ToLower())
						{
							case "1": this.value = true; break;
							case "0": this.value = false; break;
							case "yes": this.value = true; break;
							case "no": this.value = false; break;
							default: this.value = Boolean.Parse(this.representation); break;
						}

						break;
					}

					case BCEAnnotationValueTag.StringTag: this.value = this.representation; break;
					case BCEAnnotationValueTag.ClassTag: this.value = new JVMClassId(this.representation); break;
					case BCEAnnotationValueTag.EnumTag:
					{
						BCEEnumId v = new BCEEnumId();
						v.Parse(this.representation);
						this.value = v;
                        break;
					}
				}
			}
			catch (FormatException fe)
			{
				this.value = null;
				Console.Error.WriteLine("Failure to set the internal raw value from representation due to FormatException: " + fe.Message);
			}
		}

		/// <summary>
		/// Take the raw value and update the string representation using it.
		/// </summary>
		protected void UpdateRepresentation()
		{
			// A null value becomes a string tag with an empty representation, so parsing it back
			// gives "" rather than null.
			if (this.value == null)
			{
				this.tag = 's';
				this.representation = "";
				return;
			}

			if (this.value is Byte)
			{
				this.tag = 'B';
				this.representation = unchecked((SByte)(Byte)this.value).ToString();
			}

			if (this.value is SByte)
			{
				this.tag = 'B';
				this.representation = this.value.ToString();
				return;
			}

			if (this.value is Boolean)
			{
				this.tag = 'Z';
				this.representation = this.value.ToString();
				return;
			}

			if (this.value is Char)
			{
				this.tag = 'C';
				this.representation = this.value.ToString();
				return;
			}

			if (this.value is UInt16)
			{
				this.tag = 'S';
				this.representation = unchecked((Int16)(UInt16)this.value).ToString();
				return;
			}

			if (this.value is Int16)
			{
				this.tag = 'S';
				this.representation = this.value.ToString();
				return;
			}

			if (this.value is Int32)
			{
				this.tag = 'I';
				this.representation = this.value.ToString();
				return;
			}

			if (this.value is Single)
			{
				this.tag = 'F';
				this.representation = ((Single)this.value).ToString(CultureInfo.InvariantCulture);
				return;
			}

			if (this.value is Int64)
			{
				this.tag = 'J';
				// "X8" pads to at least 8 hex digits: 255 becomes "000000FF". A negative long
				// prints all 16 digits, for example -1 becomes "FFFFFFFFFFFFFFFF".
				this.representation = ((Int64)(this.value)).ToString("X8");
				return;
			}

			if (this.value is Double)
			{
				this.tag = 'D';
				this.representation = ((Double)this.value).ToString(CultureInfo.InvariantCulture);
				return;
			}

			if (this.value is String)
			{
				this.tag = 's';
				this.representation = this.value.ToString();
				return;
			}

			if (this.value is JVMClassId)
			{
				JVMClassId thisclass = this.value as JVMClassId;
				this.tag = 'c';
				this.representation = thisclass.FullClassName;
				return;
			}

			// Assigning through AnnotationValueArray also runs the Tag setter, which sets '['
			// again and calls UpdateValue. The null representation is written last.
			if (this.value is List<BCEAnnotationValue> list)
			{
				this.tag = '[';
				this.AnnotationValueArray = list;
				this.representation = null;
				return;
			}

			// The Annotation setter sets the '@' tag through Tag, so the representation must be
			// cleared after it.
			if (this.value is BCEAnnotationEntry entry)
			{
				this.tag = '@';
				this.Annotation = entry;
				this.representation = null;
				return;
			}

			if (this.value is BCEEnumId)
			{
				BCEEnumId thisenum = this.value as BCEEnumId;
				this.tag = 'e';
				this.representation = thisenum.ToString();
				return;
			}
		}
	}
}
