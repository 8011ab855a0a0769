/*
 * Models one JVM instruction in a method being edited: its opcode value, operands, attached
 * labels, program counter, optional line number, and whether a WIDE prefix comes first. Operands
 * are added through the AddArg family, and each add recomputes the byte size. Setting PC
 * recomputes the alignment padding used by instructions flagged with Padding, so Padding must be
 * set before PC for the padding to count. Output and ToByteArray write the instruction bytes to a
 * PrimitiveBag, and ToString renders one listing line. GetStackDelta works out the operand stack
 * change, reading the class's constant pool for field and method operands and adding one where an
 * exception handler starts.
 */
using System.Text;
using RENSAREN.IO.DataBag;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation;

public class Opcode
{
   /// <summary>
   /// Line number meaning "none". HasLineNumber tests against it, and ClearLineNumber restores it.
   /// </summary>
   public const int NOLINE = 65535;
   public const int NON_MACRO = 0;
   /// <summary>
   /// Value the opcode table returns when an instruction's stack change depends on its operands.
   /// GetStackDelta then works out the change case by case.
   /// </summary>
   private const int VARIABLE_SIZE_DELTA = OpcodeByteValueHelper.VariableStackSize;
   /// <summary>
   /// Byte length as written, starting at 1 for the opcode byte alone. Once it is 0, CalculateSize
   /// leaves it at 0, Output writes nothing and ToString leaves out the mnemonic; only the Size
   /// setter changes it back.
   /// </summary>
   private int size = 1;
   private int macroType = 0;
   private OpcodeByteValue opcodeValue;
   private bool wide;
   private bool padding = false;
   /// <summary>
   /// Number of zero bytes written after the opcode byte to align the operands. It is recomputed
   /// from pc each time PC is set.
   /// </summary>
   private int pad;
   private List<string> labels = new List<string>();
   private ushort lineNumber = NOLINE;
   private bool addressed = true;
   private int pc = 0;
   private List<Argument> arguments = new List<Argument>();
   private bool pleaseRefine = false;
   public Opcode(OpcodeByteValue opcodeValue)
   {
      this.opcodeValue = opcodeValue;
   }
   public void ClearLineNumber()
   {
      this.lineNumber = Opcode.NOLINE;
   }
   public Opcode()
   {}
   public int Size { get { return this.size; } set { this.size = value; } }
   public OpcodeByteValue OpcodeValue { get { return this.opcodeValue; } set { this.opcodeValue = value; } }
   public string OpcodeString { get { return OpcodeByteValueHelper.ToCode(this.OpcodeValue); } }

