using System.Collections.Generic;

namespace RENSAREN.VALMELOR.LookingGlass {

    /// <summary>
    /// Parses a stream of <see cref="JasminToken"/> values into a <see cref="JasminClassSpec"/> 
    /// or <see cref="JasminMethodSpec"/> tree.  The parser is intentionally kept simple:
    ///      - It does not perform label resolution (that is the job of the compiler).
    ///      - It does not interact with any model-building API.
    ///      - Errors are recorded as <see cref="AssemblyMessage"/> entries rather than thrown.
    /// </summary>
    internal static class JasminParser {

        // ------------------------------------------------------------------
        // Public API

        /// <summary>
        /// Parses a full Jasmin class source (from <c>.source</c> through <c>.end class</c>) and returns
        /// a populated <see cref="JasminClassSpec"/>.
        /// </summary>
        public static JasminClassSpec ParseClass(List<JasminToken> tokens, List<AssemblyMessage> messages) {
            // Directives are matched case-insensitively; lines that do not begin with a directive
            // are skipped at class level, so stray instructions outside a method are dropped
            // without a message.
            JasminClassSpec spec = new JasminClassSpec();

            // Lines are built once so method parsing can advance the shared index past the method
            // body instead of rescanning tokens.
            List<List<JasminToken>> lines = SplitIntoLines(tokens);
            int li = 0;

            while (li < lines.Count) {
                // The index is advanced before dispatch so ParseMethodBodyLines starts on the line
                // after the .method header.
                List<JasminToken> line = lines[li]; li++;
                if (line.Count == 0) continue;

                JasminToken first = line[0];
                if (first.Kind != JasminTokenKind.Directive)
                    continue;

                string dir = first.Text.ToLowerInvariant();
                switch (dir) {
                    case ".source":
                        if (line.Count >= 2)
                            spec.Source = line[1].Text;
                        break;

                    case ".bytecode":
                        if (line.Count >= 2)
                            spec.BytecodeToken = line[1];
                        break;

                    case ".class":
                        spec.Line = first.Line;
                        // Every token between the directive and the last one is taken as a flag,
                        // so ".class public final Foo" yields flags public and final and the name
                        // Foo.
                        int idx = 1;
                        while (idx < line.Count - 1) {
                            spec.Flags.Add(line[idx].Text);
                            idx++;
                        }
                        // With only the directive on the line the class name stays unset and no
                        // message is recorded.
                        if (line.Count >= 2)
                            spec.ClassName = line[line.Count - 1].Text;
                        break;

                    case ".super":
                        if (line.Count >= 2)
                            spec.SuperName = line[1].Text;
                        break;

                    case ".implements":
                        if (line.Count >= 2)
                            spec.Interfaces.Add(line[1].Text);
                        break;

                    case ".field":
                        // A null field has already had its error recorded by ParseFieldLine, so it
                        // is simply not added here.
                        JasminFieldSpec? field = ParseFieldLine(line, messages);
                        if (field != null)
                            spec.Fields.Add(field);
                        break;

                    case ".method":
                        JasminMethodSpec method = new JasminMethodSpec();
                        method.Line = first.Line;
                        int mi = 1;
                        // As with .class, all middle tokens are flags and the last token carries
                        // name and descriptor.
                        while (mi < line.Count - 1) {
                            method.Flags.Add(line[mi].Text);
                            mi++;
                        }
                        // Last token is the name(descriptor) combined token.
                        if (line.Count >= 2) {
                            string sig = line[line.Count - 1].Text;
                            // The tokenizer emits the descriptor as part of the name token when
                            // there is no space before '(' — e.g. "main([Ljava/lang/String;)V"
                            // arrives as a single word token.
                            // Split at the first '(' to recover name and descriptor.
                            string finalName;
                            string finalDesc;
                            // For "main([Ljava/lang/String;)V" this gives name "main" and
                            // descriptor "([Ljava/lang/String;)V".
                            if (SplitMethodSig(sig, out finalName, out finalDesc)) {
                                method.Name = finalName;
                                method.Descriptor = finalDesc;
                            }
                            else {
                                // No '(' in the token -- malformed; fall back.
                                messages.Add(new AssemblyMessage(
                                    $"Malformed method signature: '{sig}'.",
                                    AssemblyMessageSeverity.Error, first.Line));
                                // The whole token becomes the name and a no-argument void
                                // descriptor is assumed so later stages still receive a usable
                                // signature.
                                method.Name = sig;
                                method.Descriptor = "()V";
                            }
                        }

                        // Parse body of this method until .end method
                        if (!ParseMethodBodyLines(lines, ref li, method, messages))
                            AddMissingEnd(method, messages);

                        // The method is added even when its signature was malformed, keeping the
                        // error report and the method list aligned.
                        spec.Methods.Add(method);
                        break;

                    // A trailing ".end class" closes the class.
                    case ".end":
                        break;

                    default:
                        messages.Add(new AssemblyMessage(
                            $"Unknown directive: '{first.Text}'.",
                            AssemblyMessageSeverity.Error, first.Line));
                        break;
                }
            }

            return spec;
        }

