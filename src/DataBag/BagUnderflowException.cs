using System;

namespace RENSAREN.IO.DataBag
{
    /// <summary>
    /// Thrown by a read when fewer bytes remain in the bag than the read needs.
    /// </summary>
    public class BagUnderflowException : ByteBagException
    {
        public BagUnderflowException(string message) : base(message)
        {
        }
    }
}