   /// <summary>
   /// Add a label to this opcode. An opcode may be the target of more than one label
   /// (e.g. an empty if{} compiles to a single return whose both branch directions
   /// target it). Empty labels are ignored.
   /// </summary>
   public void AddLabel(string label)
   {
      if(!string.IsNullOrEmpty(label))
      {
         this.labels.Add(label);
      }
   }
   /// <summary>
   /// Report whether this opcode carries the given label.
   /// </summary>
   public bool HasLabel(string label)
   {
      return this.labels.Contains(label);
   }
   public int PC
   {
      get
      {
         return this.pc;
      }
      set
      {
         // The padding is computed before CalculateSize because CalculateSize adds pad to the
         // total size.
         this.pc = value;
         this.pad = GetPaddingSize();
         CalculateSize();
      }
   }
   public ushort LineNumber
   {
      get
      {
         return this.lineNumber;
      }
      set
      {
         this.lineNumber = value;
      }
   }
   public bool Addressed
   {
      get
      {
         return this.addressed;
      }
      set
      {
         this.addressed = value;
      }
   }
   public bool HasLineNumber
   {
      get
      {
         bool bool_result = true;
         if (this.lineNumber == Opcode.NOLINE)
         {
            bool_result = false;
         }
         return bool_result;
      }
   }
   /// <summary>
   /// Writes the optional WIDE prefix, then the opcode byte, then the padding zeros, then the
   /// operands in the order they were added.
   /// </summary>
   public void Output(PrimitiveBag pb, ClassEditor ce)
   {
      int arg_index = 0;
      if(this.size == 0)
      {
         return;
      }
      if(this.Wide)
      {
         pb.Put((byte) OpcodeByteValue.WIDE);
      }
      pb.Put((byte) this.opcodeValue);
      if(this.Padding)
      {
         for(arg_index = 0; arg_index < this.pad; arg_index++)
         {
            pb.Put((byte) 0);
         }
      }
      WriteArgs(pb, ce);
   }
   /// <summary>
   /// The bytes Output writes for this opcode.
   /// </summary>
   public byte[] ToByteArray(ClassEditor ce)
   {
      // Writes into a new PrimitiveBag of its own, so the result holds only this instruction's
      // bytes.
      PrimitiveBag pb = new PrimitiveBag(32768);
      Output(pb, ce);
      return pb.Bytes;
   }
   public bool PleaseRefine
   {
      get
      {
         return this.pleaseRefine;
      }
      set
      {
         this.pleaseRefine = value;
      }
   }
   public bool Padding
   {
      get
      {
         return this.padding;
      }
      set
      {
         this.padding = value;
      }
   }
   public bool UsingVariable
   {
      get
      {
         return OpcodeByteValueHelper.IsUsingVariable(this.OpcodeValue);
      }
   }
   public bool ExtraWide
   {
      get
      {
         return OpcodeByteValueHelper.IsExtraWide(this.OpcodeValue);
      }
   }
   public bool Wide
   {
      get
      {
         return this.wide;
      }
      set
      {
         this.wide = value;
      }
   }
   public List<Argument> Arguments { get { return this.arguments; } }
   /// <summary>
   /// Local variable slot: the first operand's value when there is one. Otherwise it is the digit
   /// suffix of the mnemonic, so a name ending in "_2" gives 2. It is 0 when neither applies.
   /// </summary>
   public int VarNum
   {
      get
      {
         int slot = 0;
         Argument arg = GetFirstArg();
         string str = null;
         if (arg != null)
         {
            slot = arg.Value;
         }
         else
         {
            str = OpcodeString;
            if (str.EndsWith("_0"))
            {
               slot = 0;
            }
            else if (str.EndsWith("_1"))
            {
               slot = 1;
            }
            else if(str.EndsWith("_2"))
            {
               slot = 2;
            }
            else if(str.EndsWith("_3"))
            {
               slot = 3;
            }
         }
         return slot;
      }
   }
   /// <summary>
   /// All labels attached to this opcode. Several labels can share one location when a
   /// control-flow construct compiles to a single opcode (e.g. an empty if{} emits one
   /// return whose two branch directions both target it) — so the editor holds a list.
   /// </summary>
   public List<string> Labels
   {
      get
      {
         return this.labels;
      }
   }
   /// <summary>
   /// First attached label, kept for backwards compatibility. Prefer Labels / AddLabel /
   /// HasLabel: this setter overwrites the first label in place and the getter returns
   /// only that one.
   /// </summary>
   [Obsolete("Use the Labels collection and AddLabel/HasLabel. Label is retained for backwards compatibility until all consumers are migrated.")]
   public string Label
   {
      get
      {
         return this.labels.Count > 0 ? this.labels[0] : null;
      }
      // Unlike AddLabel, this setter stores null or empty values as given.
      set
      {
         if (this.labels.Count > 0)
         {
            this.labels[0] = value;
         }
         else
         {
            this.labels.Add(value);
         }
      }
   }
   public int MacroType
   {
      get{ return this.macroType; }
   }
   /// <summary>
   /// Only GOTO and JSR change. They become GOTO_W and JSR_W, and their first operand grows to 4
   /// bytes, so a 3-byte branch becomes 5 bytes. Both need a first operand to be present.
   /// </summary>
   public void BranchWiden()
   {
      Argument arg = GetFirstArg();
      if(this.opcodeValue == OpcodeByteValue.GOTO)
      {
         this.opcodeValue = OpcodeByteValue.GOTO_W;
         arg.Width = 4;
         CalculateSize();
      }
      if(this.opcodeValue == OpcodeByteValue.JSR)
      {
         this.opcodeValue = OpcodeByteValue.JSR_W;
         arg.Width = 4;
         CalculateSize();
      }
   }
   /// <summary>
   /// Size is 1 for the opcode, plus 1 for a WIDE prefix, plus each operand's width, plus pad.
   /// Example: a WIDE-prefixed instruction with two 2-byte operands is 1 + 1 + 2 + 2 = 6. The Wide
   /// setter does not call this, so the prefix is counted only at the next AddArg, PC set or
   /// BranchWiden.
   /// </summary>
   private void CalculateSize()
   {
      int width = 0;
      int arg_index = 0;
      int returned_size = 1;
      if(this.size == 0)
      {
         return;
      }
      if(this.Wide)
      {
         returned_size++;
      }
      for(arg_index = 0; arg_index < this.arguments.Count; arg_index++)
      {
         width = this.arguments[arg_index].Width;
         returned_size += width;
      }
      size = returned_size;
      size += this.pad;
   }
   /// <summary>
   /// Fixed deltas come straight from the opcode table. The switch runs only for
   /// VARIABLE_SIZE_DELTA, and an opcode with no case there gives 0.
   /// </summary>
   public int GetStackDelta(MethodEditor me)
   {
      CodeAttributeInfo ca = me.CodeAttribute;
      int returned_size = 0;
      int size = OpcodeByteValueHelper.GetStackSizeDelta(this.OpcodeValue);
      Argument method_arg = null;
      Argument field_arg = null;
      if(size == VARIABLE_SIZE_DELTA)
      {
         switch(this.OpcodeValue)
         {
            // Long and double values take two slots: their constants and loads push 2 and their
            // stores pop 2. The other single-slot types move 1.
            case OpcodeByteValue.LDC_W : returned_size = 1; break;
            case OpcodeByteValue.LDC2_W : returned_size = 2; break;
            case OpcodeByteValue.ILOAD_0 :
            case OpcodeByteValue.ILOAD_1 :
            case OpcodeByteValue.ILOAD_2 :
            case OpcodeByteValue.ILOAD_3 : returned_size = 1; break;
            case OpcodeByteValue.LLOAD_0 :
            case OpcodeByteValue.LLOAD_1 :
            case OpcodeByteValue.LLOAD_2 :
            case OpcodeByteValue.LLOAD_3 : returned_size = 2; break;
            case OpcodeByteValue.FLOAD_0 :
            case OpcodeByteValue.FLOAD_1 :
            case OpcodeByteValue.FLOAD_2 :
            case OpcodeByteValue.FLOAD_3 : returned_size = 1; break;
            case OpcodeByteValue.DLOAD_0 :
            case OpcodeByteValue.DLOAD_1 :
            case OpcodeByteValue.DLOAD_2 :
            case OpcodeByteValue.DLOAD_3 : returned_size = 2; break;
            case OpcodeByteValue.ALOAD_0 :
            case OpcodeByteValue.ALOAD_1 :
            case OpcodeByteValue.ALOAD_2 :
            case OpcodeByteValue.ALOAD_3 : returned_size = 1; break;
            case OpcodeByteValue.ISTORE_0 :
            case OpcodeByteValue.ISTORE_1 :
            case OpcodeByteValue.ISTORE_2 :
            case OpcodeByteValue.ISTORE_3 : returned_size = -1; break;
            case OpcodeByteValue.LSTORE_0 :
            case OpcodeByteValue.LSTORE_1 :
            case OpcodeByteValue.LSTORE_2 :
            case OpcodeByteValue.LSTORE_3 : returned_size = -2; break;
            case OpcodeByteValue.FSTORE_0 :
            case OpcodeByteValue.FSTORE_1 :
            case OpcodeByteValue.FSTORE_2 :
            case OpcodeByteValue.FSTORE_3 : returned_size = -1; break;
            case OpcodeByteValue.DSTORE_0 :
            case OpcodeByteValue.DSTORE_1 :
            case OpcodeByteValue.DSTORE_2 :
            case OpcodeByteValue.DSTORE_3 : returned_size = -2; break;
            case OpcodeByteValue.ASTORE_0 :
            case OpcodeByteValue.ASTORE_1 :
            case OpcodeByteValue.ASTORE_2 :
            case OpcodeByteValue.ASTORE_3 : returned_size = -1; break;
            // For field instructions, the first operand is a constant pool index. Get pushes the
            // field's slots and put pops them. The instance forms also pop the object reference,
            // so PUTFIELD of a long gives −2 − 1 = −3.
            case OpcodeByteValue.GETSTATIC :
            {
               if(this.Arguments != null && this.Arguments.Count > 0)
               {
                  field_arg = this.Arguments[0];
                  returned_size = DetermineArgumentSize(field_arg, me, false);
               }
               break;
            }
            case OpcodeByteValue.PUTSTATIC :
            {
               if(this.Arguments != null && this.Arguments.Count > 0)
               {
                  field_arg = this.Arguments[0];
                  returned_size = DetermineArgumentSize(field_arg, me, false) * -1;
               }
               break;
            }
            case OpcodeByteValue.GETFIELD :
            {
               if(this.Arguments != null && this.Arguments.Count > 0)
               {
                  field_arg = this.Arguments[0];
                  returned_size = DetermineArgumentSize(field_arg, me, false) - 1;
               }
               break;
            }
            case OpcodeByteValue.PUTFIELD :
            {
               if(this.Arguments != null && this.Arguments.Count > 0)
               {
                  field_arg = this.Arguments[0];
                  returned_size = (DetermineArgumentSize(field_arg, me, false)*-1) - 1;
               }
               break;
            }
            // Virtual, special and interface calls pass false so the receiver is popped too.
            // Static and dynamic calls pass true.
            case OpcodeByteValue.INVOKEVIRTUAL :
            case OpcodeByteValue.INVOKESPECIAL :
            case OpcodeByteValue.INVOKEINTERFACE :
            {
               if(this.Arguments != null && this.Arguments.Count > 0)
               {
                  method_arg = this.Arguments[0];
                  returned_size = DetermineArgumentSize(method_arg, me, false);
               }
               break;
            }
            case OpcodeByteValue.INVOKESTATIC :
            {
               if(this.Arguments != null && this.Arguments.Count > 0)
               {
                  method_arg = this.Arguments[0];
                  returned_size = DetermineArgumentSize(method_arg, me, true);
               }
               break;
            }
            case OpcodeByteValue.INVOKEDYNAMIC :
            {
               if(this.Arguments != null && this.Arguments.Count > 0)
               {
                  method_arg = this.Arguments[0];
                  returned_size = DetermineArgumentSize(method_arg, me, true);
               }
               break;
            }
            case OpcodeByteValue.ATHROW : returned_size = -1; break;
            case OpcodeByteValue.WIDE : returned_size = 0; break;
            case OpcodeByteValue.MULTIANEWARRAY :
            {
               // One count is popped for each dimension the instruction gives (its second
               // argument), which may be fewer than the array type has, and the array is pushed.
               if(this.Arguments != null && this.Arguments.Count > 1)
               {
                  // Example: with a dimension count of 3, three counts are popped and one array
                  // pushed, giving 1 − 3 = −2.
                  returned_size = 1 - this.Arguments[1].Value;
               }
               break;
            }
            case OpcodeByteValue.GOTO_W : returned_size = 0; break;
            case OpcodeByteValue.JSR_W : returned_size = 1; break;
         }
      }
      else
      {
         returned_size = size;
      }
      //we need to account for special circumstances
      //starting with the exceptions table
      foreach(ExceptionTableEntry entry in ca.ExceptionTable)
      {
         if (entry.HandlerLabel != null && HasLabel(entry.HandlerLabel))
         {
            returned_size++;
            break;
         }
      }
      return returned_size;
   }
   /// <summary>
   /// Looks up the constant pool entry whose index is the operand's Value. A class entry gives 1
   /// minus its array dimensions, so "[[I" gives −1. A field reference gives the field's slot
   /// count, and method, interface method and invokedynamic entries give FindAllocationCount of
   /// their descriptor. Any other tag gives 0.
   /// </summary>
   private int DetermineArgumentSize(Argument arg, MethodEditor me, bool staticFlag)
   {
      int arg_size = 0;
      PoolEntry constant = me.Parent.GetConstant(arg.Value);
      byte tag = constant.Tag;
      switch (tag)
      {
         case PoolEntry.CONSTANT_Class :
         {
            ClassFileBaseDescriptor desc = new ClassFileBaseDescriptor(((ClassPoolEntry) constant).InternalClassName);
            arg_size = -1 * desc.Dimensions;
            arg_size++;
            break;
         }
         case PoolEntry.CONSTANT_Fieldref :
         {
            ClassFileBaseDescriptor field_desc = new ClassFileBaseDescriptor(((FieldReferencePoolEntry) constant).Type);
            arg_size = field_desc.AllocationCount;
            break;
         }
         case PoolEntry.CONSTANT_Methodref :
         {
            ClassFileMethodDescriptor method_desc = new ClassFileMethodDescriptor(((MethodReferencePoolEntry) constant).Type);
            arg_size = method_desc.FindAllocationCount(staticFlag);
            break;
         }
         case PoolEntry.CONSTANT_InterfaceMethodref :
         {
            ClassFileMethodDescriptor method_desc = new ClassFileMethodDescriptor(((InterfaceMethodReferencePoolEntry) constant).Type);
            arg_size = method_desc.FindAllocationCount(staticFlag);
            break;
         }
         case PoolEntry.CONSTANT_InvokeDynamic :
         {
            ClassFileMethodDescriptor method_desc = new ClassFileMethodDescriptor(((InvokeDynamicPoolEntry) constant).NameAndType.Type);
            arg_size = method_desc.FindAllocationCount(staticFlag);
            break;
         }
      }//end switch
      return arg_size;
   }
   public Argument GetFirstArg()
   {
      Argument arg = null;
      if(this.arguments.Count > 0)
      {
         arg = this.arguments[0];
      }
      return arg;
   }
   /// <summary>
   /// Replaces only the operand's value. Its width is not touched, so the size stays the same. An
   /// index outside the list throws.
   /// </summary>
   public void SetBranchValue(int index, int value)
   {
      this.arguments[index].Value = value;
   }
   /// <summary>
   /// Every add recalculates the size, so the size always includes all operands added so far.
   /// </summary>
   public void AddArg(Argument arg)
   {
      this.arguments.Add(arg);
      CalculateSize();
   }

