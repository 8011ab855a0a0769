/*
 * Stores a field's constant value as a storage type plus a string, so it can be written to XML and
 * read back. The Data setter picks the storage type from the value's runtime type and formats the
 * text, and the getter parses the text back according to that type. Integral types up to int, char
 * and bool fold into Integer. uint, long and ulong fold into Long. Strings, floats and doubles
 * keep their own kinds. Data therefore returns an int, long, string, float, double or null, not
 * the original type such as byte or bool.
 */
using System;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass
{
    [XmlType(TypeName = "constant")]
    public class FieldConst
    {
        /// <summary>
        /// An empty constant has Null type and no text, so Data reads back as null.
        /// </summary>
        public FieldConst()
        {
            this.StorageType = FieldConstantStorageType.Null;
            this.Representation = null;
        }

        public FieldConst(byte val)
        {
            this.Data = val;
        }

        public FieldConst(sbyte val)
        {
            this.Data = val;
        }

        public FieldConst(short val)
        {
            this.Data = val;
        }

        public FieldConst(ushort val)
        {
            this.Data = val;
        }

        public FieldConst(char val)
        {
            this.Data = val;
        }

        public FieldConst(System.String val)
        {
            this.Data = val;
        }

        public FieldConst(int val)
        {
            this.Data = val;
        }

        public FieldConst(uint val)
        {
            this.Data = val;
        }

        public FieldConst(long val)
        {
            this.Data = val;
        }

        public FieldConst(ulong val)
        {
            this.Data = val;
        }

        /// <summary>
        /// Stored as the int 1 or 0, which goes through the Integer branch of Data.
        /// </summary>
        public FieldConst(bool val)
        {
            if (val == true)
            {
                this.Data = 1;
            }
            else { this.Data = 0; }
        }

        public FieldConst(float val)
        {
            this.Data = val;
        }

        public FieldConst(double val)
        {
            this.Data = val;
        }

        [XmlAttribute(AttributeName = "type")]
        public FieldConstantStorageType StorageType { get; set; }

        [XmlElement(ElementName = "Data")]
        public string Representation { get; set; }

        [XmlIgnore]
        public object Data
        {
            // Decoding depends on StorageType. Long is parsed as hex, matching the X8 format the
            // setter writes. Int, float and double parse with the invariant culture.
            get
            {
                object return_obj = null;
                switch (this.StorageType)
                {
                    case FieldConstantStorageType.Null:
                        return_obj = null;
                        break;
                    case FieldConstantStorageType.Integer:
                        // Int32.Parse throws on text that is not a number or lies outside int
                        // range.
                        return_obj = global::System.Int32.Parse(this.Representation, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case FieldConstantStorageType.Long:
                        return_obj = global::System.Int64.Parse(this.Representation, System.Globalization.NumberStyles.HexNumber);
                        break;
                    case FieldConstantStorageType.String:
                        return_obj = this.Representation;
                        break;
                    case FieldConstantStorageType.Float:
                        return_obj = Foundation.BCEUtils.JavaNaN(global::System.Single.Parse(this.Representation, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case FieldConstantStorageType.Double:
                        return_obj = Foundation.BCEUtils.JavaNaN(global::System.Double.Parse(this.Representation, System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    default: throw new InvalidOperationException("The type of the constant is not a supported type: " + this.StorageType.ToString() + " : " + this.Representation);
                }
                return return_obj;
            }

            // Each is test matches only the exact boxed type, so a boxed int never reaches the
            // long branch and each primitive lands in its own case.
            set
            {
                if (value == null)
                {
                    this.StorageType = FieldConstantStorageType.Null;
                    this.Representation = null;
                }
                else if (value is byte)
                {
                    this.StorageType = FieldConstantStorageType.Integer;
                    this.Representation = value.ToString();
                }
                else if (value is sbyte)
                {
                    this.StorageType = FieldConstantStorageType.Integer;
                    // The invariant culture writes a negative sign as "-" whatever the current
                    // culture, so Int32.Parse in the getter reads it back.
                    this.Representation = ((sbyte)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (value is char)
                {
                    this.StorageType = FieldConstantStorageType.Integer;
                    // A char is stored as its code. For example, 'A' becomes "65" and reads back
                    // as the int 65.
                    int int_char = (int)(char)value;
                    this.Representation = int_char.ToString();
                }
                else if (value is short)
                {
                    this.StorageType = FieldConstantStorageType.Integer;
                    this.Representation = ((short)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (value is ushort)
                {
                    this.StorageType = FieldConstantStorageType.Integer;
                    this.Representation = value.ToString();
                }
                else if (value is int)
                {
                    this.StorageType = FieldConstantStorageType.Integer;
                    this.Representation = ((int)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (value is uint)
                {
                    // A uint can exceed int range, so it widens to long and takes the hex form.
                    // For example, 4294967295 becomes "FFFFFFFF", which the HexNumber parse in the
                    // getter reads as the positive 4294967295.
                    this.StorageType = FieldConstantStorageType.Long;
                    long longValue = (long)(uint)value;
                    this.Representation = longValue.ToString("X8");
                }
                else if (value is long)
                {
                    long longValue = (long)value;
                    this.StorageType = FieldConstantStorageType.Long;
                    // X8 pads to at least eight hex digits. A negative long is written as its full
                    // sixteen-digit two's complement: -1 becomes "FFFFFFFFFFFFFFFF", and the hex
                    // parse in the getter turns that back into -1.
                    this.Representation = longValue.ToString("X8");
                }
                else if (value is ulong)
                {
                    // unchecked keeps the bits, so ulong values above long.MaxValue are kept as
                    // negative longs. ulong.MaxValue is stored as "FFFFFFFFFFFFFFFF" and reads
                    // back as -1L.
                    long longValue = unchecked((long)(ulong)value);
                    this.StorageType = FieldConstantStorageType.Long;
                    this.Representation = longValue.ToString("X8");
                }
                else if (value is bool)
                {
                    this.StorageType = FieldConstantStorageType.Integer;
                    if ((Boolean)value == true)
                    {
                        this.Representation = "1";
                    }
                    else { this.Representation = "0"; }
                }
                else if (value is System.String)
                {
                    this.StorageType = FieldConstantStorageType.String;
                    this.Representation = (System.String)value;
                }
                else if (value is float)
                {
                    this.StorageType = FieldConstantStorageType.Float;
                    float floatValue = (float)value;
                    // The "R" round-trip format writes enough digits for Single.Parse in the
                    // getter to rebuild the same float. The invariant culture makes "." the
                    // decimal point.
                    this.Representation = floatValue.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (value is double)
                {
                    this.StorageType = FieldConstantStorageType.Double;
                    double doubleValue = (double)value;
                    // Same round-trip formatting as the float case, read back by Double.Parse.
                    this.Representation = doubleValue.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (value.GetType().FullName.Equals("java.lang.Boolean"))
                {
                    this.StorageType = FieldConstantStorageType.Integer;
                    if (value.ToString().ToLower().Equals("true"))
                    {
                        this.Representation = "1";
                    }
                    else { this.Representation = "0"; }
                }
                else if (value.GetType().FullName.Equals("java.lang.Character"))
                {
                    this.StorageType = FieldConstantStorageType.Integer;
                    string value_str = value.ToString();
                    int char_int_value = 0;
                    if (value_str.Length > 0)
                    {
                        // Takes the code of the first character of the text, and 0 when the text
                        // is empty.
                        char_int_value = value_str[0];
                    }
                    this.Representation = char_int_value.ToString();
                }
                else if (value.GetType().FullName.Equals("java.lang.Float"))
                {
                    this.StorageType = FieldConstantStorageType.Float;
                    this.Representation = value.ToString();
                }
                else if (value.GetType().FullName.Equals("java.lang.Double"))
                {
                    this.StorageType = FieldConstantStorageType.Double;
                    this.Representation = value.ToString();
                }
                else if (value.GetType().FullName.Equals("java.lang.Long"))
                {
                    this.StorageType = FieldConstantStorageType.Long;
                    this.Representation = value.ToString();
                }
                else if (value.GetType().FullName.Equals("java.lang.Integer"))
                {
                    this.StorageType = FieldConstantStorageType.Integer;
                    this.Representation = value.ToString();
                }
                else if (value.GetType().FullName.Equals("java.lang.Short"))
                {
                    this.StorageType = FieldConstantStorageType.Integer;
                    this.Representation = value.ToString();
                }
                else if (value.GetType().FullName.Equals("java.lang.Byte"))
                {
                    this.StorageType = FieldConstantStorageType.Integer;
                    this.Representation = value.ToString();
                }
                else
                {
                    String value_msg = "<null>";
                    if (value != null)
                    {
                        value_msg = "Class: " + value.GetType().FullName + " : ToString(): " + value;
                    }
                    // Any other type, such as decimal or an arbitrary object, is rejected rather
                    // than stored.
                    throw new InvalidOperationException("The type of the constant is not a supported type. Value is: " + value_msg);
                }
            }
        }
    }
}
