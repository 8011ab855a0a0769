using System;
using System.Text;

namespace RENSAREN.IO.DataBag
{
    /// <summary>
    /// A bag of bytes that reads and writes the primitive types of the class file
    /// format: big-endian numbers and modified UTF-8 strings.
    /// </summary>
    public class PrimitiveBag : ByteBag
    {
        public PrimitiveBag() : base()
        {
        }

        public PrimitiveBag(int capacity) : base(capacity)
        {
        }

        public PrimitiveBag(byte[] content) : base(content)
        {
        }

        public void PutShort(short value)
        {
            PutBigEndian(value, 2);
        }

        public void PutUnsignedShort(ushort value)
        {
            PutBigEndian(value, 2);
        }

        public void PutInt(int value)
        {
            PutBigEndian(value, 4);
        }

        public void PutLong(long value)
        {
            PutBigEndian(value, 8);
        }

        public void PutFloat(float value)
        {
            PutInt(BitConverter.SingleToInt32Bits(value));
        }

        public void PutDouble(double value)
        {
            PutLong(BitConverter.DoubleToInt64Bits(value));
        }

        public ushort GetUnsignedShort()
        {
            return (ushort)GetBigEndian(2);
        }

        public int GetInt()
        {
            return (int)GetBigEndian(4);
        }

        public long GetLong()
        {
            return GetBigEndian(8);
        }

        public float GetFloat()
        {
            return BitConverter.Int32BitsToSingle(GetInt());
        }

        public double GetDouble()
        {
            return BitConverter.Int64BitsToDouble(GetLong());
        }

        /// <summary>
        /// Writes a string as the body of a CONSTANT_Utf8 entry: a two byte count of bytes,
        /// then the string in the JVM's modified UTF-8 (NUL as two bytes, and characters
        /// outside the basic plane as their two surrogates of three bytes each).
        /// </summary>
        public void PutUTF(string value)
        {
            var bytes = new System.Collections.Generic.List<byte>(value.Length);
            foreach (char c in value)
            {
                if (c >= 0x0001 && c <= 0x007F)
                {
                    bytes.Add((byte)c);
                }
                else if (c <= 0x07FF)
                {
                    bytes.Add((byte)(0xC0 | (c >> 6)));
                    bytes.Add((byte)(0x80 | (c & 0x3F)));
                }
                else
                {
                    bytes.Add((byte)(0xE0 | (c >> 12)));
                    bytes.Add((byte)(0x80 | ((c >> 6) & 0x3F)));
                    bytes.Add((byte)(0x80 | (c & 0x3F)));
                }
            }
            if (bytes.Count > ushort.MaxValue)
            {
                throw new ByteBagException("A string of " + bytes.Count + " bytes is too long for a class file.");
            }
            PutUnsignedShort((ushort)bytes.Count);
            Put(bytes.ToArray());
        }

        /// <summary>
        /// Reads the body of a CONSTANT_Utf8 entry written as PutUTF writes it.
        /// </summary>
        public string GetUTF()
        {
            byte[] bytes = new byte[GetUnsignedShort()];
            Get(bytes);
            StringBuilder sb = new StringBuilder(bytes.Length);
            for (int i = 0; i < bytes.Length; i++)
            {
                int b = bytes[i];
                if ((b & 0xE0) == 0xC0 && i + 1 < bytes.Length)
                {
                    sb.Append((char)(((b & 0x1F) << 6) | (bytes[++i] & 0x3F)));
                }
                else if ((b & 0xF0) == 0xE0 && i + 2 < bytes.Length)
                {
                    sb.Append((char)(((b & 0x0F) << 12) | ((bytes[i + 1] & 0x3F) << 6) | (bytes[i + 2] & 0x3F)));
                    i += 2;
                }
                else
                {
                    sb.Append((char)b);
                }
            }
            return sb.ToString();
        }
    }
}