   /// <summary>
   /// Branch target placeholder: the value is 0 until the label is resolved, PleaseRefine marks it
   /// for that, and it is written as a signed 2-byte offset. The wide version below is the same but
   /// 4 bytes.
   /// </summary>
   public void AddDestinationArg(string label)
   {
      Argument arg = new Argument();
      arg.PleaseRefine = true;
      arg.Data = label;
      arg.DestinationFlag = true;
      arg.Value = 0;
      arg.Width = 2;
      AddArg(arg);
   }

   public void AddWideDestinationArg(string label)
   {
      Argument arg = new Argument();
      arg.PleaseRefine = true;
      arg.Data = label;
      arg.DestinationFlag = true;
      arg.Value = 0;
      arg.Width = 4;
      AddArg(arg);
   }

   /// <summary>
   /// Field index operands print with a leading '#'. The byte overload takes 1 byte and the ushort
   /// overload takes 2.
   /// </summary>
   public void AddFieldIndex(byte val)
   {
      Argument arg = new Argument();
      arg.IntegerFlag = true;
      arg.Value = val;
      arg.Width = 1;
      arg.FieldIndexFlag = true;
      AddArg(arg);
   }
   public void AddFieldIndex(ushort val)
   {
      Argument arg = new Argument();
      arg.IntegerFlag = true;
      arg.Value = val;
      arg.Width = 2;
      arg.FieldIndexFlag = true;
      AddArg(arg);
   }
   /// <summary>
   /// The width follows the C# overload chosen: byte is 1, ushort is 2, int is 4. An unsuffixed
   /// literal such as 5 therefore picks the int overload and takes 4 bytes unless it is cast first.
   /// </summary>
   public void AddArg(byte val)
   {
      Argument arg = new Argument();
      arg.IntegerFlag = true;
      arg.Value = val;
      arg.Width = 1;
      AddArg(arg);
   }
   public void AddArg(ushort val)
   {
      Argument arg = new Argument();
      arg.IntegerFlag = true;
      arg.Value = val;
      arg.Width = 2;
      AddArg(arg);
   }
   public void AddArg(int val)
   {
      Argument arg = new Argument();
      arg.IntegerFlag = true;
      arg.Value = val;
      arg.Width = 4;
      AddArg(arg);
   }
   /// <summary>
   /// Named field operand of 2 bytes. Its value stays 0, and 0 is what gets written until it is
   /// set.
   /// </summary>
   public void AddFieldArg(string field)
   {
      Argument arg = new Argument();
      arg.FieldFlag = true;
      arg.Name = field;
      arg.Data = "";
      arg.Width = 2;
      AddArg(arg);
   }
   /// <summary>
   /// Pads so that the operands after the opcode byte at pc start on a multiple of 4. For pc 5, (5
   /// + 1) % 4 = 2, so 2 zero bytes are added and the operands start at 8. For pc 3 no padding is
   /// needed. It is always 0 when Padding is off.
   /// </summary>
   private int GetPaddingSize()
   {
      int returned_size = 0;
      int mod = 0;
      if(this.Padding)
      {
         mod = (this.pc+1) % 4;
         if (mod != 0)
         {
            returned_size = 4 - mod;
         }
      }
      return returned_size;
   }
   private void WriteArgs(PrimitiveBag pb, ClassEditor ce)
   {
      int val = 0;
      int width = 0;
      int arg_index = 0;
      Argument arg = null;
      for(arg_index = 0; arg_index < this.arguments.Count; arg_index++)
      {
         arg = this.arguments[arg_index];
         // Writing also marks the whole instruction PleaseRefine when any operand still needs its
         // final value.
         if(arg.PleaseRefine)
         {
            this.pleaseRefine = true;
         }
         width = arg.Width;
         val = arg.Value;
         // Two-byte destinations are written signed because branch offsets can be negative. Other
         // 2-byte operands are written unsigned.
         if(width == 4)
         {
            pb.PutInt(val);
         }
         if(width == 2)
         {
            if(arg.DestinationFlag)
            {
               pb.PutShort((short) val);
            }
            else
            {
               pb.PutUnsignedShort((ushort) val);
            }
         }
         if(width == 1)
         {
            pb.Put((byte) val);
         }
      }
   }