        /// <summary>
        /// Parses a part of a method body (instructions / labels / .limit / .var / .catch)
        /// starting from the <c>.method</c> line and ending at <c>.end method</c>.
        /// </summary>
        public static JasminMethodSpec ParseMethodBody(List<JasminToken> tokens, List<AssemblyMessage> messages) {
            // Unlike ParseClass, this entry point accepts a body with or without a leading .method
            // line.
            JasminMethodSpec method = new JasminMethodSpec();

            List<List<JasminToken>> lines = SplitIntoLines(tokens);

            int li = 0;
            // Skip any leading blank lines.
            while (li < lines.Count && lines[li].Count == 0) li++;

            // The header is only consumed when it is exactly a .method directive; any other first
            // line is left for the body loop.
            if (li < lines.Count && lines[li].Count > 0 && lines[li][0].Kind == JasminTokenKind.Directive
                && lines[li][0].Text.ToLowerInvariant() == ".method") {
                List<JasminToken> mline = lines[li];
                method.Line = mline[0].Line;
                int idx = 1;
                while (idx < mline.Count - 1) {
                    method.Flags.Add(mline[idx].Text);
                    idx++;
                }
                if (mline.Count >= 2) {
                    // The split result is ignored here, so a malformed signature sets the "()V"
                    // fallback without recording a message.
                    SplitMethodSig(mline[mline.Count - 1].Text, out string nm, out string ds);
                    method.Name = nm;
                    method.Descriptor = ds;
                }
                // Moving past the header keeps the body loop from seeing .method as an unknown
                // directive.
                li++;
            }
            else if (li < lines.Count && lines[li].Count > 0) {
                // No .method header line
                method.Line = lines[li][0].Line;
            }

            // The body loop starts wherever the header handling left the index; only a body
            // opened by a .method header must be closed by .end method.
            if (!ParseMethodBodyLines(lines, ref li, method, messages) && method.Name != null)
                AddMissingEnd(method, messages);
            return method;
        }

        // ------------------------------------------------------------------
        // Internals

        /// <summary>
        /// Splits a flat token list into logical lines based on Newlines and EndOfInput markers.
        /// Each returned list excludes the Newline token itself.
        /// </summary>
        private static List<List<JasminToken>> SplitIntoLines(List<JasminToken> tokens) {
            List<List<JasminToken>> lines = new List<List<JasminToken>>();
            List<JasminToken> current = new List<JasminToken>();

            foreach (JasminToken t in tokens) {
                // EndOfInput closes a line just as a Newline does, so a trailing line without a
                // newline is still emitted.
                if (t.Kind == JasminTokenKind.Newline || t.Kind == JasminTokenKind.EndOfInput) {
                    // Empty lines are kept so the line count follows the newline tokens; callers
                    // skip them.
                    lines.Add(current);
                    current = new List<JasminToken>();
                }
				else {
                    current.Add(t);
                }
            }
            // Catches tokens after the last terminator when the stream has no EndOfInput marker.
            if (current.Count > 0) lines.Add(current);

            return lines;
        }

