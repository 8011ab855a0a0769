using System.Collections.Generic;

namespace RENSAREN.VALMELOR.LookingGlass
{
    // -----------------------------------------------------------------
    // Parsed specification objects (intermediate representation between
    // the parser and the model-object builder).
    // -----------------------------------------------------------------

    /// <summary>Parsed Jasmin <c>.class</c> declaration and all nested members.</summary>
    internal class JasminClassSpec
    {
        internal string ClassName = string.Empty;
        /// <summary>
        /// Defaults to java/lang/Object when the source gives no .super.
        /// </summary>
        internal string SuperName = "java/lang/Object";
        internal List<string> Flags = new List<string>();
        internal List<string> Interfaces = new List<string>();
        internal List<JasminFieldSpec> Fields = new List<JasminFieldSpec>();
        internal List<JasminMethodSpec> Methods = new List<JasminMethodSpec>();
        /// <summary><c>.source</c> file name, or null when absent.</summary>
        internal string Source;
        /// <summary><c>.bytecode</c> version token (major.minor), or null when absent.</summary>
        internal JasminToken BytecodeToken;
        /// <summary>
        /// Source line of the .class directive, used when reporting class flag warnings.
        /// </summary>
        internal int Line;
    }

    /// <summary>Parsed Jasmin <c>.method</c> … <c>.end method</c> block.</summary>
    internal class JasminMethodSpec
    {
        internal List<string> Flags = new List<string>();

        /// <summary>Method name, or null when absent.</summary>
        internal string Name;

        /// <summary>JVM method descriptor string, e.g. <c>(Ljava/lang/String;)I</c>.</summary>
        internal string Descriptor;

        /// <summary><c>.limit stack</c> value, or 0 if absent from the source.</summary>
        internal int StackLimit;

        /// <summary><c>.limit locals</c> value, or 0 if absent from the source.</summary>
        internal int LocalsLimit;

        internal List<JasminInstructionLine> Instructions = new List<JasminInstructionLine>();
        internal List<JasminCatchSpec> Catches = new List<JasminCatchSpec>();
        internal List<JasminVarSpec> Vars = new List<JasminVarSpec>();

        /// <summary>Source line of the <c>.method</c> directive.</summary>
        internal int Line;
    }

    /// <summary>Parsed Jasmin <c>.field</c> declaration.</summary>
    internal class JasminFieldSpec
    {
        internal List<string> Flags = new List<string>();
        internal string Name = string.Empty;
        internal string Descriptor = string.Empty;

        /// <summary>Raw initial-value token (string literal, integer, or float).</summary>
        internal JasminToken InitialValueToken;

        internal int Line;
    }

    /// <summary>A single Jasmin instruction line with optional label prefix.</summary>
    internal class JasminInstructionLine
    {
        /// <summary>Label that must be attached to this instruction (parsed from <c>Label:</c>).</summary>
        internal string PendingLabel;

        /// <summary>
        /// Null for a line that holds only a label.
        /// </summary>
        internal string Opcode;
        /// <summary>
        /// Operands keep their lexer kind, which ldc uses to choose the constant type.
        /// </summary>
        internal List<JasminToken> Operands = new List<JasminToken>();
        internal int Line;
    }

    /// <summary>Parsed Jasmin <c>.catch</c> directive.</summary>
    internal class JasminCatchSpec
    {
        /// <summary>
        /// The text "all" in any case means a catch-all handler once built.
        /// </summary>
        internal string ExceptionClass = string.Empty;
        internal string FromLabel = string.Empty;
        internal string ToLabel = string.Empty;
        internal string UsingLabel = string.Empty;
        internal int Line;
    }

    /// <summary>Parsed Jasmin <c>.var</c> directive.</summary>
    internal class JasminVarSpec
    {
        internal int Slot;
        internal string Name = string.Empty;
        internal string Descriptor = string.Empty;
        internal string FromLabel = string.Empty;
        internal string ToLabel = string.Empty;
        internal int Line;
    }
}
