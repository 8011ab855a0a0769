using System;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Provides the container/wrapper for any of the constant pool data types, including null. When
	/// the constant is a null value, the internal value for Data returns null, and the representation
	/// is null.
	/// </summary>
	/// <remarks>
	/// This data structure is serialized using the XmlSerializer. It was designed for the base
	/// VALMELOR.CLSBaseEntity serialization, but can be serialized/deserialized on its own.
	/// 
	/// The mapping scheme for how the constant values is mapped back to the constant values
	/// in the class file is detailed in the Constant Pool specification. Primarily, the char and short
	/// values must be mapped to int data constant values and anything that is a boolean must store
	/// either 1 or 0 as the value of the constant (representation).
	/// </remarks>
	[XmlType(TypeName = "constant")]
	public class ClassFileFieldConst
	{
		// Defines the storage type for the constant
		private ClassFileFieldConstantStorageType storageType = ClassFileFieldConstantStorageType.Null;
		/// <summary>
		/// Constant representation of the data stored in this structure. For number values, this
		/// should be the string representation of the value. For strings, this should be the actual
		/// (full) value of the string being stored. For primitives, the representation must match
		/// the constant pool data type storage (ie - int, long, float, or double).
		/// </summary>
		private string representation = null;

		/// <summary>
		/// Default constructor that sets the data to be a null value.
		/// </summary>
		public ClassFileFieldConst()
		{
			// Null storage with a null representation: Data returns null and never parses.
			this.storageType = ClassFileFieldConstantStorageType.Null;
			this.representation = null;
		}

		/// <summary>
		/// Convenience constructor for byte values
		/// </summary>
		/// <param name="val">Value to store</param>
		public ClassFileFieldConst(byte val)
		{
			this.Data = val;
		}

		/// <summary>
		/// Convenience constructor for signed byte values
		/// </summary>
		/// <param name="val">Value to store</param>
		public ClassFileFieldConst(SByte val)
		{
			this.Data = val;
		}

		/// <summary>
		/// Convenience constructor for signed short values
		/// </summary>
		/// <param name="val">Value to store</param>
		public ClassFileFieldConst(Int16 val)
		{
			this.Data = val;
		}

		/// <summary>
		/// Convenience constructor for unsigned short values
		/// </summary>
		/// <param name="val">Value to store</param>
		public ClassFileFieldConst(UInt16 val)
		{
			this.Data = val;
		}

		/// <summary>
		/// Convenience constructor for character values
		/// </summary>
		/// <param name="val">Value to store</param>
		public ClassFileFieldConst(char val)
		{
			this.Data = val;
		}

		/// <summary>
		/// Convenience constructor for string values
		/// </summary>
		/// <param name="val">Value to store</param>
		public ClassFileFieldConst(string val)
		{
			this.Data = val;
		}

		/// <summary>
		/// Convenience constructor for signed integer values
		/// </summary>
		/// <param name="val">Value to store</param>
		public ClassFileFieldConst(Int32 val)
		{
			this.Data = val;
		}

		/// <summary>
		/// Convenience constructor for unsigned integer values
		/// </summary>
		/// <param name="val">Value to store</param>
		public ClassFileFieldConst(UInt32 val)
		{
			this.Data = val;
		}

		/// <summary>
		/// Convenience constructor for signed long values
		/// </summary>
		/// <param name="val">Value to store</param>
		public ClassFileFieldConst(Int64 val)
		{
			this.Data = val;
		}

		/// <summary>
		/// Convenience constructor for unsigned long values
		/// </summary>
		/// <param name="val">Value to store</param>
		public ClassFileFieldConst(UInt64 val)
		{
			this.Data = val;
		}

		/// <summary>
		/// Convenience constructor for boolean values
		/// </summary>
		/// <param name="val">Value to store</param>
		public ClassFileFieldConst(bool val)
		{
			// Booleans are stored as the integer constants 1 or 0, since the pool has no boolean
			// type.
			if (val)
				this.Data = 1;
			else
				this.Data = 0;
		}

		/// <summary>
		/// Convenience constructor for 32-bit floating point values
		/// </summary>
		/// <param name="val">Value to store</param>
		public ClassFileFieldConst(Single val)
		{
			this.Data = val;
		}

		/// <summary>
		/// Convenience constructor for 64-bit floating point values
		/// </summary>
		/// <param name="val">Value to store</param>
		public ClassFileFieldConst(Double val)
		{
			this.Data = val;
		}

		/// <summary>
		/// Gets or sets the storage type. To access the Java 5.0 field type, use the
		/// FieldClassValueType enumeration.
		/// </summary>
		[XmlAttribute(AttributeName = "type")]
		public ClassFileFieldConstantStorageType StorageType { get { return this.storageType; } set { this.storageType = value; } }

		/// <summary>
		/// Gets or sets the representation of the data that this object wraps. The representation
		/// must be such that it parses properly based on the storage type defined in the StorageType
		/// property. Otherwise, obsure C++ casting problems will arise.
		/// </summary>
		[XmlElement(ElementName = "Data")]
		public string Representation { get { return this.representation; } set { this.representation = value; } }

		/// <summary>
		/// Gets or sets the data that this object holds.
		/// </summary>
		[XmlIgnore]
		public object Data
		{
			// Data is parsed again from Representation on every read. Bad text throws
			// FormatException or OverflowException here, not when it is set.
			get
			{
				// Start with a null value presumption
				object obj = null;

				// Parse the value out of the string using the StorageType to guide things!
				switch (this.storageType)
				{
					case ClassFileFieldConstantStorageType.Null: obj = null; break;
					case ClassFileFieldConstantStorageType.Integer: obj = Int32.Parse(this.representation); break;
					// Long is read as hex to pair with the "X8" writers below. For example,
					// "0000000A" becomes 10.
					case ClassFileFieldConstantStorageType.Long: obj = Int64.Parse(this.representation, NumberStyles.HexNumber); break;
					case ClassFileFieldConstantStorageType.String: obj = this.representation; break;
					case ClassFileFieldConstantStorageType.Float: obj = BCEUtils.JavaNaN(Single.Parse(this.representation, NumberStyles.Float, CultureInfo.InvariantCulture)); break;
					case ClassFileFieldConstantStorageType.Double: obj = BCEUtils.JavaNaN(Double.Parse(this.representation, CultureInfo.InvariantCulture)); break;
					default: throw new InvalidOperationException("The type of the constant is not a supported type: " + storageType.ToString() + " : " + this.representation);
				}

				return obj;
			}
			set
			{
				// Using the type, we pull apart the value and then
				// create the right representation for it so that we
				// can store/decode it easily later.
				if (value == null)
				{
					this.storageType = ClassFileFieldConstantStorageType.Null;
					this.representation = null;
					return;
				}
				else if (value is Byte)
				{
					this.storageType = ClassFileFieldConstantStorageType.Integer;
					this.representation = value.ToString();
					return;
				}
				else if (value is SByte)
				{
					this.storageType = ClassFileFieldConstantStorageType.Integer;
					this.representation = value.ToString();
					return;
				}
				else if (value is Char)
				{
					this.storageType = ClassFileFieldConstantStorageType.Integer;
					// A char is stored as its UTF-16 code unit: 'A' becomes "65".
					this.representation = ((Int32)(((Char)value))).ToString();
					return;
				}
				else if (value is Int16)
				{
					this.storageType = ClassFileFieldConstantStorageType.Integer;
					this.representation = value.ToString();
					return;
				}
				else if (value is UInt16)
				{
					this.storageType = ClassFileFieldConstantStorageType.Integer;
					this.representation = value.ToString();
					return;
				}
				else if (value is Int32)
				{
					this.storageType = ClassFileFieldConstantStorageType.Integer;
					this.representation = value.ToString();
					return;
				}
				else if (value is UInt32)
				{
					this.storageType = ClassFileFieldConstantStorageType.Long;
					// UInt32 is widened to long so values above Int32.MaxValue still fit:
					// 4294967295 becomes "FFFFFFFF".
					this.representation = ((Int64)(((UInt32)value))).ToString("X8");
					return;
				}
				else if (value is Int64)
				{
					this.storageType = ClassFileFieldConstantStorageType.Long;
					this.representation = ((Int64)value).ToString("X8");
					return;
				}
				else if (value is UInt64)
				{
					this.storageType = ClassFileFieldConstantStorageType.Long;
					// The value is unboxed as UInt64 first, then reinterpreted as Int64.
					this.representation = unchecked((Int64)((UInt64)value)).ToString("X8");
					return;
				}
				else if (value is Boolean)
				{
					this.storageType = ClassFileFieldConstantStorageType.Integer;
					if ((Boolean)value)
						this.representation = "1";
					else
						this.representation = "0";
					return;
				}
				else if (value is String)
				{
					this.storageType = ClassFileFieldConstantStorageType.String;
					this.representation = ((String)value);
					return;
				}
				else if (value is Single)
				{
					this.storageType = ClassFileFieldConstantStorageType.Float;
					// "R" keeps the round-trip digits, so parsing the text back gives the same
					// Single or Double.
					this.representation = ((Single)value).ToString("R", CultureInfo.InvariantCulture);
					return;
				}
				else if (value is Double)
				{
					this.storageType = ClassFileFieldConstantStorageType.Double;
					this.representation = ((Double)value).ToString("R", CultureInfo.InvariantCulture);
					return;
				}
				else if (value.GetType().FullName.Equals("java.lang.Boolean"))
				{
					this.storageType = ClassFileFieldConstantStorageType.Integer;
					// Case-insensitive "true" gives 1. Any other text gives 0.
					if (value.ToString().ToLower().Equals("true"))
						this.representation = "1";
					else
						this.representation = "0";
					return;
				}
				else if (value.GetType().FullName.Equals("java.lang.Character"))
				{
					this.storageType = ClassFileFieldConstantStorageType.Integer;
					string chstr = value.ToString();
					int chintrepresentation = 0;
					// An empty string gives 0 and not an exception. Only the first character
					// counts.
					if (chstr.Length > 0)
						chintrepresentation = (int)chstr[0];
					this.representation = chintrepresentation.ToString();
					return;
				}
				else if (value.GetType().FullName.Equals("java.lang.Float"))
				{
					this.storageType = ClassFileFieldConstantStorageType.Float;
					// The text comes from the wrapper's own ToString, not from "R" formatting.
					this.representation = value.ToString();
					return;
				}
				else if (value.GetType().FullName.Equals("java.lang.Double"))
				{
					this.storageType = ClassFileFieldConstantStorageType.Double;
					this.representation = value.ToString();
					return;
				}
				else if (value.GetType().FullName.Equals("java.lang.Long"))
				{
					this.storageType = ClassFileFieldConstantStorageType.Long;
					// The text comes from ToString and is stored as Long, whose getter parses hex.
					// So decimal text is read back in base 16: "10" becomes 16.
					this.representation = value.ToString();
					return;
				}
				else if (value.GetType().FullName.Equals("java.lang.Integer"))
				{
					this.storageType = ClassFileFieldConstantStorageType.Integer;
					this.representation = value.ToString();
					return;
				}
				else if (value.GetType().FullName.Equals("java.lang.Short"))
				{
					this.storageType = ClassFileFieldConstantStorageType.Integer;
					this.representation = value.ToString();
					return;
				}
				else if (value.GetType().FullName.Equals("java.lang.Byte"))
				{
					this.storageType = ClassFileFieldConstantStorageType.Integer;
					this.representation = value.ToString();
					return;
				}
				else
				{
					// Any type not matched above throws, and the message names the type and its
					// ToString text.
					string typename = "<null>";
					if (value != null)
						typename = "Class: " + value.GetType().FullName + " : ToString(): " + value?.ToString();
					throw new InvalidOperationException("The type of the constant is not a supported type. Value is: " + typename);
				}
			}
		}
	}
}
