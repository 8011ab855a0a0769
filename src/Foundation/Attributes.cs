using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RENSAREN.IO.DataBag;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public class AttributeInfo
    {
        private string name;
        private ushort nameIndex;

        public AttributeInfo()
        {
        }

        /// <summary>
        /// Returns a string representation of this object.
        /// </summary>
        /// <returns>
        /// A string representation of the object.
        /// </returns>
        public override string ToString()
        {
            return "Name Index=" + nameIndex;
        }

        /// <summary>
        /// Output the stream of bytes that describe this attribute info
        /// in the class file being constructed.
        /// </summary>
        /// <param name="pb"></param>
        public virtual void Output(PrimitiveBag pb)
        {
            pb.PutUnsignedShort(nameIndex);
        }

        /// <summary>
        /// Input the stream of bytes that describe this attribute info
        /// in the class file being viewed/edited.
        /// </summary>
        /// <param name="pb"></param>
        public virtual void Input(PrimitiveBag pb)
        {
            nameIndex = pb.GetUnsignedShort();
        }

        /// <summary>
        /// Provides access to the name of the attribute.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = (value);
            }
        }

        /// <summary>
        /// Provides access to the attribute_name_index field.
        /// </summary>
        public ushort NameIndex
        {
            get
            {
                return nameIndex;
            }
            set
            {
                nameIndex = value;
            }
        }
    }

    /// <summary>
    /// This class represents the Generic attribute_info struct in the
    /// Java class format.
    /// 
    ///		attribute_info {
    ///			u2 attribute_name_index;
    ///			u4 attribute_length;
    ///			u1 info[attribute_length];
    ///		}
    /// 	
    /// A body of bytes used mainly as a holding place while an attribute
    /// is being read into an output source.
    /// </summary>
    public class GenericAttributeInfo : AttributeInfo
    {
        private byte[] data;

        public GenericAttributeInfo()
        {
        }

        /// <summary>
        /// Output the stream of bytes that describe this attribute info
        /// in the class file being constructed.
        /// </summary>
        /// <param name="pb"></param>
        public override void Output(PrimitiveBag pb)
        {
            base.Output(pb);
            pb.PutInt(data.Length);
            pb.Put(data);
        }

        /// <summary>
        /// Input the stream of bytes that describe this attribute info
        /// in the class file being viewed/edited.
        /// </summary>
        /// <param name="pb"></param>
        public override void Input(PrimitiveBag pb)
        {
            int data_length = 0;
            base.Input(pb);
            data_length = pb.GetInt();
            if (data_length < 0 || data_length > pb.Length)
                throw new System.IO.InvalidDataException("Attribute length " + data_length + " is outside the bounds of the available data.");
            data = new byte[data_length];
            pb.Get(data);
        }

        /// <summary>
        /// Returns a string representation of this object.
        /// </summary>
        /// <returns>
        /// A string representation of the object.
        /// </returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            int ctr = 0;
            if (Data != null)
            {
                for (int i = 0; i < Data.Length; ++i)
                {
                    sb.Append(Data[i].ToString("X2"));
                    ctr++;
                    if (ctr == 16)
                    {
                        ctr = 0;
                        sb.AppendLine();
                    }
                    else
                    {
                        sb.Append(" ");
                    }
                }
            }
            else
                sb.Append("null");

            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Provides access to the raw contents for this Generic attribute.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }
    }

    /// <summary>
    /// This class represents the ConstantValue{Index} attribute_info struct in the
    /// Java class format.
    /// 
    /// 	attribute_info {
    ///			u2 attribute_name_index;
    ///			u4 attribute_length;
    ///			u1 info[attribute_length];
    ///	    }
    ///		
    /// Note: the attribute length is always written as 2. attribute_name_index points
    /// to the string "ConstantValue", while the value for value_index points to the constant pool.
    ///	}
    /// </summary>
    public class ConstantAttributeInfo : AttributeInfo
    {
        private ushort valueIndex;

        public ConstantAttributeInfo()
        {
            Name = "ConstantValue";
        }

        /// <summary>
        /// Constructs a <see cref="ConstantAttributeInfo"/> instance based on a
        /// <see cref="GenericAttributeInfo"/> object.
        /// </summary>
        /// <param name="gai"></param>
        public ConstantAttributeInfo(GenericAttributeInfo gai)
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            pb.Put(gai.Data);
            pb.Flip();
            Name = "ConstantValue";
            NameIndex = gai.NameIndex;
            valueIndex = pb.GetUnsignedShort();
        }

        /// <summary>
        /// Output the stream of bytes that describe this attribute info
        /// in the class file being constructed.
        /// </summary>
        /// <param name="pb"></param>
        public override void Output(PrimitiveBag pb)
        {
            base.Output(pb);
            // A ConstantValue body is always one two-byte constant pool index.
            pb.PutInt(2);
            pb.PutUnsignedShort(valueIndex);
        }

        /// <summary>
        /// Provides access to the value_index  field.
        /// </summary>
        public ushort ValueIndex
        {
            get
            {
                return valueIndex;
            }
            set
            {
                valueIndex = value;
            }
        }
    }

    /// <summary>
    /// This class represents the Exceptions attribute_info struct in the
    /// the Java class format.
    /// 
    /// 	attribute_info {
    ///			u2 attribute_name_index;
    ///			u4 attribute_length;
    ///			u1 info[attribute_length];
    ///	    }
    ///		
    /// Note: the raw class format does not place the attribute length apart
    /// from the raw fields. 
    ///	}
    /// </summary>
    public class ExceptionsAttributeInfo : AttributeInfo
    {
        private int numberOfExceptions;
        private ushort[] exceptionIndexTable = new ushort[0];

        public ExceptionsAttributeInfo()
        {
            Name = "Exceptions";
        }

        public ExceptionsAttributeInfo(GenericAttributeInfo gai)
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            int i = 0;
            pb.Put(gai.Data);
            pb.Flip();
            Name = "Exceptions";
            NameIndex = gai.NameIndex;

            try
            {
                numberOfExceptions = pb.GetUnsignedShort();
                exceptionIndexTable = new ushort[numberOfExceptions];
                for (i = 0; (i < numberOfExceptions); i++)
                {
                    exceptionIndexTable[i] = pb.GetUnsignedShort();
                }
            }
            catch (BagUnderflowException)
            {
                Console.WriteLine("Could not determine exceptions attribute information.");
            }
        }

        /// <summary>
        /// Adds an exception index to the table. This method assumes that index refers
        /// to a type constant pool entry, and that it represents a class.
        /// </summary>
        public void AddExceptionIndex(ushort index)
        {
            // Grows the table by one each call, copying the existing indexes; no check for
            // duplicates is made.
            ushort[] newExceptionIndexTable = new ushort[numberOfExceptions + 1];
            if (numberOfExceptions > 0)
            {
                Array.Copy(exceptionIndexTable, 0, newExceptionIndexTable, 0, numberOfExceptions);
            }
            newExceptionIndexTable[numberOfExceptions] = index;
            numberOfExceptions = (ushort)newExceptionIndexTable.Length;
            exceptionIndexTable = newExceptionIndexTable;
        }

        /// <summary>
        /// Output the stream of bytes that describe this attribute info
        /// in the class file being constructed.
        /// </summary>
        /// <param name="pb"></param>
        public override void Output(PrimitiveBag pb)
        {
            base.Output(pb);
            int i = 0;
            // Two bytes per class index plus the two-byte count, e.g. 3 exceptions give 8.
            int length = (numberOfExceptions * 2) + 2;
            pb.PutInt(length);
            pb.PutUnsignedShort((ushort)numberOfExceptions);
            for (i = 0; (i < numberOfExceptions); i++)
            {
                pb.PutUnsignedShort(exceptionIndexTable[i]);
            }
        }

        /// <summary>
        /// Returns the exception index table, though no copy is made.
        /// </summary>
        public ushort[] GetThrownExceptionIndexTable()
        {
            return exceptionIndexTable;
        }
    }

    /// <summary>
    /// This class represents the SourceFile attribute_info struct in the
    /// the Java class format.
    /// 
    /// 	attribute_info {
    ///			u2 attribute_name_index;
    ///			u4 attribute_length;
    ///			u1 info[attribute_length];
    ///	    }
    ///		
    /// Note: the raw class format does not place the attribute length apart
    /// from the raw fields. 
    ///	}
    /// </summary>
    public class SourceFileAttributeInfo : AttributeInfo
    {
        private ushort valueIndex;

        public SourceFileAttributeInfo()
        {
            Name = "SourceFile";
        }

        public SourceFileAttributeInfo(GenericAttributeInfo gai)
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            pb.Put(gai.Data);
            pb.Flip();
            Name = "SourceFile";
            NameIndex = gai.NameIndex;

            try
            {
                valueIndex = pb.GetUnsignedShort();
            }
            catch (BagUnderflowException)
            {
                Console.WriteLine("Could not determine source file attribute info");
            }
        }

        /// <summary>
        /// Output the stream of bytes that describe this attribute info
        /// in the class file being constructed.
        /// </summary>
        /// <param name="pb"></param>
        public override void Output(PrimitiveBag pb)
        {
            base.Output(pb);
            pb.PutInt(2);
            pb.PutUnsignedShort(valueIndex);
        }

        /// <summary>
        /// Provides access to the value_index  field.
        /// </summary>
        public ushort ValueIndex
        {
            get
            {
                return valueIndex;
            }
            set
            {
                valueIndex = value;
            }
        }
    }

    public class DeprecatedAttributeInfo : AttributeInfo
    {
        public DeprecatedAttributeInfo()
        {
            Name = "Deprecated";
        }

        public DeprecatedAttributeInfo(GenericAttributeInfo gai)
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            pb.Put(gai.Data);
            pb.Flip();
            Name = "Deprecated";
            NameIndex = gai.NameIndex;
        }

        public override void Output(PrimitiveBag pb)
        {
            base.Output(pb);
            pb.PutInt(0);
        }
    }

    /// <summary>
    /// This class represents the Sythetic attribute_info struct in the
    /// the Java class format.
    /// 
    /// 	attribute_info {
    ///			u2 attribute_name_index;
    ///			u4 attribute_length;
    ///			u1 info[attribute_length];
    ///	    }
    ///		
    /// Note: the raw class format does not place the attribute length apart
    /// from the raw fields. 
    ///	}
    /// </summary>
    public class SyntheticAttributeInfo : AttributeInfo
    {
        public SyntheticAttributeInfo()
        {
            this.Name = "Synthetic";
        }

        public SyntheticAttributeInfo(GenericAttributeInfo gai)
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            pb.Put(gai.Data);
            pb.Flip();
            Name = "Synthetic";
            NameIndex = gai.NameIndex;
        }

        public override void Output(PrimitiveBag pb)
        {
            base.Output(pb);
            pb.PutInt(0);
        }
    }

    /// <summary>
    /// It should be noted that the BootstrapMethodsAttributeInfo 
    /// deviates from the basic structure of the other attribute
    /// classes and instead allows an external factor to encode and
    /// decode it for the sake of consistency.
    /// </summary>
    public class BootstrapMethodsAttributeInfo : AttributeInfo
    {
        private List<BootstrapMethodTableEntry> methodEntries = new List<BootstrapMethodTableEntry>();

        public BootstrapMethodsAttributeInfo()
        {
            Name = "BootstrapMethods";
        }

        public BootstrapMethodsAttributeInfo(GenericAttributeInfo gai)
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            ushort nums = 0;
            int i = 0;
            pb.Put(gai.Data);
            pb.Flip();
            Name = "BootstrapMethods";
            NameIndex = gai.NameIndex;
            nums = pb.GetUnsignedShort();
            methodEntries.Clear();
            for (i = 0; i < nums; i++)
            {
                BootstrapMethodTableEntry bmte = new BootstrapMethodTableEntry();
                bmte.Input(pb);
                methodEntries.Add(bmte);
            }
        }
        public override void Output(PrimitiveBag pb)
        {
            int i = 0;
            int length = 0;

            PrimitiveBag subPb = new PrimitiveBag();
            subPb.PutUnsignedShort((ushort)methodEntries.Count);
            for (i = 0; i < methodEntries.Count; i++)
            {
                methodEntries[i].Output(subPb);
            }
            subPb.Flip();

            base.Output(pb); length = subPb.Length;
            // attribute_length covers only the body in the sub-bag, not the name index or this
            // length field.
            pb.PutInt(length);
            pb.Put(subPb.Bytes);
        }
        public List<BootstrapMethodTableEntry> MethodEntries
        {
            get
            {
                return methodEntries;
            }
            set
            {
                methodEntries = value;
            }
        }
    }
    /// <summary>
    /// This class represents the Code attribute info for a method class.
    /// 
    ///	Code_attribute {
    ///		u2 attribute_name_index;
    ///		u4 attribute_length;
    ///		u2 max_stack;
    ///		u2 max_locals;
    ///		u4 code_length;
    ///		u1 code[code_length];
    ///		u2 exception_table_length;
    ///		{ u2 start_pc;
    ///		  u2 end_pc;
    ///		  u2 handler_pc;
    ///		  u2 catch_type;
    ///		} exception_table[exception_table_length];
    ///		u2 attributes_count;
    ///		attribute_info attributes[attributes_count];
    ///	}
    /// 	
    /// Note: the raw class format does not place the attribute length apart
    /// from the raw fields. 
    /// </summary>
    public class CodeAttributeInfo : AttributeInfo, AttributeHolder
    {
        private ushort valueIndex;
        private ushort attributesCount;
        private ushort maxStack;
        private ushort maxLocals;
        private byte[] codeArray;
        private ushort exceptionTableLength;
        private int pc;

        private List<ExceptionTableEntry> exceptionTableVector = new List<ExceptionTableEntry>();
        private List<AttributeInfo> attributesVector = new List<AttributeInfo>();
        private List<LocalVariableTableEntry> locals = new List<LocalVariableTableEntry>();

        private AttributeInfo[] attributes = new AttributeInfo[0];
        private List<Opcode> opcodeList = new List<Opcode>();

        Dictionary<string, Opcode> labelLookup = new Dictionary<string, Opcode>();

        public CodeAttributeInfo()
        {
            Name = "Code";

            StackMapFrameProcessor = new StackMapFrameProcesser(this);
        }

        public CodeAttributeInfo(GenericAttributeInfo gai)
        {
            int i = 0;
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            int codeArrayLength = 0;
            ExceptionTableEntry exceptTE = null;
            
            StackMapFrameProcessor = new StackMapFrameProcesser(this);
            
            pb.Put(gai.Data);
            pb.Flip();
            Name = "Code";
            NameIndex = gai.NameIndex;

            try
            {
                maxStack = pb.GetUnsignedShort();
                maxLocals = pb.GetUnsignedShort();
                codeArrayLength = pb.GetInt();
                // Same bound as in the generic reader: a negative or oversized code_length is
                // rejected before allocation. This exception is not a BagUnderflowException, so
                // the catch below does not swallow it.
                if (codeArrayLength < 0 || codeArrayLength > pb.Length)
                    throw new System.IO.InvalidDataException("Code length " + codeArrayLength + " is outside the bounds of the available data.");
                codeArray = new byte[codeArrayLength];
                pb.Get(codeArray);
                exceptionTableLength = pb.GetUnsignedShort();
                for (i = 0; i < exceptionTableLength; i++)
                {
                    exceptTE = new ExceptionTableEntry();
                    exceptTE.Input(pb);
                    exceptionTableVector.Add(exceptTE);
                }
                attributesCount = pb.GetUnsignedShort();
                // Nested attributes stay generic here; callers convert them to typed classes by
                // name, which is why FindAttribute can return either form.
                attributes = new GenericAttributeInfo[attributesCount];

                for (i = 0; i < attributesCount; i++)
                {
                    attributes[i] = new GenericAttributeInfo();
                    attributes[i].Input(pb);
                    attributesVector.Add(attributes[i]);
                }
            }
            catch (BagUnderflowException)
            {
                Console.WriteLine("Could not read in code attribute info.");
            }
        }

        public void AddExceptionEntry(ExceptionTableEntry ete)
        {
            exceptionTableVector.Add(ete);
            exceptionTableLength = (ushort)exceptionTableVector.Count;
        }

        /// <summary>
        /// Output the stream of bytes that describe this attribute info
        /// in the class file being constructed.
        /// </summary>
        /// <param name="pb"></param>
        public override void Output(PrimitiveBag pb)
        {
            int i = 0;
            byte[] data = null;

            var subPb = new PrimitiveBag();
            subPb.PutUnsignedShort(maxStack);
            subPb.PutUnsignedShort(maxLocals);
            // Render must have produced or kept a code array before Output; ClearOpcodes sets it
            // to null and Render leaves it null when no opcodes were added.
            subPb.PutInt(codeArray.Length);
            subPb.Put(codeArray);
            subPb.PutUnsignedShort(exceptionTableLength);
            for (i = 0; i < exceptionTableLength; i++)
            {
                exceptionTableVector[i].Output(subPb);
            }
            subPb.PutUnsignedShort(attributesCount);
            // The count written above and the array walked here must agree; AddAttribute,
            // RemoveAttribute and the Attributes setter keep attributesCount in step with the
            // array.
            for (i = 0; i < attributes.Length; i++)
            {
                attributes[i].Output(subPb);
            }
            // The body is built in a separate bag first because attribute_length precedes it and
            // is only known once the body is complete.
            data = subPb.Bytes;
            base.Output(pb);
            pb.PutInt(data.Length);
            pb.Put(data);
        }

        /// <summary>
        /// Adds an attribute to the current array of CodeAttributeList objects. This
        /// method resizes the array of attributes if necessary.
        /// </summary>
        public void AddAttribute(AttributeInfo attinfo)
        {
            attributesVector.Add(attinfo);
            attributes = new AttributeInfo[attributesVector.Count];
            attributes = attributesVector.ToArray();
            attributesCount = (ushort)attributes.Length;
        }

        /// <summary>
        /// Removes an attribute from the current array of CodeAttributeList
        /// objects. This method resizes the array of attributes 
        /// if neccessary.
        /// </summary>
        public void RemoveAttribute(AttributeInfo rattinfo)
        {
            attributesVector.Remove(rattinfo);
            attributes = new AttributeInfo[attributesVector.Count];
            attributes = attributesVector.ToArray();
            attributesCount = (ushort)attributes.Length;
        }

        /// <summary>
        /// Finds the attribute specified by given the specified attribute name.
        /// The method returns either the generic type, or the true type.
        /// Null is returned on not finding the specified attribute.
        /// </summary>
        public AttributeInfo? FindAttribute(string name)
        {
            AttributeInfo? at = null;

            // If several attributes share a name, the last one in the array is returned.
            foreach (AttributeInfo info in attributes)
                if ((info.Name != null) && (info.Name.Equals(name)))
                    at = info;

            return at;
        }

        /// <summary>
        /// Removes the attribute specified by given the specified attribute name.
        /// </summary>
        /// <param name="name"></param>
        public void RemoveAttributeByName(string? name)
        {
            AttributeInfo? at = FindAttribute(name);
            if (at != null)
                RemoveAttribute(at);
        }

        /// <summary>
        /// Adds an opcode to list of opcodes, will also do an PC calculation here
        /// since the source of the raw bytes is the opcode object.
        /// 
        /// The method maps any labeled opcodes as well.
        /// </summary>
        /// <param name="oc"></param>
        public void AddOpcode(Opcode oc)
        {
            // Each opcode's PC is the sum of the sizes of all opcodes added before it since the
            // last ClearOpcodes.
            oc.PC = pc;
            pc += oc.Size;

            foreach (string label in oc.Labels)
            {
                labelLookup[label] = oc;
            }

            opcodeList.Add(oc);
        }

        /// <summary>
        /// Searches the labelLookup dictionary for the opcode with the
        /// specified label.
        /// </summary>
        public Opcode FindLabeled(string label)
        {
            Opcode oc = null;
            labelLookup.TryGetValue(label, out oc);
            return oc;
        }

        /// <summary>
        /// Searches the labelLookup dictionary for the opcode with the
        /// specified label. If it does find an opcode with that label, then
        /// the PC for that opcode is returned.
        /// 
        /// Unhandled case: -1 is returned if nothing is found for this
        /// label.
        /// </summary>
        public int FindLabelPc(string label)
        {
            Opcode oc = FindLabeled(label);
            int pc = -1;
            if (oc != null)
                pc = oc.PC;
            return pc;
        }

        /// <summary>
        /// Clears all opcodes and resets the byte array and program counter
        /// among other things. 
        /// </summary>
        public void ClearOpcodes()
        {
            opcodeList.Clear();
            labelLookup.Clear();
            codeArray = null;
            pc = 0;
        }

        /// <summary>
        /// Renders the opcodes in the opcodeList into the byte[] codeArray. When there are
        /// no opcodes the code array is left as it is. The exception table is refined afterwards.
        /// </summary>
        public void Render(ClassEditor ce)
        {
            // Starts with 2 << 14 = 32768 bytes.
            PrimitiveBag pb = new PrimitiveBag(2 << 14);
            int i = 0;
            Opcode oc = null;
            int pc1 = 0;

            if (opcodeList.Count > 0)
            {
                for (i = 0; (i < opcodeList.Count); i++)
                {
                    oc = opcodeList[i];
                    // Labels are remapped from the current list because InstSwap and direct edits
                    // of Opcodes can move opcodes after AddOpcode recorded them.
                    foreach (string label in oc.Labels)
                    {
                        labelLookup[label] = oc;
                    }
                }

                /// 
                /// Before we start considering any destinations for any branches which were long enough
                /// to exceed the signed 16-bit branch offset range, widen the branches first.
                ///
                if (pc > (1 << 15) - 1)
                {
                    Dictionary<int, int> moved = new Dictionary<int, int>();
                    for (i = 0; i < opcodeList.Count; ++i)
                    {
                        oc = opcodeList[i];
                        moved[oc.PC] = pc1;
                        if (oc.PleaseRefine)
                            oc.BranchWiden();
                        oc.PC = pc1;
                        pc1 += oc.Size;
                    }
                    moved.TryAdd(pc, pc1);
                    // The local variable ranges were set from the pcs before widening; they follow
                    // their instructions.
                    foreach (LocalVariableTableEntry lv in attributesVector.OfType<LocalVariableTableAttributeInfo>().SelectMany(a => a.Entries)
                        .Concat(attributesVector.OfType<LocalVariableTypeTableAttributeInfo>().SelectMany(a => a.Entries)).Distinct().ToList())
                    {
                        if (moved.TryGetValue(lv.StartPC, out int start) && moved.TryGetValue(lv.StartPC + lv.Length, out int end))
                        {
                            lv.StartPC = (ushort)start;
                            lv.Length = (ushort)(end - start);
                        }
                    }
                }

                // Offsets are filled in only after all PCs are final; each is destination PC minus
                // the branch's own PC, e.g. a branch at 10 to a label at 4 gets -6.
                for (i = 0; (i < opcodeList.Count); i++)
                {
                    oc = opcodeList[i];
                    if (oc.PleaseRefine)
                        RefineBranchArguments(oc);
                }

                // Frame offsets also depend on final PCs, so this must follow widening and precede
                // output.
                DetermineFrameOffsetDeltas(ce);

                for (i = 0; i < opcodeList.Count; ++i)
                {
                    oc = opcodeList[i];
                    if (ce.Verbose)
                        Console.WriteLine(oc);
                    oc.Output(pb, ce);
                }

                codeArray = pb.Bytes;
            }
            // Runs even with no opcodes, so labelled exception entries are still resolved against
            // whatever labels remain.
            RefineExceptionTable(ce);
        }

        public void InitializeLineNumberTable(ClassEditor ce)
        {
            LineNumberTableEntry lnte = null;
            Opcode oc = null;
            int i = 0;
            List<LineNumberTableEntry> vlnte = new List<LineNumberTableEntry>();
            LineNumberTableEntry[] lines = null;
            LineNumberTableAttributeInfo lntai = null;

            // An earlier table is dropped only when there are opcodes to rebuild it from; none is
            // added back when no opcode carries a line number.
            if (opcodeList.Count > 0)
            {
                RemoveAttributeByName("LineNumberTable");
                for (i = 0; (i < opcodeList.Count); i++)
                {
                    oc = opcodeList[i];
                    if (oc.HasLineNumber)
                    {
                        lnte = new LineNumberTableEntry(oc);
                        vlnte.Add(lnte);
                    }
                }
            }

            if (vlnte.Count > 0)
            {
                lines = new LineNumberTableEntry[vlnte.Count];
                lines = vlnte.ToArray();
                lntai = ce.CreateLineNumberTableAttribute(lines);
                AddAttribute(lntai);
            }
        }

        public void InitializeVariablesTables(ClassEditor ce)
        {
            LocalVariableTableAttributeInfo? lvta = null;
            LocalVariableTypeTableAttributeInfo? lvtta = null;
            List<LocalVariableTableEntry> tableEntries = new List<LocalVariableTableEntry>();
            List<LocalVariableTableEntry> typeTableEntries = new List<LocalVariableTableEntry>();
            LocalVariableTableEntry temp = null;

            if (Locals.Count > 0)
            {
                foreach (LocalVariableTableEntry entry in Locals)
                {
                    temp = entry.Dup();
                    temp.RegisterColumns(ce, this);
                    tableEntries.Add(temp);
                    if (temp.GenericType)
                        typeTableEntries.Add(temp);
                }
                // Old tables are replaced only when locals exist; with no locals any existing
                // tables are left untouched.
                RemoveAttributeByName("LocalVariableTable");
                RemoveAttributeByName("LocalVariableTypeTable");
                lvta = ce.CreateLocalVariableTableAttributeInfo(tableEntries);
                AddAttribute(lvta);
                if (typeTableEntries.Count > 0)
                {
                    lvtta = ce.CreateLocalVariableTypeTableAttributeInfo(typeTableEntries);
                    AddAttribute(lvtta);
                }
            }
        }

        public void PointExceptionTable(ClassEditor ce)
        {
            int i = 0;
            ExceptionTableEntry ete = null;
            ushort valueIndex = 0;
            ClassPoolEntry cls = null;

            for (i = 0; (i < exceptionTableLength); i++)
            {
                ete = exceptionTableVector[i];
                if (ete.Refine)
                {
                    // The catch-all sentinel maps to catch_type 0, meaning the handler catches any
                    // exception; other names get a class constant added to the pool.
                    if (!ExceptionTableEntry.IsCatchAllSentinel(ete.CatchTypeClass))
                    {
                        cls = new ClassPoolEntry();
                        cls.ClassName = (ete.CatchTypeClass);
                        valueIndex = (ushort)(ce.AddConstant(cls));
                        ete.CatchType = valueIndex;
                    }
                    else
                    {
                        ete.CatchType = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Swaps out the instructions between the last macro marker opcodes.
        /// </summary>
        public void InstSwap()
        {
            int i = 0;
            int j = opcodeList.Count;
            Opcode op = null;
            int backFour = 0;
            int backThree = 0;
            int backTwo = 0;
            int backOne = 0;
            int instrStep = 0;
            int swapper = 0;
            List<Opcode> chosen = new List<Opcode>();

            // Walks backwards collecting the last four macro marker positions: backOne is the
            // latest, backFour the earliest of them.
            for (i = (j - 1); i >= 0; --i)
            {
                op = opcodeList[i];
                if (op.MacroType != Opcode.NON_MACRO)
                {
                    switch (swapper)
                    {
                        case 0: backOne = i; break;
                        case 1: backTwo = i; break;
                        case 2: backThree = i; break;
                        case 3: backFour = i; break;
                        case 4: break;
                    }
                    if (swapper == 4) break;
                    swapper++;
                }
            }

            // Non-marker opcodes between the two latest markers are taken first, then those
            // between the two earlier ones, so the two regions trade places.
            for (i = backTwo + 1; i < backOne; ++i)
            {
                op = opcodeList[i];
                if (op.MacroType == Opcode.NON_MACRO)
                {
                    chosen.Add(op);
                }
            }
            for (i = backFour + 1; i < backThree; ++i)
            {
                op = opcodeList[i];
                if (op.MacroType == Opcode.NON_MACRO)
                {
                    chosen.Add(op);
                }
            }

            // The range from backFour up to backOne is rewritten in that new order; slots left
            // over, including those the markers held, become Dummy opcodes.
            for (i = backFour; i < backOne; ++i)
            {
                op = new Dummy();
                if (instrStep < chosen.Count) { op = chosen[instrStep]; instrStep++; }
                opcodeList[i] = op;
            }
        }

        // ========================================
        // BEGIN CLASSEDITOR HELPER ACCESSORS
        // ========================================
        #region CLASSEDITOR HELPER ACCESSORS
        /// <summary>
        /// Provides access to the valueIndex (of value_index) field.
        /// </summary>
        public ushort ValueIndex
        {
            get
            {
                return valueIndex;
            }
            set
            {
                valueIndex = value;
            }
        }

        /// <summary>
        /// Returns the list of the local variables in the method.
        /// </summary>
        public List<LocalVariableTableEntry> Locals
        {
            get
            {
                return locals;
            }
        }

        /// <summary>
        /// Returns the byte array which contains the opcodes in the method.
        /// </summary>
        public byte[] CodeArray
        {
            get
            {
                return codeArray;
            }
            set
            {
                this.codeArray = value;
            }
        }

        /// <summary>
        /// Returns the list which contains the editable opcodes detailing the
        /// method.
        /// </summary>
        public List<Opcode> Opcodes
        {
            get
            {
                return opcodeList;
            }
        }

        /// <summary>
        /// Returns the maximum depth of the operand stack.
        /// </summary>
        public ushort MaxStack
        {
            get
            {
                return maxStack;
            }
            set
            {
                maxStack = value;
            }
        }

        /// <summary>
        /// Returns the maximum number of local variables used.
        /// </summary>
        public ushort MaxLocals
        {
            get
            {
                return maxLocals;
            }
            set
            {
                maxLocals = (value);
            }
        }

        /// <summary>
        /// Provides access to the exception table entries of this method.
        /// </summary>
        public List<ExceptionTableEntry> ExceptionTable
        {
            get
            {
                return exceptionTableVector;
            }
        }

        /// <summary>
        /// Provides access to all of the CodeAttributeList attributes currently
        /// present in this CodeAttributeInfo structure.
        /// </summary>
        public AttributeInfo[] Attributes
        {
            get
            {
                return attributes;
            }
            set
            {
                int i = 0;
                attributes = value;
                attributesVector = new List<AttributeInfo>();
                for (i = 0; (i < attributes.Length); i++) attributesVector.Add(attributes[i]);
                attributesCount = (ushort)attributes.Length;
            }
        }

        /// <summary>
        /// Acquires the StackMapFrameProcesser instance that handles the StackMapTable attribute generation.
        /// </summary>
        public StackMapFrameProcesser StackMapFrameProcessor
        {
            get;
            private set;
        }
        #endregion
        // ========================================
        // END CLASSEDITOR HELPER ACCESSORS
        // ========================================

        // ========================================
        // BEGIN CODE AUTH SUPPORT METHODS
        // ========================================
        #region CODE AUTH SUPPORT METHODS
        /// <summary>
        /// Calculates and allocates the maximum stack depth that is required
        /// when executing the specified instruction set of the current method.
        /// </summary>
        internal void AutoAllocateStack(MethodEditor me)
        {
            int i = 0;
            int n = Opcodes.Count;
            int max = 0;
            int depth = 0;

            // Adds up stack deltas in list order and keeps the highest running total; branches are
            // not followed, e.g. deltas +1, +1, -2, +1 give max 2.
            for (i = 0; i < n; ++i)
            {
                Opcode c = Opcodes[i];
                depth += c.GetStackDelta(me);
                if (depth > max) max = depth;
            }
            MaxStack = (ushort)max;
        }

        /// <summary>
        /// Calculates and allocates the total number of local variable entries required
        /// to execute the instructions set in the specified method.
        /// </summary>
        internal void AutoAllocateLocals(MethodEditor me)
        {
            int i = 0;
            int n = Opcodes.Count;
            int local_top = 0;
            Argument[] args = null;
            bool is_static = me.Static;
            int alloc_count = 0;
            int max = 0;
            if (me == null) return;
            // Instance methods reserve slot 0 for the receiver, so parameters start at slot 1.
            if (!is_static) local_top = 1;
            alloc_count = me.MethodDescriptor.AllocationCount + local_top;

            for (i = 0; i < n; ++i)
            {
                Opcode c = Opcodes[i];
                int idx = -1;
                args = c.Arguments.ToArray();
                switch (c.OpcodeValue)
                {
                    // IINC names its local in the first argument; any other opcode leaves idx at
                    // -1, so after the increment below it contributes 0.
                    default: if (c.OpcodeValue == OpcodeByteValue.IINC) idx = args[0].Value; break;
                    case OpcodeByteValue.ISTORE:
                    case OpcodeByteValue.FSTORE:
                    case OpcodeByteValue.ASTORE:
                        idx = args[0].Value;
                        break;
                    case OpcodeByteValue.LSTORE:
                    case OpcodeByteValue.DSTORE:
                        // Long and double take two slots, so the highest slot used is one past the
                        // index given.
                        idx = args[0].Value + 1;
                        break;
                    case OpcodeByteValue.ISTORE_0:
                    case OpcodeByteValue.FSTORE_0:
                    case OpcodeByteValue.ASTORE_0:
                        idx = 0; break;
                    case OpcodeByteValue.ISTORE_1:
                    case OpcodeByteValue.FSTORE_1:
                    case OpcodeByteValue.ASTORE_1:
                        idx = 1; break;
                    case OpcodeByteValue.ISTORE_2:
                    case OpcodeByteValue.FSTORE_2:
                    case OpcodeByteValue.ASTORE_2:
                        idx = 2; break;
                    case OpcodeByteValue.ISTORE_3:
                    case OpcodeByteValue.FSTORE_3:
                    case OpcodeByteValue.ASTORE_3:
                        idx = 3; break;
                    case OpcodeByteValue.LSTORE_0:
                    case OpcodeByteValue.DSTORE_0:
                        idx = 1; break;
                    case OpcodeByteValue.LSTORE_1:
                    case OpcodeByteValue.DSTORE_1:
                        idx = 2; break;
                    case OpcodeByteValue.LSTORE_2:
                    case OpcodeByteValue.DSTORE_2:
                        idx = 3; break;
                    case OpcodeByteValue.LSTORE_3:
                    case OpcodeByteValue.DSTORE_3:
                        idx = 4; break;
                }
                // Turns the highest slot index into a slot count, e.g. LSTORE_3 uses slots 3 and
                // 4, giving 5.
                idx++;
                if (idx > max) max = idx;
            }

            // Never below the slots taken by parameters and the receiver, even if the body stores
            // to none of them.
            if (max < alloc_count) max = alloc_count;
            MaxLocals = (ushort)max;
        }

        internal void AutoAllocateStackMapFrames(MethodEditor me)
        {
            StackMapFrameProcessor.DetermineStackMapFrameEntriesAndUpdate(me);
        }

        #endregion
        // ========================================
        // END CODE AUTH SUPPORT METHODS
        // ========================================

        private void RefineBranchArguments(Opcode current)
        {
            int i = 0;
            Argument arg = null;
            List<Argument> args = current.Arguments;
            for (i = 0; (i < args.Count); i++)
            {
                arg = args[i];
                DoRefine(current, arg);
            }
        }

        private void DoRefine(Opcode current, Argument arg)
        {
            int destinationPc = 0;
            int currentPc = 0;
            int delta = 0;

            if (arg.PleaseRefine)
            {
                currentPc = current.PC;
                int pc1 = FindLabelPc(arg.Data);
                if (pc1 < 0) { throw new System.ArgumentException("Could not find label: " + arg.Data); }
                else { destinationPc = pc1; }
                delta = destinationPc - currentPc;
                arg.Value = (delta);
            }
        }

        private void RefineExceptionTable(ClassEditor ce)
        {
            int i = 0;
            ExceptionTableEntry ete = null;
            ushort spc = 0;
            ushort epc = 0;
            ushort hpc = 0;

            for (i = 0; i < exceptionTableLength; ++i)
            {
                ete = exceptionTableVector[i];

                if (ete.Refine)
                {
                    // An unknown label gives -1, which the cast turns into 65535; entries are
                    // marked refined either way. An end label that marks no opcode lies past the
                    // last one, so the range runs to the end of the code.
                    spc = (ushort)FindLabelPc(ete.StartLabel);
                    epc = (ushort)(FindLabeled(ete.EndLabel)?.PC ?? codeArray?.Length ?? -1);
                    hpc = (ushort)FindLabelPc(ete.HandlerLabel);

                    ete.StartPc = spc;
                    ete.EndPc = epc;
                    ete.HandlerPc = hpc;

                    ete.Refine = false;
                }
            }
        }

        /// <summary>
        /// Calculates the StackMapTable attribute's table entries' OffsetDelta fields based on the labels
        /// attached to each opcode.
        /// </summary>
        private void DetermineFrameOffsetDeltas(ClassEditor ce)
        {
            // Frame offsets are only recomputed when the StackMapTable has already been converted
            // to its typed class; a generic one is left as it is.
            AttributeInfo? existingStackMapTable = FindAttribute("StackMapTable");
            StackMapTableAttributeInfo? stackMapTable = null;
            Opcode? oc = null;
            int i = 0;

            if (existingStackMapTable != null)
            {
                stackMapTable = existingStackMapTable as StackMapTableAttributeInfo;
                if (stackMapTable != null)
                {
                    Dictionary<string, StackMapFrameEntry> labeledLookup = new ();
                    StackMapFrameEntry? smfe = null;
                    int prev = -1, off = 0;

                    foreach (StackMapFrameEntry entry in stackMapTable.Entries.Where(e => e.Label != null))
                    {
                        // Frames are keyed by label; a repeated label keeps the last frame. Frames
                        // read from the class file have no label and keep the offsets they were read with.
                        labeledLookup[entry.Label] = entry;
                    }

                    for (i = 0; i < opcodeList.Count; ++i)
                    {
                        oc = opcodeList[i];

                        if (oc.Labels.Count == 0) continue;
                        
                        foreach (string label in oc.Labels)
                        {
                            if (labeledLookup.ContainsKey(label))
                            {
                                smfe = labeledLookup[label];
                                // The first frame's offset_delta is its PC itself; later ones are
                                // the PC distance minus one, e.g. frames at 5 then 12 give 5 and
                                // 6.
                                if (prev < 0) off = oc.PC;
                                else off = oc.PC - 1 - prev;
                                smfe.OffsetDelta = (ushort)off;
                                // a same frame that now lies more than 63 past the last one takes its extended form
                                if (off > 63 && smfe.TagFrameType == StackMapFrameEntry.FrameTagType.Same) smfe.TagFrameType = StackMapFrameEntry.FrameTagType.SameFrameExtended;
                                if (off > 63 && smfe.TagFrameType == StackMapFrameEntry.FrameTagType.SameLocalsOneStackItem) smfe.TagFrameType = StackMapFrameEntry.FrameTagType.SameLocalsOneStackItemExtended;
                                prev = oc.PC;
                                // Only the first label of an opcode that matches a frame is used,
                                // so one opcode updates at most one frame.
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// This class represents the LocalVariableTable attribute_info struct in the
    /// the Java class format.
    /// 
    /// 	attribute_info {
    ///			u2 attribute_name_index;
    ///			u4 attribute_length;
    ///			u1 info[attribute_length];
    ///	    }
    ///		
    /// Note: the raw class format does not place the attribute length apart
    /// from the raw fields. 
    ///	}
    /// </summary>
    public class LocalVariableTableAttributeInfo : AttributeInfo
    {
        private List<LocalVariableTableEntry> entries = new List<LocalVariableTableEntry>();

        /// <summary>
        /// Creates an empty LocalVariableTableAttributeInfo structure.
        /// </summary>
        public LocalVariableTableAttributeInfo()
        {
            Name = "LocalVariableTable";
        }

        /// <summary>
        /// Constructs a LocalVariableTableAttributeInfo structure based on
        /// the data from a GenericAttributeInfo structure, preferably
        /// called when seeking a LocalVariableTable structure.
        /// </summary>
        public LocalVariableTableAttributeInfo(GenericAttributeInfo gai)
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            int i = 0;
            int lvtLength = 0;
            LocalVariableTableEntry lvte = null;
            pb.Put(gai.Data);
            pb.Flip();
            Name = "LocalVariableTable";
            NameIndex = gai.NameIndex;

            try
            {
                lvtLength = pb.GetUnsignedShort();
                entries.Clear();

                for (i = 0; i < lvtLength; i++)
                {
                    lvte = new LocalVariableTableEntry();
                    lvte.PlainInput(pb);
                    entries.Add(lvte);
                }
            }
            catch (BagUnderflowException)
            {
                Console.WriteLine("Could not determine variable attribute info.");
            }
        }

        /// <summary>
        /// Constructs a LocalVariableTableAttributeInfo structure with the specified
        /// initial entries.
        /// </summary>
        public LocalVariableTableAttributeInfo(List<LocalVariableTableEntry> entries)
        {
            Name = "LocalVariableTable";
            this.entries = entries;
        }

        /// <summary>
        /// Sets the specified entries for this object.
        /// </summary>
        public void SetEntries(List<LocalVariableTableEntry> entries)
        {
            this.entries = entries;
        }

        /// <summary>
        /// Returns the local variable table entries; no copy is made.
        /// </summary>
        public List<LocalVariableTableEntry> GetEntries()
        {
            return entries;
        }

        /// <summary>
        /// Output the stream of bytes that describe this attribute info
        /// in the class file being constructed.
        /// </summary>
        /// <param name="pb"></param>
        public override void Output(PrimitiveBag pb)
        {
            base.Output(pb);
            int i = 0;
            // Each entry takes 10 bytes, plus 2 for the count; 3 entries give 32.
            int length = (entries.Count * 10) + 2;
            pb.PutInt(length);
            pb.PutUnsignedShort((ushort)entries.Count);
            for (i = 0; (i < entries.Count); i++)
            {
                entries[i].PlainOutput(pb);
            }
        }

        /// <summary>
        /// Provides access the list of local variable table entries in this attribute.
        /// </summary>
        public List<LocalVariableTableEntry> Entries
        {
            get
            {
                return entries;
            }
            set
            {
                entries = value;
            }
        }
    }
}