        /// <summary>
        /// Parses instruction lines from <paramref name="lines"/> at index <paramref name="li"/>
        /// until the matching <c>.end method</c> directive is encountered.  Updates <paramref name="li"/>
        /// to point past the <c>.end method</c> line on return.  Returns <c>false</c> when the body
        /// ends without <c>.end method</c>: at the end of the input or before the next <c>.method</c>.
        /// </summary>
        private static bool ParseMethodBodyLines(List<List<JasminToken>> lines, ref int li, JasminMethodSpec spec, List<AssemblyMessage> messages) {
            // If no .end is found, the loop runs to the end of the token lines or to the next
            // .method, which is left for the caller.
            while (li < lines.Count) {
                List<JasminToken> line = lines[li]; li++;
                if (line.Count == 0) continue;

                JasminToken first = line[0];

                if (first.Kind == JasminTokenKind.Directive) {
                    string dir = first.Text.ToLowerInvariant();
                    // Any .end directive stops the body, whatever word follows it.
                    if (dir == ".end")
                        return true;   // end of method

                    if (dir == ".method") {
                        li--;
                        return false;
                    }

                    if (dir == ".limit") {
                        // A .limit line needs directive, key and value; shorter lines or a
                        // non-integer value are ignored without a message.
                        if (line.Count >= 3) {
                            string key = line[1].Text.ToLowerInvariant();
                            if (int.TryParse(line[2].Text, out int val)) {
                                // Keys other than stack and locals are skipped.
                                if (key == "stack")
                                    spec.StackLimit = val;
                                else if (key == "locals")
                                    spec.LocalsLimit = val;
                            }
                        }
                    }
                    else if (dir == ".var") {
                        JasminVarSpec? varSpec = ParseVarLine(line, messages);
                        if (varSpec != null)
                            spec.Vars.Add(varSpec);
                    }
                    else if (dir == ".catch") {
                        JasminCatchSpec? catchSpec = ParseCatchLine(line, messages);
                        if (catchSpec != null)
                            spec.Catches.Add(catchSpec);
                    }
                    else {
                        messages.Add(new AssemblyMessage(
                            $"Unknown directive: '{first.Text}'.",
                            AssemblyMessageSeverity.Error, first.Line));
                    }
                }
                else if (first.Kind == JasminTokenKind.Label) {
                    // Label at the start of the line -- may also have an instruction on the same line.
                    string label = first.Text;
                    JasminInstructionLine ins = new JasminInstructionLine();
                    // The label is kept as pending on the instruction entry; nothing here resolves
                    // it to an offset.
                    ins.PendingLabel = label;
                    ins.Line = first.Line;

                    // A label alone on its line yields an entry with no opcode.
                    if (line.Count >= 2) {
                        ins.Opcode = line[1].Text;
                        for (int i = 2; i < line.Count; i++)
                            ins.Operands.Add(line[i]);
                    }
                    // Labels produce entries even without an opcode so their position in the
                    // instruction list is kept.
                    spec.Instructions.Add(ins);
                }
                else if (first.Kind == JasminTokenKind.Word) {
                    // Begin with an instruction or a label that accidentally lost its colon.
                    JasminInstructionLine ins = new JasminInstructionLine();
                    ins.Opcode = first.Text;
                    ins.Line = first.Line;
                    // All remaining tokens are operands, including any trailing comment tokens
                    // that reached the parser.
                    for (int i = 1; i < line.Count; i++)
                        ins.Operands.Add(line[i]);
                    spec.Instructions.Add(ins);
                }
            }
            return false;
        }

        private static void AddMissingEnd(JasminMethodSpec method, List<AssemblyMessage> messages) {
            messages.Add(new AssemblyMessage(
                $"Missing '.end method' for method '{method.Name}'.",
                AssemblyMessageSeverity.Error, method.Line));
        }