   /// <summary>
   /// The layout is seven spaces, then "pc:" when Addressed, then each label except the last on its
   /// own line, then the last label with ':' (or eight spaces when there is none). It is padded to
   /// length 16, followed by a space, then the mnemonic and operands unless size is 0.
   /// </summary>
   public override string ToString()
   {
      int pos = 0;
      StringBuilder returned_value = new StringBuilder();
      string pcstr = this.pc.ToString();
      string nextLabel = "        ";// IMPORTANT! Add 8 spaces to nextLabel.
      string op = OpcodeString;
      pos = returned_value.Length;
      for(; pos < 6; pos++)
      {
         returned_value.Append(" ");
      }
      returned_value.Append(" ");
      if(this.Addressed)
      {
         returned_value.Append(pcstr);
         returned_value.Append(":");
      }

      if(this.labels.Count > 0)
      {
         StringBuilder res = new StringBuilder();
         for (pos = 0; pos < this.labels.Count; pos++)
         {
            if (pos < this.labels.Count - 1)
            {
               res.Append(this.labels[pos]);
               res.Append(":\n");
            }
            else
            {
               nextLabel = this.labels[pos] + ":";
            }
         }
         if (res.Length > 0)
         {
            returned_value.Append(res.ToString());
         }
      }
      returned_value.Append(nextLabel);
      pos = returned_value.Length;
      // The length counts the whole builder, including earlier label lines, so after several
      // labels fewer spaces, or none, are added.
      for(; pos < 16; pos++)
      {
         returned_value.Append(" ");
      }
      returned_value.Append(" ");
      if(this.size > 0)
      {
         returned_value.Append(op);
         pos = 0;
         for(; pos < this.arguments.Count; pos++)
         {
            returned_value.Append(" ");
            returned_value.Append(this.arguments[pos].ToString());
         }
      }
      return returned_value.ToString();
   }


}
