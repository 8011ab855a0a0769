using System;

namespace RENSAREN.VALMELOR.LookingGlass {

	/// <summary>
	/// Handles any kinds of exceptions that we have at runtime.
	/// </summary>
	public class GlassException : Exception {
		/// <summary>
		/// Base type for this framework's exceptions so callers can catch them in one handler.
		/// </summary>
		public GlassException() : base() {}
		public GlassException(String msg) : base(msg) {}
		public GlassException(String msg, Exception innerException) : base(msg, innerException) {}
	}

	/// <summary>
	/// Handles any kinds of model-dependent exceptions.
	/// </summary>
	public class InvalidModelDefinitionException : GlassException {
		/// <summary>
		/// Base for errors in the model definition itself, as opposed to runtime lookups.
		/// </summary>
		public InvalidModelDefinitionException(String msg) : base(msg) {}
		public InvalidModelDefinitionException(String msg, Exception innerException) : base(msg, innerException) {}
	}

	/// <summary>
	/// Indicates the detection of a duplicate method signature in this method.
	/// </summary>
	public class DuplicateMethodSignatureException : InvalidModelDefinitionException {
		/// <summary>
		/// Thrown when a model definition holds the same method signature twice.
		/// </summary>
		public DuplicateMethodSignatureException(String msg) : base(msg) {}
		public DuplicateMethodSignatureException(String msg, Exception innerException) : base(msg, innerException) {}
	}

	/// <summary>
	/// Indicates a duplicate field name in a class model.
	/// </summary>
	/// <remarks>This case also is indicative of a field name declared twice in a given model.</remarks>
	public class DuplicateFieldNameException : InvalidModelDefinitionException {
		public DuplicateFieldNameException(String msg) : base(msg) {}
		public DuplicateFieldNameException(String msg, Exception innerException) : base(msg, innerException) {}
	}

    /// <summary>
    /// Indicates the inability to discover a variable from a structure seeking the definition.
    /// </summary>
    public class VariableModelPullException : GlassException {
		/// <summary>
		/// Derives directly from GlassException, so it is not caught as an invalid model
		/// definition.
		/// </summary>
		public VariableModelPullException(String msg) : base(msg) {}
		public VariableModelPullException(String msg, Exception innerException) : base(msg, innerException) {}
	}

	/// <summary>
	/// Indicates an invalid model defined in a final validation pass.
	/// </summary>
	public class InvalidVariableModelUsage : InvalidModelDefinitionException {
		/// <summary>
		/// A model-definition error, so a handler for InvalidModelDefinitionException also catches
		/// it.
		/// </summary>
		public InvalidVariableModelUsage(String msg) : base(msg) {}
		public InvalidVariableModelUsage(String msg, Exception innerException) : base(msg, innerException) {}
	}
}