        /// <summary>
        /// Parses a <c>.field</c> line, e.g. <c>.field private powerLogged Z = 1 ; 0x01</c>.
        /// Returns <c>null</c> and records an error on malformed input.
        /// </summary>
        private static JasminFieldSpec? ParseFieldLine(List<JasminToken> line, List<AssemblyMessage> messages) {
            // line[0] = ".field"
            // remaining: flags, name, descriptor, optional '=' value, optional ';' '0xNNNN'
            if (line.Count < 3) {
                messages.Add(new AssemblyMessage(
                    "Malformed .field directive: expected at minimum '.field name descriptor'.",
                    AssemblyMessageSeverity.Error, line[0].Line));
                return null;
            }

            JasminFieldSpec fs = new JasminFieldSpec();
            fs.Line = line[0].Line;

            int idx = 1;
            // Consume leading flags (words that are not a name or descriptor)
            // Strategy: consume known flag keywords then treat the first non-flag word as the name.
            while (idx < line.Count - 1) {
                string t = line[idx].Text.ToLowerInvariant();
                // Flag matching is case-insensitive but the original text is kept.
                if (t == "public" || t == "private" || t == "protected" || t == "static" ||
                    t == "final" || t == "volatile" || t == "transient") {
                    fs.Flags.Add(line[idx].Text);
                    idx++;
                }
				else {
                    break;
                }
            }

            // Name
            if (idx < line.Count) { fs.Name = line[idx].Text; idx++; }

            // Descriptor
            if (idx < line.Count) { fs.Descriptor = line[idx].Text; idx++; }

            // Optional initial value: '=' <value> (integer or string literal)
            if (idx < line.Count && line[idx].Text == "=") {
                idx++;
                if (idx < line.Count)
                    fs.InitialValueToken = line[idx];
            }

            // Ignore trailing comment tokens (';' '0xNNNN').

            return fs;
        }

        /// <summary>
        /// Parses a <c>.catch</c> line, e.g. <c>.catch java/lang/Exception from L003b to L004d using L004d</c>.
        /// </summary>
        private static JasminCatchSpec? ParseCatchLine(List<JasminToken> line, List<AssemblyMessage> messages) {
            // .catch class from label to label using label
            if (line.Count < 8) {
                messages.Add(new AssemblyMessage(
                    "Malformed .catch directive: expected '.catch class from L1 to L2 using L3'.",
                    AssemblyMessageSeverity.Error, line[0].Line));
                return null;
            }
            // The keyword tokens are not checked; only their positions matter.
            return new JasminCatchSpec {
                Line = line[0].Line,
                ExceptionClass = line[1].Text,
                FromLabel  = line[3].Text,
                ToLabel    = line[5].Text,
                UsingLabel = line[7].Text
            };
        }

        /// <summary>
        /// Parses a <c>.var</c> line, e.g. <c>.var 0 is Password Ljava/lang/String; from Start to End</c>.
        /// </summary>
        private static JasminVarSpec? ParseVarLine(List<JasminToken> line, List<AssemblyMessage> messages) {
            // .var slot is name descriptor from label to label
            // token positions: 0=".var", 1=slot#, 2="is", 3=name, 4=desc, 5="from", 6=start, 7="to", 8=end
            if (line.Count < 9) {
                messages.Add(new AssemblyMessage(
                    "Malformed .var directive: expected '.var slot is name descriptor from L1 to L2'.",
                    AssemblyMessageSeverity.Error, line[0].Line));
                return null;
            }
            JasminVarSpec vs = new JasminVarSpec();
            vs.Line = line[0].Line;

            // A non-numeric slot leaves TryParse's default of zero, so slot 0 is recorded without
            // a message.
            int.TryParse(line[1].Text, out int slot);
            vs.Slot = slot;

            vs.Name       = line[3].Text;
            vs.Descriptor = line[4].Text;
            vs.FromLabel  = line[6].Text;
            vs.ToLabel    = line[8].Text;
            return vs;
        }

        /// <summary>
        /// Splits a combined method name+descriptor token like <c>main([Ljava/lang/String;)V</c>
        /// into the two components.  Returns <c>true</c> on success.
        /// </summary>
        private static bool SplitMethodSig(string sig, out string name, out string descriptor) {
            // The split is at the first '(' so a descriptor's own parentheses stay whole.
            int parenIdx = sig.IndexOf('(');
            if (parenIdx < 0) {
                name = sig;
                // On failure the outputs still hold usable values so callers that ignore the
                // result get a name and a "()V" descriptor.
                descriptor = "()V";
                return false;
            }
            name       = sig.Substring(0, parenIdx);
            descriptor = sig.Substring(parenIdx);
            return true;
        }
    }
}
