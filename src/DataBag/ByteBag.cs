using System;

namespace RENSAREN.IO.DataBag
{
    /// <summary>
    /// A growing buffer of bytes that is written and then read back from its start.
    ///
    /// Writes go in at the current position and extend the content; Flip returns the
    /// position to the start so that the same content can be read.
    /// </summary>
    public class ByteBag
    {
        private byte[] buffer;
        private int length;
        private int position;
        private int mark;

        public ByteBag() : this(0)
        {
        }

        /// <summary>
        /// An empty bag; the capacity is only the first size of the buffer.
        /// </summary>
        public ByteBag(int capacity)
        {
            buffer = new byte[Math.Max(capacity, 16)];
        }

        /// <summary>
        /// A bag whose content is the given bytes, as if they had been written.
        /// </summary>
        public ByteBag(byte[] content)
        {
            buffer = (byte[])content.Clone();
            length = content.Length;
            position = length;
        }

        /// <summary>
        /// The number of bytes of content.
        /// </summary>
        public int Length
        {
            get { return length; }
        }

        public int Position
        {
            get { return position; }
        }

        /// <summary>
        /// A copy of the content, exactly Length bytes long.
        /// </summary>
        public byte[] Bytes
        {
            get
            {
                byte[] result = new byte[length];
                Array.Copy(buffer, result, length);
                return result;
            }
        }

        /// <summary>
        /// Returns to the start of the content for reading.
        /// </summary>
        public void Flip()
        {
            position = 0;
            mark = 0;
        }

        public void Mark()
        {
            mark = position;
        }

        public void Reset()
        {
            position = mark;
        }

        public void Put(byte value)
        {
            Reserve(1);
            buffer[position++] = value;
            Extend();
        }

        public void Put(byte[] values)
        {
            Put(values, 0, values.Length);
        }

        public void Put(byte[] values, int offset, int count)
        {
            Reserve(count);
            Array.Copy(values, offset, buffer, position, count);
            position += count;
            Extend();
        }

        public byte Get()
        {
            Require(1);
            return buffer[position++];
        }

        /// <summary>
        /// Fills the given array from the bag.
        /// </summary>
        public void Get(byte[] values)
        {
            Require(values.Length);
            Array.Copy(buffer, position, values, 0, values.Length);
            position += values.Length;
        }

        /// <summary>
        /// Writes the low count bytes of value, most significant first.
        /// </summary>
        protected void PutBigEndian(long value, int count)
        {
            Reserve(count);
            for (int i = count - 1; i >= 0; i--)
            {
                buffer[position++] = (byte)(value >> (8 * i));
            }
            Extend();
        }

        /// <summary>
        /// Reads count bytes, most significant first.
        /// </summary>
        protected long GetBigEndian(int count)
        {
            Require(count);
            long value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | buffer[position++];
            }
            return value;
        }

        private void Reserve(int count)
        {
            if (position + count > buffer.Length)
            {
                Array.Resize(ref buffer, Math.Max(buffer.Length * 2, position + count));
            }
        }

        private void Extend()
        {
            if (position > length)
            {
                length = position;
            }
        }

        private void Require(int count)
        {
            if (count > length - position)
            {
                throw new BagUnderflowException(
                    "Needed " + count + " bytes at position " + position + " but only " +
                    (length - position) + " remain.");
            }
        }
    }
}
