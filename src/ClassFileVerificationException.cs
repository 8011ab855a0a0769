/*
 * Exception raised for class-file verification failures, carrying a message and optionally the
 * exception that caused it.
 */
using System;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public class ClassFileVerificationException : Exception
    {
        public ClassFileVerificationException(string message) : base(message) { }

        public ClassFileVerificationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
