/*
 * Decodes a method's bytecode into Opcode objects with typed operands, readable operand views and
 * generated jump labels. Disassemble walks the code array once, taking each opcode's operand
 * layout from the argument-type map or, for the two switch instructions, building it from the
 * switch header. Constant-pool operands are turned into text through the ClassEditor, by
 * DetermineMethodSpec, DetermineFieldSpec and the constant lookups. Jump targets are named by
 * FindLabelName, which shares one labels dictionary per call and a static counter across calls;
 * after the walk, exception-table offsets get labels and each label is attached to the opcode at
 * its PC.
 */
using RENSAREN.IO.DataBag;
using System.Text;

#nullable disable
#pragma warning disable IDE1006, CS0067, CS0067

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public class MethodDisassembler : ArgumentTypes
    {
        /// <summary>
        /// Shared by every call and only ever incremented, so label numbers continue from one
        /// disassembled method to the next rather than restarting at label_0.
        /// </summary>
        private static int labelCount;

        /// <summary>
        /// A method with no code attribute returns an empty body and the empty exception table
        /// created below.
        /// </summary>
        public static DisassemblyResult Disassemble(MethodEditor me, ClassEditor ce)
        {
            List<Opcode> body = new List<Opcode>();
            List<ExceptionTableEntry> exceptionTable = new List<ExceptionTableEntry>();
            ExceptionTableEntry ete = null;

            byte[] codeArray = null;
            CodeAttributeInfo cai = me.CodeAttribute;
            int argi = 0;
            int op = 0;
            Opcode opx = null;
            // Maps each opcode to the ordered kinds of its operands; the switch instructions get
            // their layouts built per instance below.
            var argTypeMap = ArgumentUtils.GetArgumentTypeMap();
            int[] argtypes = null;
            bool wideFlag = false;

            PrimitiveBag x = null;
            Argument argx = null;
            ushort ushortArg = 0;
            int intArg = 0x0;
            byte byteArg = 0x0;
            bool stepFlag = true;

            //keep the values of the `dest` in the labels, signifying the type of the value found in the `dest`
            string argExtra = null;
            BCEConstantWrapper bw = null;
            StringBuilder typeAndValue = null;
            int dest = 0; //used to keep the value of a jump instruction. 

            // PC to label name, shared by branch operands and exception entries so one target gets
            // one name wherever it is referenced.
            Dictionary<int, string> labels = new Dictionary<int, string>();
            // Byte offset of the next unread byte from the start of the code, advanced by hand
            // alongside the reads; it gives each opcode its PC and drives switch alignment.
            int cursor = 0;
            int lookupUB = 0x0;
            int lookupLB = 0x0;
            int lookupNumPairs = 0x0;
            int index = 0x0;

            if (cai != null)
            {
                codeArray = cai.CodeArray;
                exceptionTable = cai.ExceptionTable;

                x = new PrimitiveBag(codeArray);
                x.Flip();

                while (x.Position < x.Length)
                {
                    stepFlag = true;
                    // Read as 0 to 255 so it can be compared with the opcode values and passed to
                    // the factory.
                    op = unsigned(x.Get());

                    //is this a wide instruction?
                    if (op == (int)OpcodeByteValue.WIDE)
                    {
                        // The prefix creates no opcode and does not move cursor; the next opcode
                        // accounts for both bytes and reads a VARIABLE or BYTE operand as two
                        // bytes.
                        wideFlag = true;
                        continue;
                    }

                    try
                    {
                        //Create the opcode instance.
                        opx = OpcodeFactory.NewInstance(op);
                    }
                    catch (Exception)
                    {
                        // Any failure in the factory is reported as an ArgumentException carrying
                        // the opcode value and its offset.
                        throw new ArgumentException("Invalid opcode found: " + op + " at position: " + cursor);
                    }

                    // A switch's operands start on a 4-byte boundary, so it is written with its padding.
                    opx.Padding = op == (int)OpcodeByteValue.TABLESWITCH || op == (int)OpcodeByteValue.LOOKUPSWITCH;
                    //set the addressed value of the instruction
                    opx.PC = cursor;
                    opx.Addressed = false;
                    opx.Wide = wideFlag;
                    // A wide instruction's PC is the offset of its prefix, since cursor did not
                    // move when the prefix was read: a prefix at 10 gives PC 10 and cursor 12
                    // before the operands.
                    cursor += wideFlag ? 2 : 1; //increment past the opcode and its wide prefix

                    body.Add(opx);
                    // An opcode missing from the map leaves argtypes null, which becomes an empty
                    // array below; for the two switches this value is replaced.
                    argTypeMap.TryGetValue((OpcodeByteValue)(byte)op, out argtypes);

                    //a tableswitch contains switch argument data
                    if (op == (int)OpcodeByteValue.TABLESWITCH)
                    {
                        //the next three bytes are alignment bytes. Omit them
                        while (cursor % 4 != 0)
                        {
                            // Padding is counted from the start of the code array: a tableswitch
                            // at PC 5 leaves cursor at 6, so two bytes are skipped and the
                            // operands start at 8.
                            x.Get();
                            cursor++;
                        }

                        //there are three known arguments to this instruction, default value, low and high value.
                        x.Mark();
                        // Mark and Reset peek at default, low and high without consuming them, so
                        // the operand loop reads the same twelve bytes again as WIDE_LABEL,
                        // INTEGER, INTEGER.
                        x.GetInt();
                        lookupLB = x.GetInt();
                        lookupUB = x.GetInt();
                        x.Reset(); //back to beginning. We had to peek at some numbers

                        // Computed in long so extreme bounds cannot overflow int. Low 1 and high 3
                        // give 3 entries, which need 12 + 3 * 4 = 24 bytes left; high below low
                        // makes the count negative and is rejected.
                        long tableEntries = (long)lookupUB + 1 - lookupLB;
                        if (tableEntries < 0 || 12 + tableEntries * 4 > (long)(x.Length - x.Position))
                        {
                            throw new ArgumentException("Invalid tableswitch range: " + lookupLB + " to " + lookupUB + " at position: " + opx.PC);
                        }

                        index = (int)tableEntries;
                        // Low 1 and high 3 give six slots: default, low, high and three jump
                        // offsets.
                        argtypes = new int[index + 3];
                        // A WIDE_LABEL is a 4-byte relative jump and an INTEGER a plain 4-byte int.
                        argtypes[0] = WIDE_LABEL;  //default jump destination
                        argtypes[1] = INTEGER;  //low value
                        argtypes[2] = INTEGER;  //high value
                        for (argi = 0; argi < index; argi++)
                        {
                            //jump offsets
                            argtypes[argi + 3] = WIDE_LABEL;
                        }
                    }

                    //Special instruction that contains a lookup table. Argument types are variable.
                    if (op == (int)OpcodeByteValue.LOOKUPSWITCH)
                    {
                        //the next three bytes are alignment bytes. Omit them
                        while (cursor % 4 != 0)
                        {
                            // Same alignment rule as for tableswitch.
                            x.Get();
                            cursor++;
                        }

                        //there are two known arguments to this instruction, number of matches and default value.
                        x.Mark();
                        // Peeks at default and the pair count without consuming them, so both are
                        // read again as operands.
                        x.GetInt();
                        lookupNumPairs = x.GetInt();
                        x.Reset();

                        // Needs 8 header bytes plus 8 per pair, computed in long so a large count
                        // cannot overflow; 2 pairs need 24 bytes left.
                        if (lookupNumPairs < 0 || 8 + (long)lookupNumPairs * 8 > (long)(x.Length - x.Position))
                        {
                            throw new ArgumentException("Invalid lookupswitch pair count: " + lookupNumPairs + " at position: " + opx.PC);
                        }

                        //an array that can fit any combination of value types, though a well-formed instruction will alternate
                        //equality-offset pairs
                        argtypes = new int[(lookupNumPairs*2)+2];
                        // Two pairs give six slots: WIDE_LABEL, INTEGER, then KEY and WIDE_LABEL
                        // twice, filled from index 2 in steps of two.
                        argtypes[0] = WIDE_LABEL;
                        argtypes[1] = INTEGER;

                        for(argi=2;argi<argtypes.Length-1;argi+=2)
                        {
                            //creates a lookup table in the form of integer-jump-offset-pair-lists
                            argtypes[argi] = KEY;
                            argtypes[argi + 1] = WIDE_LABEL;
                        }
                    }

                    // With no operands only the opcode byte is consumed.
                    if (argtypes == null)
                    {
                        argtypes = new int[0];
                    }

                    // Reads operands in map order; stepFlag lets an operand end the loop early.
                    for (argi = 0; stepFlag && argi < argtypes.Length; argi++)
                    {
                        switch (argtypes[argi])
                        {
                            // VARIABLE and BYTE operands are read as one byte or, after a wide
                            // prefix, as two.
                            case VARIABLE:
                                argx = new Argument();
                                argx.Type = argtypes[argi];

                                // iload 5 takes one byte; after wide, iload 300 takes two, kept
                                // unsigned.
                                if (wideFlag)
                                {
                                    ushortArg = x.GetUnsignedShort();
                                    argx.Width = 2;
                                    argx.Value = ushortArg;
                                }
                                else
                                {
                                    byteArg = x.Get();
                                    argx.Width = 1;
                                    argx.Value = byteArg;
                                }

                                argx.IntegerFlag = true;
                                opx.AddArg(argx);
                                break;
                            case BYTE:
                                argx = new Argument();
                                argx.Type = argtypes[argi];

                                // Stored signed: a byte 0xFF becomes -1, and after wide the two
                                // bytes become a signed short.
                                if (wideFlag)
                                {
                                    ushortArg = x.GetUnsignedShort();
                                    argx.Width = 2;
                                    argx.Value = (short)ushortArg;
                                }
                                else
                                {
                                    byteArg = x.Get();
                                    argx.Width = 1;
                                    argx.Value = (sbyte)byteArg;
                                }

                                argx.IntegerFlag = true;
                                opx.AddArg(argx);
                                break;
                            // Always two bytes, signed: 0xFFFE gives -2.
                            case SHORT:
                                argx = new Argument();
                                argx.Type = argtypes[argi];
                                ushortArg = x.GetUnsignedShort();
                                argx.Width = 2;
                                argx.Value = (short)ushortArg;
                                argx.IntegerFlag = true;
                                opx.AddArg(argx);
                                break;
                            // A plain four-byte signed int, such as a tableswitch's low and high
                            // bounds or a lookupswitch's pair count.
                            case INTEGER:
                                argx = new Argument();
                                argx.Type = argtypes[argi];
                                intArg = x.GetInt();
                                argx.Width = 4;
                                argx.Value = intArg;
                                argx.IntegerFlag = true;
                                opx.AddArg(argx);
                                break;
                            case LABEL:
                                argx = new Argument();
                                argx.Type = argtypes[argi];
                                ushortArg = x.GetUnsignedShort();
                                argx.DestinationFlag = true;
                                argx.Value = ushortArg;
                                argx.Width = 2;

                                // The offset is signed, so a backward 2-byte branch gives a
                                // destination before PC.
                                dest = opx.PC + (short)ushortArg;
                                // A goto at PC 20 with bytes FF F6 has offset -10, so dest is 10.
                                // FindLabelName records a new name itself, so a later jump to 10
                                // reuses it.
                                argExtra = FindLabelName(labels, dest);
                                argx.View = argExtra;

                                opx.AddArg(argx);
                                break;
                            case WIDE_LABEL:
                                argx = new Argument();
                                argx.Type = argtypes[argi];
                                intArg = x.GetInt();
                                argx.DestinationFlag = true;
                                argx.Value = intArg;   //relative jump offset
                                argx.Width = 4;

                                // The offset is relative to the instruction's own PC, not to
                                // cursor: a tableswitch at PC 4 whose default is 40 targets 44.
                                dest = opx.PC + intArg;
                                argExtra = FindLabelName(labels, dest);
                                labels[dest] = argExtra;
                                argx.View = argExtra;

                                opx.AddArg(argx);
                                break;
                            case METHOD_SPEC:
                                argx = new Argument();
                                argx.Type = argtypes[argi];
                                ushortArg = x.GetUnsignedShort();
                                argx.Value = ushortArg;
                                argx.Width = 2;
                                // The view is the resolved method text from DetermineMethodSpec,
                                // not the raw pool index.
                                argx.View = DetermineMethodSpec(ushortArg, ce);
                                opx.AddArg(argx);
                                break;
                            case INTERFACE_METHOD_SPEC:
                                argx = new Argument();
                                argx.Type = argtypes[argi];
                                ushortArg = x.GetUnsignedShort();
                                argx.Value = ushortArg;
                                argx.Width = 2;
                                argx.View = DetermineMethodSpec(ushortArg, ce);
                                opx.AddArg(argx);

                                // the count and the zero byte that follow are kept, so the opcode writes them again
                                opx.AddArg(x.Get());
                                opx.AddArg(x.Get());
                                // These two bytes are added here and the index's Width of 2 at the
                                // end of the loop, four operand bytes in all.
                                cursor += 2;
                                break;
                            case INVOKE_DYNAMIC_SPEC:
                                argx = new Argument();
                                argx.Type = argtypes[argi];
                                ushortArg = x.GetUnsignedShort();
                                argx.Value = ushortArg;
                                argx.Width = 2;
                                opx.AddArg(argx);

                                // The two zero bytes that follow are kept and added to cursor
                                // separately, as in case 8.
                                opx.AddArg(x.GetUnsignedShort());
                                // With the Width of 2 added after the case, cursor moves four
                                // bytes for this instruction.
                                cursor += 2;
                                break;
                            case FIELD_SPEC:
                                argx = new Argument();
                                argx.Type = argtypes[argi];
                                ushortArg = x.GetUnsignedShort();
                                argx.Value = ushortArg;
                                argx.Width = 2;
                                // The view is "class.name type" text from DetermineFieldSpec.
                                argx.View = DetermineFieldSpec(ushortArg, ce);
                                opx.AddArg(argx);

                                //this stop signifies that no more read attempts can be made
                                stepFlag = false;
                                break;
                            case CLASS:
                                argx = new Argument();
                                argx.Type = argtypes[argi];
                                ushortArg = x.GetUnsignedShort();
                                argx.Value = unsigned(ushortArg);
                                argx.Width = 2;

                                // The class constant's slash name is shown in dotted form.
                                argExtra = ce.GetClassConstantsValue(unsigned(ushortArg));
                                argx.View = BCEUtils.ExternalClassName(argExtra);
                                opx.AddArg(argx);
                                break;
                            case SMALL_CLASS:
                                argx = new Argument();
                                argx.Type = argtypes[argi];
                                byteArg = x.Get();
                                argx.Value = byteArg;
                                argx.Width = 1;

                                // The byte is a newarray element-type code; one missing from the
                                // table gives a null view.
                                argExtra = BCEUtils.FindArrayType(byteArg);
                                argx.View = argExtra;
                                opx.AddArg(argx);
                                break;
                            // A one-byte pool index; the view is the constant's value, with
                            // strings in double quotes and chars in single quotes.
                            case CONSTANT:
                                argx = new Argument();
                                argx.Type = argtypes[argi];
                                byteArg = x.Get();
                                argx.Width = 1;
                                argx.Value = unsigned(byteArg);
                                argx.IntegerFlag = false;

                                bw = ce.GetConstantsValue(unsigned(byteArg));
                                typeAndValue = new StringBuilder();

                                // The double and long branches append the value just as the final
                                // branch does.
                                if (bw.ValuesClass.Name.Equals("java.lang.String"))
                                {
                                    typeAndValue.Append("\"");
                                    typeAndValue.Append(bw.Value);
                                    typeAndValue.Append("\"");
                                }
                                else if (bw.ValuesClass.Name.Equals("double"))
                                {
                                    typeAndValue.Append(bw.Value);
                                }
                                else if (bw.ValuesClass.Name.Equals("long"))
                                {
                                    typeAndValue.Append(bw.Value);
                                }
                                else if (bw.ValuesClass.Name.Equals("char"))
                                {
                                    typeAndValue.Append("'");
                                    typeAndValue.Append(bw.Value);
                                    typeAndValue.Append("'");
                                }
                                else
                                {
                                    typeAndValue.Append(bw.Value);
                                }

                                argx.View = typeAndValue.ToString();
                                opx.AddArg(argx);
                                break;
                            // Same as CONSTANT but with a two-byte pool index.
                            case WIDE_CONSTANT:
                                argx = new Argument();
                                argx.Type = argtypes[argi];
                                ushortArg = x.GetUnsignedShort();
                                argx.Width = 2;
                                argx.Value = unsigned(ushortArg);
                                argx.IntegerFlag = false;

                                bw = ce.GetConstantsValue(unsigned(ushortArg));
                                typeAndValue = new StringBuilder();

                                if (bw.ValuesClass.Name.Equals("java.lang.String"))
                                {
                                    typeAndValue.Append("\"");
                                    typeAndValue.Append(bw.Value);
                                    typeAndValue.Append("\"");
                                }
                                else if (bw.ValuesClass.Name.Equals("double"))
                                {
                                    typeAndValue.Append(bw.Value);
                                }
                                else if (bw.ValuesClass.Name.Equals("long"))
                                {
                                    typeAndValue.Append(bw.Value);
                                }
                                else if (bw.ValuesClass.Name.Equals("char"))
                                {
                                    typeAndValue.Append("'");
                                    typeAndValue.Append(bw.Value);
                                    typeAndValue.Append("'");
                                }
                                else
                                {
                                    typeAndValue.Append(bw.Value);
                                }

                                argx.View = typeAndValue.ToString();
                                opx.AddArg(argx);
                                break;
                            case KEY:
                                argx = new Argument();
                                argx.Type = argtypes[argi];

                                intArg = x.GetInt();
                                argx.Width = 4;
                                argx.Value = intArg;
                                argx.IntegerFlag = true;

                                // The trailing " : " leaves room for the jump label that follows
                                // each key.
                                argx.View = intArg.ToString() + " : ";
                                opx.AddArg(argx);
                                break;
                            // An operand kind with no case stops disassembly, naming the kind and
                            // its slot in argtypes.
                            default:
                                throw new ArgumentException("Invalid argument type input: " + argtypes[argi] + " at position: " + argi);
                        }
                        // argx is the last Argument made in the case, so cursor moves by its
                        // width; bytes read outside an Argument are added inside the case.
                        cursor += argx.Width;
                    }

                    // The prefix affects only the instruction right after it.
                    wideFlag = false;
                }
            }

            // Runs before labels are attached, so start, end and handler offsets that no branch
            // targets still get names that the next loop puts on instructions.
            for (argi = 0; argi < exceptionTable.Count; argi++)
            {
                ete = exceptionTable[argi];

                argExtra = FindLabelName(labels, ete.StartPc);
                ete.StartLabel = argExtra;

                argExtra = FindLabelName(labels, ete.EndPc);
                ete.EndLabel = argExtra;

                argExtra = FindLabelName(labels, ete.HandlerPc);
                ete.HandlerLabel = argExtra;

                // The catch type index is resolved as a class constant and shown dotted.
                argExtra = BCEUtils.ExternalClassName(ce.GetClassConstantsValue(ete.CatchType));
                ete.CatchTypeClass = argExtra;
            }

            for (argi = 0; argi < body.Count; argi++)
            {
                opx = body[argi];

                //labels lookup from dictionary
                labels.TryGetValue(opx.PC, out argExtra);

                // TryGetValue leaves argExtra null when the PC has no label. A label whose PC
                // starts no instruction, such as an end offset equal to the code length, is
                // attached to nothing.
                if (argExtra != null)
                {
                    opx.AddLabel(argExtra);
                }
            }

            return new DisassemblyResult(body, exceptionTable);
        }

        /// <summary>
        /// Returns the name already given to destination, or makes the next label_N from the static
        /// counter and records it, so every reference to one offset shares a name.
        /// </summary>
        private static string FindLabelName(Dictionary<int, string> labels, int destination)
        {
            string labelName;
            labels.TryGetValue(destination, out labelName);

            if (labelName == null)
            {
                labelName = "label_" + labelCount++;
                labels[destination] = labelName;
            }

            return labelName;
        }

        /// <summary>
        /// Widens to int; the mask keeps the value as is, since byte and ushort are already
        /// unsigned.
        /// </summary>
        private static int unsigned(byte val)
        {
            return 0xff & val;
        }

        private static int unsigned(ushort val)
        {
            return 0xffff & val;
        }

        /// <summary>
        /// Resolves a Methodref or InterfaceMethodref pool index to
        /// "qualified.class.name(params):return", with parameters from FindCodeView2 and the return
        /// type from FindFieldCodeView. A constructor named &lt;init&gt; shows the simple class
        /// name, so one of java.util.ArrayList with return descriptor V reads as
        /// java.util.ArrayList.ArrayList(...):void.
        /// </summary>
        private static string DetermineMethodSpec(ushort inputIndex, ClassEditor ce)
        {
            int index = unsigned(inputIndex);

            //type info
            ushort classIndex = 0;
            ushort nameAndTypeIndex = 0;

            //method info,actual resolved values
            ushort nameIndex = 0;
            ushort descriptorIndex = 0;

            PoolEntry jpe = null;
            string className = null, name = null, qualifiedClassName = null;
            string typeSpec = null;

            jpe = ce.GetConstant(index);

            if (jpe is MethodReferencePoolEntry)
            {
                MethodReferencePoolEntry ci = (MethodReferencePoolEntry)jpe;
                classIndex = ci.ClassIndex;
                nameAndTypeIndex = ci.NameAndTypeIndex;
            }
            else if (jpe is InterfaceMethodReferencePoolEntry)
            {
                InterfaceMethodReferencePoolEntry ci = (InterfaceMethodReferencePoolEntry)jpe;
                classIndex = ci.ClassIndex;
                nameAndTypeIndex = ci.NameAndTypeIndex;
            }
            else
            {
                // Any other entry kind at the index is rejected.
                throw new ArgumentException("Pool index does not reference a method specification.");
            }

            // The cast throws InvalidCastException if the entry at that index is not a
            // name-and-type entry.
            NameAndTypePoolEntry jpe_NameAndType = (NameAndTypePoolEntry)ce.GetConstant(unsigned(nameAndTypeIndex));
            nameIndex = jpe_NameAndType.NameIndex;
            descriptorIndex = jpe_NameAndType.DescriptorIndex;

            qualifiedClassName = BCEUtils.ExternalClassName(ce.GetClassConstantsValue(unsigned(classIndex)));

            className = BCEUtils.FindSimpleClassName(qualifiedClassName);
            name = ce.GetUtfConstantsValue(unsigned(nameIndex));

            string md = ce.GetUtfConstantsValue(unsigned(descriptorIndex));

            if (name.Equals("<init>"))
            {
                name = className;
            }

            typeSpec = BCEUtils.FindCodeView2(md);

            ClassFileMethodDescriptor md2 = new ClassFileMethodDescriptor(md);
            String retType = BCEUtils.FindFieldCodeView(md2.GetReturns().ToString());

            return qualifiedClassName + "." + name + typeSpec + ":" + retType;
        }

        /// <summary>
        /// Resolves a Fieldref pool index to "class.name type": field out of java/lang/System with
        /// descriptor Ljava/io/PrintStream; gives "java.lang.System.out java.io.PrintStream".
        /// </summary>
        private static string DetermineFieldSpec(ushort inputIndex, ClassEditor ce)
        {
            int index = unsigned(inputIndex);

            //type info
            ushort classIndex = 0;
            ushort nameAndTypeIndex = 0;

            //method info
            ushort nameIndex = 0;
            ushort descriptorIndex = 0;

            String ret = null;
            String name = null;

            PoolEntry jpe = null;
            string className = null;

            jpe = ce.GetConstant(index);

            // The cast throws InvalidCastException when the index holds anything but a field
            // reference.
            FieldReferencePoolEntry ci = (FieldReferencePoolEntry)jpe;
            classIndex = ci.ClassIndex;
            nameAndTypeIndex = ci.NameAndTypeIndex;

            NameAndTypePoolEntry nat = (NameAndTypePoolEntry)ce.GetConstant(unsigned(nameAndTypeIndex));
            nameIndex = nat.NameIndex;
            descriptorIndex = nat.DescriptorIndex;

            className = BCEUtils.ExternalClassName(ce.GetClassConstantsValue(unsigned(classIndex)));
            name = ce.GetUtfConstantsValue(unsigned(nameIndex));
            ret = BCEUtils.FindFieldCodeView(ce.GetUtfConstantsValue(unsigned(descriptorIndex)));

            return className + "." + name + " " + ret;
        }
    }
}
