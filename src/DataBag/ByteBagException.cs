using System;

namespace RENSAREN.IO.DataBag
{
    /// <summary>
    /// Thrown when the bytes held by a bag cannot be read or written as asked.
    /// </summary>
    public class ByteBagException : Exception
    {
        public ByteBagException(string message) : base(message)
        {
        }
    }
}
