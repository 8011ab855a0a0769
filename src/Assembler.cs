/*
 * Turns Jasmin text into a ClassModel, or into the body of one MethodModel. JasminLexer first
 * splits the text into tokens, and JasminParser turns those tokens into spec objects. The Build
 * methods then turn each spec into a model, but only if no Critical message has been recorded. A
 * single message list is passed into every step, so errors and warnings pile up instead of
 * stopping the work, and AssemblyResult hands the list back with the model. In a method body,
 * instructions are built in order with their labels attached, then branch, .catch and .var labels
 * are checked, and each .var becomes a variable. The static opcode sets are only read, and they
 * pick how each instruction's operands are parsed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RENSAREN.VALMELOR.LookingGlass
{
    /// <summary>
    /// Assembles Jasmin-syntax human-readable bytecode into RENSAREN CLS class and
    /// method models.  This is the inverse of <see cref="Disassembler"/>.
    ///
    /// Jasmin is a well-known, widely adopted assembler language for the JVM.
    /// This assembler supports the structural subset produced by
    /// <see cref="Disassembler.DisassembleClass"/> and
    /// <see cref="Disassembler.DisassembleMethod"/>, including code blocks
    /// and exception handlers.
    /// </summary>
    public static class Assembler
    {
        // -----------------------------------------------------------------
        // Opcode classification sets
        // -----------------------------------------------------------------

        private static readonly HashSet<string> s_opcodeVarSlot = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "iload", "lload", "fload", "dload", "aload",
            "istore", "lstore", "fstore", "dstore", "astore",
            "ret"
        };

        /// <summary>
        /// The operand is read by TryParseInt, so decimal or 0x hex both work: sipush 0x100 pushes
        /// 256, just as sipush 256 does.
        /// </summary>
        private static readonly HashSet<string> s_opcodeIntImm = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "bipush", "sipush"
        };

        /// <summary>
        /// These take two operand tokens: owner/name first and the field descriptor second, e.g.
        /// getstatic java/lang/System/out Ljava/io/PrintStream;.
        /// </summary>
        private static readonly HashSet<string> s_opcodeField = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "getfield", "putfield", "getstatic", "putstatic"
        };

        /// <summary>
        /// These take one token that holds the owner, name and descriptor together, which
        /// SplitMethodRef takes apart.
        /// </summary>
        private static readonly HashSet<string> s_opcodeMethod = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "invokevirtual", "invokespecial", "invokestatic"
        };

        /// <summary>
        /// Kept apart from the other invoke opcodes only so the argument goes through
        /// AddInterfaceMethodSpecArgument; any operand after the first is not read.
        /// </summary>
        private static readonly HashSet<string> s_opcodeInterfaceMethod = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "invokeinterface"
        };
  
        /// <summary>
        /// The operand is passed on just as written, still in slash form, with no SlashToDot step.
        /// </summary>
        private static readonly HashSet<string> s_opcodeClassRef = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "new", "anewarray", "checkcast", "instanceof"
        };

        /// <summary>
        /// BuildCodeBlock also reads this set to check that every branch target names a label
        /// placed on a built instruction.
        /// </summary>
        private static readonly HashSet<string> s_opcodeBranch = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ifeq", "ifne", "iflt", "ifge", "ifgt", "ifle",
            "if_icmpeq", "if_icmpne", "if_icmplt", "if_icmpge", "if_icmpgt", "if_icmple",
            "if_acmpeq", "if_acmpne", "ifnull", "ifnonnull",
            "goto", "goto_w", "jsr", "jsr_w"
        };

        /// <summary>
        /// BuildInstruction checks this set before the opcode table, so these opcodes get a warning
        /// and are dropped instead of an "Unknown opcode" error.
        /// </summary>
        private static readonly HashSet<string> s_opcodeUnsupported = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            // These instructions are not supported by this assembler.
            "tableswitch", "lookupswitch",
            "invokedynamic", "wide"
        };

        // -----------------------------------------------------------------
        // Public surface
        // -----------------------------------------------------------------

        public static AssemblyResult<ClassModel> AssembleClass(string jasminCode)
        {
            // Shared by the parser and every builder below; it is handed back as is in the result.
            List<AssemblyMessage> messages = new List<AssemblyMessage>();
            ClassModel resultModel = null;

            try
            {
                List<JasminToken> tokens = JasminLexer.Tokenize(jasminCode);
                JasminClassSpec spec = JasminParser.ParseClass(tokens, messages);

                // Only a Critical message stops the model from being built; Error messages from
                // parsing still allow a model, and the caller sees them through HasErrors.
                if (!messages.Any(m => m.Severity == AssemblyMessageSeverity.Critical))
                {
                    resultModel = BuildClassModel(spec, messages);
                }
            }
            catch (Exception ex)
            {
                EmitError(messages, "Unexpected error during class assembly: " + ex.Message, 0);
            }

            // The model is null when building was blocked or threw, and the messages always say
            // why.
            return new AssemblyResult<ClassModel>(resultModel, messages);
        }

        public static AssemblyResult<MethodModel> AssembleMethod(string jasminCode, MethodModel existingMethodModel = null)
        {
            List<AssemblyMessage> messages = new List<AssemblyMessage>();
            // Starting from the passed model means a blocked build or a thrown exception returns
            // that same object, or null when none was given.
            MethodModel resultModel = existingMethodModel;

            try
            {
                List<JasminToken> tokens = JasminLexer.Tokenize(jasminCode);
                // Reads only a method body, with no enclosing .class, for editing a single method.
                JasminMethodSpec spec = JasminParser.ParseMethodBody(tokens, messages);

                if (!messages.Any(m => m.Severity == AssemblyMessageSeverity.Critical))
                {
                    // With an existing model, its header and flags stay as they are and the new
                    // instructions are merged into it.
                    resultModel = BuildMethodModel(spec, existingMethodModel, messages);
                }
            }
            catch (Exception ex)
            {
                EmitError(messages, "Unexpected error during method assembly: " + ex.Message, 0);
            }

            return new AssemblyResult<MethodModel>(resultModel, messages);
        }

        // -----------------------------------------------------------------
        // Model building
        // -----------------------------------------------------------------

        private static ClassModel BuildClassModel(JasminClassSpec spec, List<AssemblyMessage> messages)
        {
            // Fields are filled in the same order as the directives: names, version, flags,
            // interfaces, fields, methods.
            ClassModel cm = new ClassModel();

            // Convert slash-style internal names (as used in Jasmin) to dot-style
            // (as used by ClassModel) so the round-trip is consistent.
            cm.ClassName = SlashToDot(spec.ClassName);
            // JasminClassSpec starts SuperName as java/lang/Object, so a class with no .super
            // still gets java.lang.Object; only an empty name skips this.
            if (!string.IsNullOrEmpty(spec.SuperName))
            {
                cm.SuperClassName = SlashToDot(spec.SuperName);
            }

            // With no .source the ClassModel keeps its own default file name.
            if (spec.Source != null)
            {
                cm.SourceFilename = spec.Source;
            }

            // ".bytecode 61.0" gives major 61 and minor 0, the class file version written.
            if (spec.BytecodeToken != null)
            {
                // "52" alone gives major 52 and minor 0, while "1.2.3" splits into three parts and
                // is rejected.
                string[] version = spec.BytecodeToken.Text.Split('.');
                // minor starts at 0 so a version with no minor part leaves it at 0, since the
                // TryParse for the minor is skipped then.
                ushort major, minor = 0;
                // NumberStyles.None rejects signs and spaces, so "-1.0" or " 61" fall through to
                // the error.
                if (ushort.TryParse(version[0], NumberStyles.None, CultureInfo.InvariantCulture, out major)
                    && (version.Length == 1 || (version.Length == 2 && ushort.TryParse(version[1], NumberStyles.None, CultureInfo.InvariantCulture, out minor))))
                {
                    cm.MajorVersion = major;
                    cm.MinorVersion = minor;
                }
                else
                {
                    // A bad version is an Error, not Critical; the model is still built with the
                    // ClassModel's own version values.
                    EmitError(messages, "Bad class file version: '" + spec.BytecodeToken.Text + "'.", spec.BytecodeToken.Line);
                }
            }

            // Unknown modifiers only give warnings, so an odd flag never stops the class.
            ApplyClassFlags(spec.Flags, cm, spec.Line, messages);

            foreach (string iface in spec.Interfaces)
            {
                // Interfaces are turned to dot form like the class and super names; operands
                // inside instructions are not.
                cm.AddInterface(SlashToDot(iface));
            }

            foreach (JasminFieldSpec fieldSpec in spec.Fields)
            {
                FieldModel fm = BuildFieldModel(fieldSpec, messages);
                if (fm != null)
                {
                    cm.AddField(fm);
                }
            }

            foreach (JasminMethodSpec methodSpec in spec.Methods)
            {
                // Passing null selects the fresh-model path, so each method's header, descriptor
                // and flags are applied.
                MethodModel mm = BuildMethodModel(methodSpec, existing: null, messages);
                if (mm != null)
                {
                    // AddMethod names constructors and the static initializer after the class.
                    cm.AddMethod(mm);
                }
            }

            return cm;
        }

        /// <summary>
        /// Merges a parsed Jasmin method spec into an existing MethodModel, or
        /// creates a new MethodModel when <paramref name="existing"/> is <c>null</c>.
        /// </summary>
        private static MethodModel BuildMethodModel(JasminMethodSpec spec, MethodModel existing, List<AssemblyMessage> messages)
        {
            // The existing model is changed in place and returned, so the caller's object is the
            // result.
            MethodModel mm = existing ?? new MethodModel();

            // Only apply the declaration header when we are constructing a fresh model.
            if (existing == null)
            {
                // A spec with no name leaves the model's name and the constructor flags untouched.
                if (spec.Name != null)
                {
                    // The match is exact and case-sensitive, so "<CLINIT>" would go to the else
                    // branch as an ordinary method name.
                    if (spec.Name == "<clinit>")
                    {
                        // Name is not assigned for <clinit> here; ClassModel.AddMethod gives it the
                        // class name.
                        mm.StaticInitializer = true;
                    }
                    else if (spec.Name == "<init>")
                    {
                        mm.Constructor = true;
                        // Constructors are identified by the Constructor flag; ClassModel.AddMethod
                        // gives them the class name.
                        mm.Name = null;
                    }
                    else
                    {
                        // Set to false on purpose so a model that was marked before cannot stay a
                        // constructor under a plain name.
                        mm.Constructor = false;
                        mm.Name = spec.Name;
                    }
                }

                if (spec.Descriptor != null)
                {
                    mm.Descriptor = spec.Descriptor;
                }

                // Flags are applied only on the fresh path; a merged body keeps the existing
                // method's access flags even if the text lists others.
                ApplyMethodFlags(spec.Flags, mm, spec.Line, messages);
            }

            // Build the code block from the parsed instructions.
            CodeBlock block = BuildCodeBlock(spec, messages);

            // With an existing block, only instructions and handlers are copied over; the
            // StackSize and LocalAllocation set from .limit on the new block are not carried into
            // it. An existing model with no block simply takes the new one.
            if (existing != null && existing.Block != null)
            {
                // Merge instructions and handlers into the existing block.
                CodeBlock existingBlock = existing.Block;

                // The new instructions are added after any the block already holds, keeping their
                // order in the text.
                foreach (Instruction inst in block.InstructionsList)
                {
                    existingBlock.AddInstruction(inst);
                }

                foreach (ExceptionHandlerModel handler in block.ExceptionHandlers)
                {
                    existingBlock.AddExceptionHandler(handler);
                }
            }
            else
            {
                mm.Block = block;
            }

            // As ClassDeconstructor does for a class file's variables, a .var names a parameter
            // or adds a local, its labels marked with LABEL_PREFIX and the index of their
            // instruction, which the ClassBuilder turns into the written range. In a body merged
            // into an existing method the index is counted past 65535, the largest code length of
            // a class file, so that it never meets the labels of a method read from one.
            int offset = (existing != null) ? 65536 : 0;
            // Every .var except one named "this" is turned into a variable, including those whose
            // labels BuildCodeBlock reported as undefined.
            foreach (JasminVarSpec varSpec in spec.Vars.Where(v => v.Name != "this"))
            {
                // A parameter is matched by its slot number, e.g. .var 1 with slot 1 finds the
                // parameter whose Id is 1.
                VariableModel param = mm.ParameterVariables.FirstOrDefault(v => v.Id == varSpec.Slot);
                // Duplicating the parameter keeps its parameter type and other settings, and only
                // the name, slot, descriptor and range are replaced below.
                VariableModel vm = (param != null) ? param.Duplicate() : new VariableModel { VariableType = VariableType.Local };
                vm.Name = varSpec.Name;
                vm.Id = varSpec.Slot;
                vm.DescriptorString = varSpec.Descriptor;
                // Both ends are instruction indexes, not byte offsets: in a merged body a From
                // label on the instruction at index 2 gives StartPC 65536 + 2 = 65538, while a
                // fresh body gives 2.
                vm.StartPC = offset + mm.Block.IndexOfLabel(varSpec.FromLabel);
                vm.LastPC = offset + mm.Block.IndexOfLabel(varSpec.ToLabel);
                // The ?. skips a label that is not on any instruction, such as one after the last
                // instruction, so no range marker is added for it.
                mm.Block[varSpec.FromLabel]?.AddLabel(ByteCodeEngine.ClassDeconstructor.LABEL_PREFIX + vm.StartPC);
                mm.Block[varSpec.ToLabel]?.AddLabel(ByteCodeEngine.ClassDeconstructor.LABEL_PREFIX + vm.LastPC);
                // The variable is added even when it replaces a parameter, so the parameter and
                // its named copy share the same slot.
                mm.AddVariable(vm);
                // The table flag is set only when at least one .var other than this is present.
                mm.VariableTable = true;
            }

            // Runs last, once all variables are known, on both the fresh and the merged path, and
            // reports into the same message list.
            mm.AutoAllocate(messages);

            return mm;
        }

        private static CodeBlock BuildCodeBlock(JasminMethodSpec spec, List<AssemblyMessage> messages)
        {
            CodeBlock block = new CodeBlock();

            // 0 means the .limit was absent, so the CodeBlock keeps its own default instead of
            // being set to zero.
            if (spec.StackLimit > 0)
            {
                block.StackSize = spec.StackLimit;
            }

            if (spec.LocalsLimit > 0)
            {
                block.LocalAllocation = spec.LocalsLimit;
            }

            // Process instructions; handle pending labels by attaching them to
            // the instruction that follows.
            List<string> pendingLabels = new List<string>();

            // Each line may carry a label, an opcode, or both; labels that come before an opcode
            // are collected until an instruction is built.
            foreach (JasminInstructionLine line in spec.Instructions)
            {
                // Labels in a row all mark the same instruction.
                if (line.PendingLabel != null)
                {
                    // Added before the opcode check so that "L1: iload 0" puts L1 on that same
                    // iload.
                    pendingLabels.Add(line.PendingLabel);
                }

                if (line.Opcode == null)
                {
                    // Pure label line – will be attached to next instruction.
                    continue;
                }

                // A null result means the instruction was skipped, either unsupported or faulty;
                // its labels stay pending and move to the next instruction that builds, e.g. "L1:"
                // before a tableswitch ends up on the instruction after it.
                Instruction inst = BuildInstruction(line, messages);
                if (inst == null)
                {
                    continue;
                }

                foreach (string label in pendingLabels)
                {
                    inst.AddLabel(label);
                }
                // Cleared so each label is placed on exactly one instruction.
                pendingLabels.Clear();

                block.AddInstruction(inst);
            }

            // Every label a branch or a handler names must be defined in this body; one after the
            // last instruction marks none, so no branch can go to it, and a range that ends at it
            // runs to the end of the code.
            HashSet<string> defined = new HashSet<string>(spec.Instructions.Where(l => l.PendingLabel != null).Select(l => l.PendingLabel));
            // Only branch opcodes are checked here; label operands on other opcodes are not looked
            // at.
            foreach (JasminInstructionLine line in spec.Instructions)
            {
                // block[...] returns null when no built instruction carries the label: "goto End",
                // with End: as the last line, gives "No instruction at label", while "goto
                // Nowhere" gives "Undefined label".
                if (line.Opcode != null && s_opcodeBranch.Contains(line.Opcode) && line.Operands.Count >= 1 && block[line.Operands[0].Text] == null)
                {
                    EmitError(messages, (defined.Contains(line.Operands[0].Text) ? "No instruction at label: '" : "Undefined label: '") + line.Operands[0].Text + "'.", line.Line);
                }
            }

            // Exception handlers.
            foreach (JasminCatchSpec catchSpec in spec.Catches)
            {
                // Handler labels are checked only against the defined set, not against placement,
                // so a range ending at a trailing label passes here.
                foreach (string label in new[] { catchSpec.FromLabel, catchSpec.ToLabel, catchSpec.UsingLabel }.Where(l => !defined.Contains(l)))
                {
                    EmitError(messages, "Undefined label: '" + label + "'.", catchSpec.Line);
                }

                // "all" in any case gives a null class, which the handler takes as catch-any; any
                // other name is passed on in slash form.
                string exClass = catchSpec.ExceptionClass.ToLower() == "all" ? null : catchSpec.ExceptionClass;
                // The handler is added even when its labels were just reported, so the block stays
                // complete and the messages tell the caller.
                block.AddExceptionHandler(new ExceptionHandlerModel(catchSpec.FromLabel, catchSpec.ToLabel, catchSpec.UsingLabel, exClass));
            }

            foreach (JasminVarSpec varSpec in spec.Vars)
            {
                // Same check as for handlers; the variables themselves are built later in
                // BuildMethodModel.
                foreach (string label in new[] { varSpec.FromLabel, varSpec.ToLabel }.Where(l => !defined.Contains(l)))
                {
                    EmitError(messages, "Undefined label: '" + label + "'.", varSpec.Line);
                }
            }

            return block;
        }

        // -----------------------------------------------------------------
        // Instruction building
        // -----------------------------------------------------------------

        private static Instruction BuildInstruction(JasminInstructionLine line, List<AssemblyMessage> messages)
        {
            // The sets ignore case anyway; the lower-case form is what the opcode table and the ==
            // checks below need.
            string opcodeLower = line.Opcode.ToLowerInvariant();

            // Returning null makes BuildCodeBlock skip the line and carry its labels forward.
            if (s_opcodeUnsupported.Contains(opcodeLower))
            {
                EmitWarning(messages, "Opcode '" + line.Opcode + "' is not supported by this assembler and will be skipped.", line.Line);
                return null;
            }

            // Any name not in the opcode table is an Error, and the line adds no instruction.
            OpcodeDetail opcodeDetail = AssemblerUtil.LookupByText(opcodeLower);
            if (opcodeDetail == null)
            {
                EmitError(messages, "Unknown opcode: '" + line.Opcode + "'.", line.Line);
                return null;
            }

            // Made before the operands are read, so a faulty operand still returns this
            // instruction with no argument, and the error sits in the messages.
            Instruction inst = new Instruction(opcodeDetail.Value);

            // Dispatch on opcode family.
            if (s_opcodeVarSlot.Contains(opcodeLower))
            {
                int slot;
                // A slot may be given in hex: iload 0x2 reads slot 2.
                if (line.Operands.Count >= 1 && TryParseInt(line.Operands[0].Text, out slot))
                {
                    inst.AddSlotArgument(slot);
                }
                else
                {
                    EmitError(messages, "Expected slot index for '" + line.Opcode + "'.", line.Line);
                }
            }
            else if (s_opcodeIntImm.Contains(opcodeLower))
            {
                int imm;
                // Negative values pass too, e.g. bipush -1 gives -1.
                if (line.Operands.Count >= 1 && TryParseInt(line.Operands[0].Text, out imm))
                {
                    inst.AddIntegerArgument(imm);
                }
                else
                {
                    EmitError(messages, "Expected integer operand for '" + line.Opcode + "'.", line.Line);
                }
            }
            else if (s_opcodeField.Contains(opcodeLower))
            {
                // operand[0]: className/fieldName
                // operand[1]: field descriptor (may be a separate token)
                if (line.Operands.Count >= 2)
                {
                    string cls;
                    string fname;
                    // "java/lang/System/out" splits at the last slash into "java/lang/System" and
                    // "out".
                    SplitMemberRef(line.Operands[0].Text, out cls, out fname);
                    inst.AddFieldSpecArgument(cls, fname, line.Operands[1].Text);
                }
                else
                {
                    EmitError(messages, "Expected 'className/fieldName descriptor' operands for '" + line.Opcode + "'.", line.Line);
                }
            }
            else if (s_opcodeMethod.Contains(opcodeLower))
            {
                // Jasmin: invokevirtual java/lang/Object/toString()Ljava/lang/String;
                if (line.Operands.Count >= 1)
                {
                    string cls;
                    string mname;
                    string desc;
                    // "java/lang/Object/toString()Ljava/lang/String;" gives class
                    // java/lang/Object, name toString and descriptor ()Ljava/lang/String;. If the
                    // reference has no '(', an error is recorded and placeholder values are still
                    // added.
                    SplitMethodRef(line.Operands[0].Text, out cls, out mname, out desc, messages, line.Line);
                    inst.AddMethodSpecArgument(cls, mname, desc);
                }
                else
                {
                    EmitError(messages, "Expected 'className/methodName(descriptor)' operand for '" + line.Opcode + "'.", line.Line);
                }
            }
            else if (s_opcodeInterfaceMethod.Contains(opcodeLower))
            {
                // Jasmin: invokeinterface java/lang/Runnable/run()V
                if (line.Operands.Count >= 1)
                {
                    string cls;
                    string mname;
                    string desc;
                    // Same split as the plain invoke path, only the kind of argument differs.
                    SplitMethodRef(line.Operands[0].Text, out cls, out mname, out desc, messages, line.Line);
                    inst.AddInterfaceMethodSpecArgument(cls, mname, desc);
                }
                else
                {
                    EmitError(messages, "Expected 'className/methodName(descriptor)' operand for '" + line.Opcode + "'.", line.Line);
                }
            }
            else if (s_opcodeClassRef.Contains(opcodeLower))
            {
                if (line.Operands.Count >= 1)
                {
                    inst.AddClassArgument(line.Operands[0].Text);
                }
                else
                {
                    EmitError(messages, "Expected class name for '" + line.Opcode + "'.", line.Line);
                }
            }
            else if (s_opcodeBranch.Contains(opcodeLower))
            {
                if (line.Operands.Count >= 1)
                {
                    // The label is stored by name; whether it resolves is checked in
                    // BuildCodeBlock once the whole body is built.
                    inst.AddLabelArgument(line.Operands[0].Text);
                }
                else
                {
                    EmitError(messages, "Expected branch-target label for '" + line.Opcode + "'.", line.Line);
                }
            }
            else if (opcodeLower == "ldc" || opcodeLower == "ldc_w")
            {
                if (line.Operands.Count >= 1)
                {
                    // ldc and ldc_w share this path; the constant's type comes from the token
                    // kind, not from the opcode.
                    BuildLdcArgument(inst, line.Operands[0], messages, line.Line, wide: false);
                }
                else
                {
                    EmitError(messages, "Expected constant operand for '" + line.Opcode + "'.", line.Line);
                }
            }
            else if (opcodeLower == "ldc2_w")
            {
                if (line.Operands.Count >= 1)
                {
                    // wide only changes how a plain integer token is read: it becomes a long
                    // instead of an int.
                    BuildLdcArgument(inst, line.Operands[0], messages, line.Line, wide: true);
                }
                else
                {
                    EmitError(messages, "Expected long/double constant operand for 'ldc2_w'.", line.Line);
                }
            }
            else if (opcodeLower == "iinc")
            {
                // The slot comes first and then the signed increment, e.g. "iinc 1 -1" adds -1 to
                // slot 1.
                int slot, incr;
                if (line.Operands.Count >= 2 &&
                    TryParseInt(line.Operands[0].Text, out slot) &&
                    TryParseInt(line.Operands[1].Text, out incr))
                {
                    inst.AddSlotArgument(slot);
                    inst.AddIntegerArgument(incr);
                }
                else
                {
                    EmitError(messages, "Expected 'slot increment' operands for 'iinc'.", line.Line);
                }
            }
            else if (opcodeLower == "newarray")
            {
                if (line.Operands.Count >= 1)
                {
                    // A name GlassUtils cannot map gives BAD_TYPE and an error, and the
                    // instruction stays with no argument.
                    byte atype = GlassUtils.LookupArrayType(line.Operands[0].Text);
                    if (atype == GlassUtils.BAD_TYPE)
                    {
                        EmitError(messages, "Unknown primitive array type: '" + line.Operands[0].Text + "'.", line.Line);
                    }
                    else
                    {
                        inst.AddIntegerArgument(atype);
                    }
                }
                else
                {
                    EmitError(messages, "Expected primitive type name for 'newarray'.", line.Line);
                }
            }
            else if (opcodeLower == "multianewarray")
            {
                int dims;
                // Only the dimension count has to parse; the class operand is taken as written.
                if (line.Operands.Count >= 2 && TryParseInt(line.Operands[1].Text, out dims))
                {
                    inst.AddClassArgument(line.Operands[0].Text);
                    inst.AddIntegerArgument(dims);
                }
                else
                {
                    EmitError(messages, "Expected 'classRef dimensions' operands for 'multianewarray'.", line.Line);
                }
            }
            // All other opcodes (nop, pop, iadd, …) carry no operands and are handled
            // implicitly: the default opcode value alone is sufficient.

            return inst;
        }

        private static void BuildLdcArgument(Instruction inst, JasminToken tok, List<AssemblyMessage> messages, int line, bool wide)
        {
            // Parse failures become Error messages instead of going up to the catch-all in
            // AssembleClass or AssembleMethod.
            try
            {
                // The kind was set by the lexer from the word's shape, e.g. 5L is Long, 1.5f is
                // Float, 1.5 with no suffix is Double.
                switch (tok.Kind)
                {
                    case JasminTokenKind.StringLiteral:
                        // The text already has its quotes removed and its escapes resolved by the
                        // lexer.
                        inst.AddConstantArgument(tok.Text);
                        break;

                    case JasminTokenKind.LongLiteral:
                        // "10L" loses its suffix and gives the long 10.
                        inst.AddConstantArgument(ParseLong(tok.Text));
                        break;

                    case JasminTokenKind.FloatLiteral:
                        inst.AddConstantArgument(ParseFloat(tok.Text));
                        break;

                    case JasminTokenKind.DoubleLiteral:
                        inst.AddConstantArgument(ParseDouble(tok.Text));
                        break;

                    case JasminTokenKind.IntegerLiteral:
                        if (wide)
                        {
                            // Under ldc2_w a plain integer such as 5 is widened to long 5 so the
                            // constant is a long; one too big for an int is read as a long.
                            inst.AddConstantArgument(TryParseInt(tok.Text, out int intValue) ? intValue : ParseLong(tok.Text));
                        }
                        else
                        {
                            // Hex is read as a 32-bit pattern, so "0xFFFFFFFF" gives -1, while
                            // decimal "3000000000" throws OverflowException and becomes a range
                            // error.
                            inst.AddConstantArgument(ParseInt(tok.Text));
                        }
                        break;

                    default:
                        // A Word token, such as a bare class name, has no constant form here and
                        // gets this error.
                        EmitError(messages, "Unexpected ldc operand: '" + tok.Text + "'.", line);
                        break;
                }
            }
            catch (FormatException)
            {
                EmitError(messages, "Cannot parse ldc constant: '" + tok.Text + "'.", line);
            }
            catch (OverflowException)
            {
                EmitError(messages, "Constant value out of range: '" + tok.Text + "'.", line);
            }
        }

        // -----------------------------------------------------------------
        // Model object construction helpers
        // -----------------------------------------------------------------

        private static FieldModel BuildFieldModel(JasminFieldSpec spec, List<AssemblyMessage> messages)
        {
            FieldModel fm = new FieldModel();
            fm.Name = spec.Name;
            fm.Descriptor = spec.Descriptor;

            // Unknown field modifiers give warnings only, so the field is still added.
            ApplyFieldFlags(spec.Flags, fm, spec.Line, messages);

            // With no initial value, ConstantValue stays as the FieldModel sets it.
            if (spec.InitialValueToken != null)
            {
                JasminToken vt = spec.InitialValueToken;
                try
                {
                    object value;
                    if (vt.Kind == JasminTokenKind.StringLiteral)
                    {
                        value = vt.Text;
                    }
                    else if (vt.Kind == JasminTokenKind.LongLiteral)
                    {
                        value = ParseLong(vt.Text);
                    }
                    else if (vt.Kind == JasminTokenKind.FloatLiteral)
                    {
                        value = ParseFloat(vt.Text);
                    }
                    else if (vt.Kind == JasminTokenKind.DoubleLiteral)
                    {
                        value = ParseDouble(vt.Text);
                    }
                    else
                    {
                        // Every remaining token kind, including a Word, is parsed as an int, or as
                        // a long when too big for an int; a non-numeric value fails and lands in
                        // the warning below.
                        value = TryParseInt(vt.Text, out int intValue) ? intValue : ParseLong(vt.Text);
                    }

                    // The value takes the field's declared type and is its constant value, as one
                    // read from a class file is: a long, float or double keeps its own width, and a
                    // boolean, byte, char or short is held as an int.
                    Type type = fm.Descriptor switch
                    {
                        "J" => typeof(long), "F" => typeof(float), "D" => typeof(double),
                        _ => value is string ? typeof(string) : typeof(int)
                    };
                    // ChangeType moves the parsed value into the chosen type: descriptor J with
                    // token 5 gives the long 5, and descriptor Z with 1 gives the int 1. A string
                    // paired with J throws and ends in the warning.
                    fm.ConstantValue = new FieldConst { Data = Convert.ChangeType(value, type, CultureInfo.InvariantCulture) };
                }
                catch (Exception)
                {
                    // A bad initial value is a Warning, not an Error, so HasErrors stays false;
                    // the field keeps no constant value.
                    EmitWarning(messages, $"Could not parse field initial value '{vt.Text}' for field '{spec.Name}'.", spec.Line);
                }
            }

            return fm;
        }

        // -----------------------------------------------------------------
        // Flag application
        // -----------------------------------------------------------------

        private static void ApplyClassFlags(List<string> flags, ClassModel cm, int line, List<AssemblyMessage> messages)
        {
            foreach (string flag in flags)
            {
                switch (flag.ToLowerInvariant())
                {
                    case "public":     cm.Public = true;     break;
                    case "final":      cm.Final = true;      break;
                    case "abstract":   cm.Abstract = true;   break;
                    // interface also sets Abstract, so ".class interface Foo" is marked abstract
                    // without listing it.
                    case "interface":  cm.Interface = true; cm.Abstract = true; break;
                    case "enum":       cm.Enum = true;       break;
                    default:
                        // Modifiers not listed here, such as private or static on a class, give
                        // only a warning and are ignored.
                        EmitWarning(messages, "Unknown class modifier: '" + flag + "'.", line);
                        break;
                }
            }
        }

        private static void ApplyMethodFlags(List<string> flags, MethodModel mm, int line, List<AssemblyMessage> messages)
        {
            foreach (string flag in flags)
            {
                switch (flag.ToLowerInvariant())
                {
                    case "public":       mm.Public = true;       break;
                    case "private":      mm.Private = true;      break;
                    case "protected":    mm.Protected = true;    break;
                    case "static":       mm.Static = true;       break;
                    case "final":        mm.Final = true;        break;
                    case "abstract":     mm.Abstract = true;     break;
                    case "synchronized": mm.Synchronized = true; break;
                    case "native":       mm.Native = true;       break;
                    case "strict":       mm.Strict = true;       break;
                    case "varargs":      mm.Vararg = true;       break;
                    case "bridge":       mm.Bridge = true;       break;
                    default:
                        // Unknown method modifiers, such as synthetic, warn and set nothing.
                        EmitWarning(messages, "Unknown method modifier: '" + flag + "'.", line);
                        break;
                }
            }
        }

        private static void ApplyFieldFlags(List<string> flags, FieldModel fm, int line, List<AssemblyMessage> messages)
        {
            foreach (string flag in flags)
            {
                switch (flag.ToLowerInvariant())
                {
                    case "public":    fm.Public = true;    break;
                    case "private":   fm.Private = true;   break;
                    case "protected": fm.Protected = true; break;
                    case "static":    fm.Static = true;    break;
                    case "final":     fm.Final = true;     break;
                    case "volatile":  fm.Volatile = true;  break;
                    case "transient": fm.Transient = true; break;
                    default:
                        // Unknown field modifiers, such as synthetic, warn and set nothing.
                        EmitWarning(messages, "Unknown field modifier: '" + flag + "'.", line);
                        break;
                }
            }
        }

        // -----------------------------------------------------------------
        // Reference parsing helpers
        // -----------------------------------------------------------------

        /// <summary>Splits <c>className/memberName</c> into its two parts.</summary>
        private static void SplitMemberRef(string memberRef, out string className, out string memberName)
        {
            // The last slash is used so that package slashes stay in the class part.
            int lastSlash = memberRef.LastIndexOf('/');
            if (lastSlash < 0)
            {
                // A bare "count" gives an empty class name and the member name "count".
                className = string.Empty;
                memberName = memberRef;
            }
            else
            {
                className = memberRef.Substring(0, lastSlash);
                memberName = memberRef.Substring(lastSlash + 1);
            }
        }

        /// <summary>
        /// Splits a Jasmin method reference into class, name, and descriptor.
        ///
        /// Expected Jasmin form:  <c>className/methodName(descriptor)</c>
        /// e.g. <c>java/lang/Object/toString()Ljava/lang/String;</c>
        /// </summary>
        private static void SplitMethodRef(string methodRef, out string className, out string methodName, out string descriptor,
            List<AssemblyMessage> messages, int line)
        {
            // The first '(' starts the descriptor, since a method name holds no parentheses.
            int parenIndex = methodRef.IndexOf('(');
            if (parenIndex < 0)
            {
                // Placeholder values let the caller still add an argument, while the error marks
                // the line.
                EmitError(messages, "Method reference is missing a descriptor: '" + methodRef + "'.", line);
                className  = methodRef;
                methodName = "<error>";
                descriptor = "()V";
                return;
            }

            string namePart = methodRef.Substring(0, parenIndex);
            descriptor      = methodRef.Substring(parenIndex);

            // The slash is looked for only before the '(', so slashes inside the descriptor, as in
            // Ljava/lang/String;, are never taken as the split.
            int lastSlash = namePart.LastIndexOf('/');
            if (lastSlash < 0)
            {
                className  = string.Empty;
                methodName = namePart;
            }
            else
            {
                className  = namePart.Substring(0, lastSlash);
                methodName = namePart.Substring(lastSlash + 1);
            }
        }

        /// <summary>
        /// Splits a Jasmin method signature token of the form
        /// <c>methodName(descriptor)</c> (no class name) into name and descriptor.
        /// </summary>
        private static void SplitMethodSignatureToken(string sig, out string methodName, out string descriptor,
            List<AssemblyMessage> messages, int line)
        {
            // "run()V" gives name run and descriptor ()V; the result has no class part at all.
            int parenIndex = sig.IndexOf('(');
            if (parenIndex < 0)
            {
                EmitError(messages, "Method signature is missing a descriptor: '" + sig + "'.", line);
                methodName = sig;
                descriptor = "()V";
                return;
            }

            methodName = sig.Substring(0, parenIndex);
            descriptor = sig.Substring(parenIndex);
        }

        // -----------------------------------------------------------------
        // String / number helpers
        // -----------------------------------------------------------------

        /// <summary>Converts a slash-style internal name to dot-style (or leaves null unchanged).</summary>
        private static string SlashToDot(string s)
        {
            // Every slash is replaced: "java/lang/Object" gives "java.lang.Object".
            return s?.Replace('/', '.');
        }

        private static int ParseInt(string s)
        {
            // Support plain decimal and hexadecimal (0xFF) notation.
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // Base-16 parsing reads up to eight digits as a 32-bit pattern, so "0x80000000"
                // gives int.MinValue, and more digits throw OverflowException.
                return Convert.ToInt32(s.Substring(2), 16);
            }

            // NumberStyles.Integer allows a leading sign and surrounding spaces, so "-12" parses;
            // a signed hex such as "-0x10" lands here too and throws FormatException.
            return int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private static long ParseLong(string s)
        {
            // Strip trailing L/l suffix if present.
            string digits = s.EndsWith("L") || s.EndsWith("l") ? s.Substring(0, s.Length - 1) : s;
            // "0x10L" is cut to "0x10" above and gives 16; hex reads up to sixteen digits as a
            // 64-bit pattern.
            if (digits.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return Convert.ToInt64(digits.Substring(2), 16);
            }

            return long.Parse(digits, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private static float ParseFloat(string s)
        {
            // "1.5f" gives 1.5; the default float style also allows an exponent, e.g. "1e3f" gives
            // 1000.
            string digits = s.EndsWith("F") || s.EndsWith("f") ? s.Substring(0, s.Length - 1) : s;
            
            return float.Parse(digits, CultureInfo.InvariantCulture);
        }

        private static double ParseDouble(string s)
        {
            // Both D and F suffixes are removed, so "2.5d" and "2.5f" both give 2.5 here.
            string digits = s.EndsWith("D") || s.EndsWith("d") || s.EndsWith("F") || s.EndsWith("f") ? s.Substring(0, s.Length - 1) : s;
            
            return double.Parse(digits, CultureInfo.InvariantCulture);
        }

        /// <summary>Parse an int with plain or hex notation, storing result in <paramref name="val"/>.</summary>
        private static bool TryParseInt(string s, out int val)
        {
            // Mirrors ParseInt but returns false instead of throwing, which lets callers fall back
            // to ParseLong or report an error.
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    // "0x7F" gives 127; a hex value too long for 32 bits throws inside the try.
                    val = Convert.ToInt32(s.Substring(2), 16);
                    return true;
                }
                catch
                {
                    // Every hex failure, whether overflow or a bare "0x" with no digits, ends here
                    // with val 0.
                    val = 0;
                    return false;
                }
            }

            // A decimal too big for int, such as "3000000000", returns false, which is what sends
            // the ldc2_w and field paths to ParseLong.
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out val);
        }

        // -----------------------------------------------------------------
        // Message helpers
        // -----------------------------------------------------------------

        private static void EmitError(List<AssemblyMessage> messages, string msg, int line)
        {
            // Error severity makes HasErrors true but does not stop building; only Critical
            // messages do that in AssembleClass and AssembleMethod.
            messages.Add(new AssemblyMessage(msg, AssemblyMessageSeverity.Error, line));
        }

        private static void EmitWarning(List<AssemblyMessage> messages, string msg, int line)
        {
            // Warnings are left out of HasErrors, so results with only warnings count as
            // successful.
            messages.Add(new AssemblyMessage(msg, AssemblyMessageSeverity.Warning, line));
        }

        private static void EmitInfo(List<AssemblyMessage> messages, string msg, int line)
        {
            // Information severity, the lowest in AssemblyMessageSeverity, is also left out of
            // HasErrors.
            messages.Add(new AssemblyMessage(msg, AssemblyMessageSeverity.Information, line));
        }
    }
}
