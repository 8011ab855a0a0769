using System.Collections.Generic;
using System.Linq;

namespace RENSAREN.VALMELOR.LookingGlass
{
    /// <summary>
    /// Environment wrapping the result of an assembly operation,
    /// including assembled model and messages for problems/suggestions.
    /// </summary>
    public class AssemblyResult<T>
    {
        public T Model { get; private set; }

        public List<AssemblyMessage> Messages { get; private set; }

        /// <summary>
        /// Both Error and Critical count; Warning and Information never make HasErrors true.
        /// </summary>
        public bool HasErrors { get { return Messages.Any(m => m.Severity == AssemblyMessageSeverity.Error || m.Severity == AssemblyMessageSeverity.Critical); } }

        /// <summary>
        /// Constructs <c>AssemblyResult&lt;T&gt;</c> instance.
        /// </summary>
        internal AssemblyResult(T model, List<AssemblyMessage> messages)
        {
            Model = model;
            Messages = messages;
        }
    }

    /// <summary>
    /// Message severity
    /// </summary>
    public enum AssemblyMessageSeverity { Information, Warning, Error, Critical }

    /// <summary>
    /// Message to development to alert on suggestions or problems.
    /// </summary>
    public class AssemblyMessage
    {
        /// <summary>
        /// Message text
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Message <see cref="AssemblyMessageSeverity"/>
        /// </summary>
        public AssemblyMessageSeverity Severity { get; private set; }

        /// <summary>
        /// The 1-based source line that triggered this message, or 0 if not applicable.
        /// </summary>
        public int Line { get; private set; }

        // Constructor without line information.
        internal AssemblyMessage(string message, AssemblyMessageSeverity severity)
        {
            Message = message;
            Severity = severity;
            Line = 0;
        }

        /// <summary>
        /// Line 0 is used by the assembler for failures not tied to a source line.
        /// </summary>
        internal AssemblyMessage(string message, AssemblyMessageSeverity severity, int line)
        {
            Message = message;
            Severity = severity;
            Line = line;
        }
    }
}
