/*
 * Exception type for this foundation layer, with three constructors that each pass straight
 * through to System.Exception.
 */
using System;
 namespace RENSAREN.VALMELOR.LookingGlass.Foundation {
	[Serializable()]
	public class LookingGlassFoundationException : Exception {
		public LookingGlassFoundationException()
			: base() {
		}

		public LookingGlassFoundationException(string message)
			: base(message) {
		}

		public LookingGlassFoundationException(string message, Exception innerException)
			: base(message, innerException) {
		}
	}
}
