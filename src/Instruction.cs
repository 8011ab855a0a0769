/*
 * Models one Java bytecode instruction for an assembler: its opcode, ordered argument list, branch
 * labels, source line and stack-frame data. The builder methods wrap values in BasicArgument
 * objects and append them in call order. Position matters because GetStackDelta reads descriptors
 * from argument 0 and the MULTIANEWARRAY dimension count from argument 1. GetStackDelta combines
 * fixed deltas from OpcodeMap with deltas computed from those descriptors, and adds one at
 * exception handler labels of the parent CodeBlock. Setting the opcode or adding a variable reruns
 * a check of variable descriptors against the opcode. XmlSerializer attributes choose what is
 * written; the Guid identity used by Equals is not.
 */
using System.Collections.Generic;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public class Instruction
    {
        /// <summary>
        /// Opcode mnemonic used by ToString and written to XML. The OpcodeDetail setter overwrites
        /// it with the detail's Name, so the two agree unless OpcodeName is later set directly.
        /// </summary>
        private string opcodeName;
        private string extra = null;
        /// <summary>
        /// Null only until a constructor assigns it. GetStackDelta and FlowInstruction dereference
        /// it, while ValidateVariables tolerates null.
        /// </summary>
        private OpcodeDetail opcodeDetail = null;
        /// <summary>
        /// Sentinel that OpcodeMap.StackSizeDelta returns for opcodes whose stack effect
        /// GetStackDelta must compute from the arguments instead of looking it up.
        /// </summary>
        private const int VariableStackSize = OpcodeMap.VariableStackSize;
        /// <summary>
        /// Per-instance identity behind Equals and GetHashCode. It is not serialized, so an
        /// instance loaded from XML gets a fresh Guid from the parameterless constructor.
        /// </summary>
        private System.Guid id;

        /// <summary>
        /// Starts empty, and order is significant: GetStackDelta reads field and method descriptors
        /// from index 0 and the MULTIANEWARRAY dimension count from index 1.
        /// </summary>
        private IEmissionArgument[] arguments = new IEmissionArgument[] { };

        /// <summary>
        /// Names of branch targets that resolve to this instruction; one instruction can carry
        /// several. The public Labels setter may replace the list with null, so readers here check
        /// for null first.
        /// </summary>
        private List<string> labels = new List<string>();

        /// <summary>
        /// Parameterless form, also used by XmlSerializer: the opcode starts as NOP and the line as
        /// -1, meaning no source line.
        /// </summary>
        public Instruction()
        {
            this.opcodeName = "Nop";
            this.OpcodeDetail = AssemblerUtil.LookupByCode(OpcodeValues.NOP);
            this.Line = -1;
            this.id = System.Guid.NewGuid();
        }

        /// <summary>
        /// The opcode name is filled in by the OpcodeDetail setter from the looked-up detail, not
        /// assigned here.
        /// </summary>
        public Instruction(OpcodeValues oc)
        {
            this.OpcodeDetail = AssemblerUtil.LookupByCode(oc);
            this.Line = -1;
            this.id = System.Guid.NewGuid();
        }

        /// <summary>
        /// Allocates an array one longer and copies the old entries, so each call costs time
        /// proportional to the current count. Arguments are never reordered, so callers must add
        /// them in operand order.
        /// </summary>
        public void AddArgument(IEmissionArgument argument)
        {
            int len = this.arguments.Length + 1;

            int arrlen = this.arguments.Length;
            IEmissionArgument[] newArgs = new IEmissionArgument[len];
            if (arrlen > 0)
            {
                System.Array.Copy(this.arguments, 0, newArgs, 0, arrlen);
            }
            newArgs[arrlen] = argument;
            this.arguments = newArgs;
        }

        /// <summary>
        /// Returns this so calls can be chained, e.g. inst.AddLabel("L1").AddLabel("L2"). Duplicate
        /// names are not filtered out.
        /// </summary>
        public Instruction AddLabel(string label)
        {
            this.labels.Add(label);
            return this;
        }

        /// <summary>
        /// Each constant overload stores its value in ConstantValue on a new BasicArgument; how the
        /// value's type is kept is left to BasicArgument.
        /// </summary>
        public void AddConstantArgument(int cval)
        {
            BasicArgument newArg = new BasicArgument();
            newArg.ConstantValue = cval;

            this.AddArgument(newArg);
        }

        public void AddConstantArgument(long cval)
        {
            BasicArgument newArg = new BasicArgument();
            newArg.ConstantValue = cval;

            this.AddArgument(newArg);
        }

        public void AddConstantArgument(double cval)
        {
            BasicArgument newArg = new BasicArgument();
            newArg.ConstantValue = cval;

            this.AddArgument(newArg);
        }

        public void AddConstantArgument(float cval)
        {
            BasicArgument newArg = new BasicArgument();
            newArg.ConstantValue = cval;

            this.AddArgument(newArg);
        }

        public void AddConstantArgument(string cval)
        {
            BasicArgument newArg = new BasicArgument();
            newArg.ConstantValue = cval;

            this.AddArgument(newArg);
        }

        /// <summary>
        /// A class constant is stored through ClassName as the ClassId's internal name, not through
        /// ConstantValue.
        /// </summary>
        public void AddConstantArgument(ClassId cid)
        {
            BasicArgument newArg = new BasicArgument();
            newArg.ClassName = cid.InternalClassName;

            this.AddArgument(newArg);
        }



        /// <summary>
        /// Records only the slot number, without the name, descriptor, signature or scope that
        /// AddVariable attaches.
        /// </summary>
        public void AddSlotArgument(int num)
        {
            BasicArgument newArg = new BasicArgument();
            newArg.VariableNumber = num;

            this.AddArgument(newArg);
        }

        /// <summary>
        /// Has the same effect as AddSlotArgument.
        /// </summary>
        [System.Obsolete("This method is obsolete. Use AddSlotArgument instead. Slot is a more correct term for this numeric.")]
        public void AddVariableNumberArgument(int num)
        {
            BasicArgument newArg = new BasicArgument();
            newArg.VariableNumber = num;

            this.AddArgument(newArg);
        }

        /// <summary>
        /// Needs a variable whose slot is already assigned (AutoAssignId false). It copies the
        /// name, slot, descriptor, signature and scope, then checks the descriptor against the
        /// current opcode.
        /// </summary>
        public void AddVariable(VariableModel variable)
        {
            BasicArgument newArg = new BasicArgument();

            if (variable.AutoAssignId)
            {
                throw new System.InvalidOperationException("The passed in variable has not been resolved yet. Auto assignment of the slot must be performed first.");
            }

            newArg.VariableNamePart = variable.Name;
            newArg.VariableNumber = variable.Id;
            newArg.Variable = true;

            newArg.VariableDescriptor = variable.Descripter;
            newArg.VariableSignature = variable.Signature;
            newArg.VariableScope = variable.Scope;

            // The argument is appended before validation runs. If ValidateVariables throws
            // InvalidVariableModelUsage, the argument stays in Arguments.
            this.AddArgument(newArg);

            this.ValidateVariables();
        }

        /// <summary>
        /// Stored in IntegerValue, not ConstantValue. GetStackDelta reads IntegerValue of argument
        /// 1 for MULTIANEWARRAY.
        /// </summary>
        public void AddIntegerArgument(int inum)
        {
            BasicArgument newArg = new BasicArgument();
            newArg.IntegerValue = inum;
            this.AddArgument(newArg);
        }

        public void AddClassArgument(string className)
        {
            BasicArgument newArg = new BasicArgument();
            newArg.ClassName = className;
            this.AddArgument(newArg);
        }

        /// <summary>
        /// Emits two arguments in this order: the array type as ClassName, then the count of '['
        /// characters in the whole string. For "[[Ljava/lang/String;" the count is 2, which
        /// GetStackDelta later reads from index 1 for MULTIANEWARRAY.
        /// </summary>
        public void AddArrayDefinitionArgument(string arrayDef)
        {
            BasicArgument classArg = new BasicArgument();
            BasicArgument numberArg = new BasicArgument();
            int openBracketCount = 0;
            for (int ii = 0; ii < arrayDef.Length; ii++)
            {
                if (arrayDef[ii] == '[')
                {
                    openBracketCount++;
                }
            }

            classArg.ClassName = arrayDef;
            numberArg.IntegerValue = openBracketCount;
            this.AddArgument(classArg);
            this.AddArgument(numberArg);
        }

        public void AddLabelArgument(string labelValue)
        {
            BasicArgument newArg = new BasicArgument();
            newArg.LabelValue = labelValue;
            this.AddArgument(newArg);
        }

        public void AddKeyArgument(int keyValue)
        {
            BasicArgument keyArg = new BasicArgument();
            keyArg.KeyValue = keyValue;
            this.AddArgument(keyArg);
        }

        /// <summary>
        /// The key goes first and the label second, and that order fixes the two arguments'
        /// positions.
        /// </summary>
        public void AddLookupArgument(string labelValue, int keyValue)
        {
            this.AddKeyArgument(keyValue);
            this.AddLabelArgument(labelValue);
        }

        /// <summary>
        /// Class, method name and descriptor travel in one argument. For INVOKEVIRTUAL,
        /// INVOKESPECIAL and INVOKESTATIC, GetStackDelta parses MethodDescriptorPart of argument 0,
        /// so this must be the first argument added.
        /// </summary>
        public void AddMethodSpecArgument(string className, string methodName, string methodInfo)
        {
            BasicArgument classArg = new BasicArgument();
            classArg.ClassName = className;
            classArg.MethodNamePart = methodName;
            classArg.SetMethodDescriptor(methodInfo);
            this.AddArgument(classArg);
        }

        /// <summary>
        /// Builds exactly the same argument as AddMethodSpecArgument; nothing here marks it as an
        /// interface method.
        /// </summary>
        public void AddInterfaceMethodSpecArgument(string className, string methodName, string methodInfo)
        {
            BasicArgument classArg = new BasicArgument();
            classArg.ClassName = className;
            classArg.MethodNamePart = methodName;
            classArg.SetMethodDescriptor(methodInfo);
            this.AddArgument(classArg);
        }

        /// <summary>
        /// The class, method and descriptor here belong to the bootstrap method. The call site's
        /// own name and descriptor go in DynamicName and DynamicDescriptor, and GetStackDelta reads
        /// DynamicDescriptor.
        /// </summary>
        public void AddInvokedynamicSpecArgument(string dynname, string dyndescriptor, string bootClassName, string bootMethodName, string bootMethodInfo)
        {
            BasicArgument classArg = new BasicArgument();
            classArg.ClassName = bootClassName;
            classArg.MethodNamePart = bootMethodName;
            classArg.SetMethodDescriptor(bootMethodInfo);

            classArg.DynamicName = dynname;
            classArg.DynamicDescriptor = dyndescriptor;

            this.AddArgument(classArg);
        }

        /// <summary>
        /// Same as the overload above, plus the method handle kind.
        /// </summary>
        public void AddInvokedynamicSpecArgument(string dynname, string dyndescriptor, MethodHandleKind handleKind, string bootClassName, string bootMethodName, string bootMethodInfo)
        {
            BasicArgument classArg = new BasicArgument();
            classArg.ClassName = bootClassName;
            classArg.MethodNamePart = bootMethodName;
            classArg.SetMethodDescriptor(bootMethodInfo);

            classArg.DynamicName = dynname;
            classArg.DynamicDescriptor = dyndescriptor;

            classArg.MethodHandleKind = handleKind;

            this.AddArgument(classArg);
        }

        /// <summary>
        /// For the four field opcodes, GetStackDelta builds a BaseDescriptor from
        /// FieldDescriptorPart of argument 0, so this argument must come first.
        /// </summary>
        public void AddFieldSpecArgument(string className, string fieldName, string fieldDescriptor)
        {
            BasicArgument classArg = new BasicArgument();
            classArg.ClassName = className;
            classArg.FieldDescriptorPart = fieldDescriptor;
            classArg.FieldNamePart = fieldName;
            this.AddArgument(classArg);
        }

        /// <summary>
        /// Tags the argument at argpos with template position temppos, and ignores an argpos at or
        /// past the end. An argument that is not a BasicArgument is replaced by a new BasicArgument
        /// holding only the template position, so its former contents are dropped.
        /// </summary>
        public virtual void MarkArgTemplate(int argpos, int temppos)
        {
            if (argpos < this.Arguments.Length)
            {
                BasicArgument arg1 = this.Arguments[argpos] as BasicArgument;
                if (arg1 != null)
                {
                    arg1.TemplatePosition = temppos;
                }
                else
                {
                    // Writes through the Arguments getter into the same array instance that this
                    // instruction holds.
                    this.Arguments[argpos] = new BasicArgument();
                    arg1 = (BasicArgument)this.Arguments[argpos];
                    arg1.TemplatePosition = temppos;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public System.Guid Id
        {
            get
            {
                return this.id;
            }

        }

        /// <summary>
        /// Returns the net change in operand stack slots. When OpcodeMap gives a fixed delta it is
        /// used as is. When it returns the VariableStackSize sentinel, the switch below derives the
        /// delta, and any opcode not matched there gives 0. parent supplies the exception handlers
        /// used for the final adjustment.
        /// </summary>
        public int GetStackDelta(CodeBlock parent)
        {
            int delta = 0;
            int sdelta = OpcodeMap.StackSizeDelta(this.OpcodeDetail.Value);
            if (sdelta == VariableStackSize)
            {
                // The opcodes listed from ILOAD down to IFNONNULL share the default branch, so
                // they contribute 0 when they reach this switch.
                switch (this.OpcodeDetail.Value)
                {
                    case OpcodeValues.ILOAD:
                    case OpcodeValues.LLOAD:
                    case OpcodeValues.FLOAD:
                    case OpcodeValues.DLOAD:
                    case OpcodeValues.ALOAD:
                    case OpcodeValues.IALOAD:
                    case OpcodeValues.LALOAD:
                    case OpcodeValues.FALOAD:
                    case OpcodeValues.DALOAD:
                    case OpcodeValues.AALOAD:
                    case OpcodeValues.BALOAD:
                    case OpcodeValues.CALOAD:
                    case OpcodeValues.SALOAD:

                    case OpcodeValues.ISTORE:
                    case OpcodeValues.LSTORE:
                    case OpcodeValues.FSTORE:
                    case OpcodeValues.DSTORE:
                    case OpcodeValues.ASTORE:

                    case OpcodeValues.NEW:
                    case OpcodeValues.NEWARRAY:
                    case OpcodeValues.ANEWARRAY:
                    case OpcodeValues.ARRAYLENGTH:
                    case OpcodeValues.CHECKCAST:
                    case OpcodeValues.INSTANCEOF:
                    case OpcodeValues.MONITORENTER:
                    case OpcodeValues.MONITOREXIT:
                    case OpcodeValues.IFNULL:
                    case OpcodeValues.IFNONNULL:
                    default:
                        break;
                    case OpcodeValues.LDC_W:
                        delta = 1;
                        break;

                    // Long and double values take two stack slots. That is why this case is 2, the
                    // LLOAD and DLOAD forms are 2, and the LSTORE and DSTORE forms are -2.
                    case OpcodeValues.LDC2_W:
                        delta = 2;
                        break;

                    case OpcodeValues.ILOAD_0:
                    case OpcodeValues.ILOAD_1:
                    case OpcodeValues.ILOAD_2:
                    case OpcodeValues.ILOAD_3:
                        delta = 1;
                        break;
                    case OpcodeValues.LLOAD_0:
                    case OpcodeValues.LLOAD_1:
                    case OpcodeValues.LLOAD_2:
                    case OpcodeValues.LLOAD_3:
                        delta = 2;
                        break;

                    case OpcodeValues.FLOAD_0:
                    case OpcodeValues.FLOAD_1:
                    case OpcodeValues.FLOAD_2:
                    case OpcodeValues.FLOAD_3:
                        delta = 1;
                        break;
                    case OpcodeValues.DLOAD_0:
                    case OpcodeValues.DLOAD_1:
                    case OpcodeValues.DLOAD_2:
                    case OpcodeValues.DLOAD_3:
                        delta = 2;
                        break;

                    case OpcodeValues.ALOAD_0:
                    case OpcodeValues.ALOAD_1:
                    case OpcodeValues.ALOAD_2:
                    case OpcodeValues.ALOAD_3:
                        delta = 1;
                        break;
                    case OpcodeValues.ISTORE_0:
                    case OpcodeValues.ISTORE_1:
                    case OpcodeValues.ISTORE_2:
                    case OpcodeValues.ISTORE_3:
                        delta = -1;
                        break;
                    case OpcodeValues.LSTORE_0:
                    case OpcodeValues.LSTORE_1:
                    case OpcodeValues.LSTORE_2:
                    case OpcodeValues.LSTORE_3:
                        delta = -2;
                        break;
                    case OpcodeValues.FSTORE_0:
                    case OpcodeValues.FSTORE_1:
                    case OpcodeValues.FSTORE_2:
                    case OpcodeValues.FSTORE_3:
                        delta = -1;
                        break;
                    case OpcodeValues.DSTORE_0:
                    case OpcodeValues.DSTORE_1:
                    case OpcodeValues.DSTORE_2:
                    case OpcodeValues.DSTORE_3:
                        delta = -2;
                        break;
                    case OpcodeValues.ASTORE_0:
                    case OpcodeValues.ASTORE_1:
                    case OpcodeValues.ASTORE_2:
                    case OpcodeValues.ASTORE_3:
                        delta = -1;
                        break;
                    // Each field case scales the delta by the AllocationCount of the field
                    // descriptor in argument 0. Without arguments the delta stays 0.
                    case OpcodeValues.GETSTATIC:
                        if (this.Arguments != null && this.Arguments.Length > 0)
                        {
                            BaseDescriptor des = new BaseDescriptor(this.Arguments[0].FieldDescriptorPart);
                            delta = des.AllocationCount;
                        }
                        break;
                    case OpcodeValues.PUTSTATIC:
                        if (this.Arguments != null && this.Arguments.Length > 0)
                        {
                            BaseDescriptor des = new BaseDescriptor(this.Arguments[0].FieldDescriptorPart);
                            delta = -1 * des.AllocationCount;
                        }
                        break;

                    // GETFIELD also pops the object reference: with an AllocationCount of 2 the
                    // delta is 2 - 1 = 1.
                    case OpcodeValues.GETFIELD:
                        if (this.Arguments != null && this.Arguments.Length > 0)
                        {
                            BaseDescriptor des = new BaseDescriptor(this.Arguments[0].FieldDescriptorPart);
                            delta = des.AllocationCount - 1;
                        }
                        break;
                    // PUTFIELD pops the value and the reference: with an AllocationCount of 2 the
                    // delta is -2 - 1 = -3.
                    case OpcodeValues.PUTFIELD:
                        if (this.Arguments != null && this.Arguments.Length > 0)
                        {
                            BaseDescriptor des = new BaseDescriptor(this.Arguments[0].FieldDescriptorPart);
                            delta = ((-1 * des.AllocationCount) - 1);
                        }
                        break;
                    // The count comes from MethodDescriptor.FindAllocationCount. The flag is false
                    // for these three forms, which pop an object reference, and true for
                    // INVOKESTATIC and INVOKEDYNAMIC, which pop none.
                    case OpcodeValues.INVOKEVIRTUAL:
                    case OpcodeValues.INVOKESPECIAL:
                    case OpcodeValues.INVOKEINTERFACE:
                        if (this.Arguments != null && this.Arguments.Length > 0)
                        {
                            MethodDescriptor mds = new MethodDescriptor(this.Arguments[0].MethodDescriptorPart);
                            delta = mds.FindAllocationCount(false);
                        }
                        break;
                    case OpcodeValues.INVOKESTATIC:
                        if (this.Arguments != null && this.Arguments.Length > 0)
                        {
                            MethodDescriptor mds = new MethodDescriptor(this.Arguments[0].MethodDescriptorPart);
                            delta = mds.FindAllocationCount(true);
                        }
                        break;
                    case OpcodeValues.INVOKEDYNAMIC:
                        if (this.Arguments != null && this.Arguments.Length > 0)
                        {
                            // Parses the call site descriptor, not the bootstrap method's
                            // descriptor held in MethodDescriptorPart.
                            MethodDescriptor mds = new MethodDescriptor(this.Arguments[0].DynamicDescriptor);
                            delta = mds.FindAllocationCount(true);
                        }
                        break;
                    case OpcodeValues.ATHROW:
                        delta = -1;
                        break;
                    case OpcodeValues.WIDE:
                        delta = 0;
                        break;

                    // Pops one count for each dimension the instruction gives (its second argument),
                    // which may be fewer than the array type has, and pushes the new array reference.
                    case OpcodeValues.MULTIANEWARRAY:
                        if (this.Arguments != null && this.Arguments.Length > 1)
                        {
                            // With a dimension argument of 3, the delta is 1 - 3 = -2.
                            delta = 1 - this.Arguments[1].IntegerValue;
                        }
                        break;

                    case OpcodeValues.GOTO_W:
                        delta = 0;
                        break;
                    case OpcodeValues.JSR_W:
                        delta = 1;
                        break;
                }
            }
            else
            {
                delta = sdelta;
            }

            // A handler entry starts with the caught exception reference on the stack, so an
            // instruction carrying any handler's label counts one slot more. That is still one
            // slot when several handlers share the label.
            foreach (ExceptionHandlerModel eh in parent.ExceptionHandlers)
            {
                if (this.Labels != null && this.Labels.Contains(eh.HandlerLabel))
                {
                    delta++;
                    break; //Only virtually increase the count by one
                }
            }

            return delta;
        }

        /// <summary>
        /// Each argument is written with its own ToString and preceded by a space.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int ii = 0;

            // A space goes before every label except the first. Output looks like
            // "L1: L2:opcode arg...".
            bool afterFirst = false;
            if (this.Labels != null && this.Labels.Count > 0)
            {
                foreach (string target in this.Labels)
                {
                    if (afterFirst)
                    {
                        sb.Append(" ");
                    }
                    sb.Append(target);
                    sb.Append(":");
                    afterFirst = true;
                }
            }

            // Prints the stored name, not OpcodeDetail.Name; the two differ only after OpcodeName
            // has been set directly.
            sb.Append(this.opcodeName);
            for (; ii < this.arguments.Length; ii++)
            {
                sb.Append(" ");
                sb.Append(this.arguments[ii]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Compares identity by Guid only. Two instructions with the same opcode, arguments and
        /// labels are unequal unless they share the Guid, and an instance rebuilt from XML does not
        /// equal the one it was saved from.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool ret = false;

            if (obj != null && obj is Instruction)
            {
                Instruction inst = (Instruction)obj;
                ret = this.Id.Equals(inst.Id);
            }

            return ret;
        }

        /// <summary>
        /// Matches Equals, so the hash stays stable while labels or arguments change, and
        /// instructions can key sets and dictionaries.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }

        /// <summary>
        /// Not serialized and not read in this class; it defaults to 0.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int BasicBlockId
        {
            get; set;
        }

        /// <summary>
        /// Reading gives the first label. Setting replaces all labels with this single one.
        /// Hidden from XML because Labels carries the same data.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [System.Obsolete("This property is obsolete. Use the Labels property instead.")]
        public string Label
        {
            get
            {
                string label = null;
                if (this.labels != null && this.labels.Count > 0)
                {
                    label = this.labels[0];
                }
                return label;
            }
            set
            {
                if (this.labels == null)
                {
                    this.labels = new System.Collections.Generic.List<string>();
                }
                else
                {
                    this.labels.Clear();
                }

                this.labels.Add(value);
            }
        }

        /// <summary>
        /// Serialized as the Labels element. The setter accepts null, after which HasLabels is
        /// false and the Label setter creates a new list.
        /// </summary>
        [System.Xml.Serialization.XmlArray(ElementName = "Labels")]
        public System.Collections.Generic.List<string> Labels
        {
            get
            {
                return this.labels;
            }
            set
            {
                this.labels = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool HasLabels
        {
            get
            {
                bool ret = false;

                if (this.labels != null && this.labels.Count > 0)
                {
                    ret = true;
                }

                return ret;
            }
        }

        /// <summary>
        /// Written as the opcode attribute. Setting it changes only the name, so an instruction
        /// loaded from XML keeps the NOP detail from the parameterless constructor until
        /// OpcodeDetail is assigned.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "opcode")]
        public string OpcodeName
        {
            get
            {
                return this.opcodeName;
            }
            set
            {
                this.opcodeName = value;
            }
        }

        /// <summary>
        /// Delegates to OpcodeMap using OpcodeDetail, which must be non-null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool FlowInstruction
        {
            get
            {
                return OpcodeMap.IsFlowInstruction(this.OpcodeDetail.Value);
            }
        }

        /// <summary>
        /// Raw argument array, not serialized; BasicArguments is its XML form. The setter accepts
        /// null, but ToString and AddArgument dereference the array, so keep it non-null when
        /// calling them.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IEmissionArgument[] Arguments
        {
            get
            {
                return this.arguments;
            }
            set
            {
                this.arguments = value;
            }
        }

        /// <summary>
        /// XML form of Arguments. The getter copies references into a new array and throws
        /// InvalidOperationException if any argument is not a BasicArgument. The setter copies into
        /// a new array and leaves Arguments unchanged when given null.
        /// </summary>
        [System.Xml.Serialization.XmlArray(ElementName = "Arguments")]
        public BasicArgument[] BasicArguments
        {
            get
            {
                BasicArgument[] bArgs = null;
                int slot = 0;
                if (this.Arguments == null)
                {
                    return bArgs;
                }
                bArgs = new BasicArgument[this.Arguments.Length];
                foreach (IEmissionArgument arg in this.Arguments)
                {
                    if (arg is BasicArgument)
                    {
                        bArgs[slot++] = (BasicArgument)arg;
                    }
                    else
                    {
                        throw new System.InvalidOperationException("Arguments registered contain a non-BasicArgument type. Aborting operation.");
                    }
                }

                return bArgs;
            }
            set
            {
                if (value != null)
                {
                    this.Arguments = new IEmissionArgument[value.Length];
                    int ii = 0;
                    foreach (IEmissionArgument arg in value)
                    {
                        this.Arguments[ii++] = arg;
                    }
                }
           }
        }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "extra")]
        public string Extra
        {
            get
            {
                return this.extra;
            }
            set
            {
                this.extra = value;
            }
        }


        /// <summary>
        /// Not serialized. The setter needs a non-null value because it copies the value's Name
        /// into the opcode name. It then reruns ValidateVariables, so switching the opcode rechecks
        /// any variable arguments already added.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public OpcodeDetail OpcodeDetail
        {
            get
            {
                return this.opcodeDetail;
            }
            set
            {
                this.opcodeDetail = value;
                this.opcodeName = this.opcodeDetail.Name;
                this.ValidateVariables();
            }
        }


        /// <summary>
        /// Source line, or -1 when there is none; HasLine is true for 0 and above.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "line")]
        public int Line { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public bool HasLine
        {
            get
            {
                return this.Line >= 0;
            }
        }

        [System.Xml.Serialization.XmlElement(ElementName = "StackFrame")]
        public StackMapFrameModel StackFrameModel { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public int ChopLocalHere { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public bool ExceptionTarget { get; set; }

        /// <summary>
        /// Unlike the neighbouring flags it has no XmlIgnore, so XmlSerializer writes it.
        /// </summary>
        public BaseDescriptor TargetExceptionDescriptor { get; set; }

        /// <summary>
        /// Checks the descriptor of each variable argument against the value type the opcode
        /// handles, and throws InvalidVariableModelUsage on a mismatch. Nothing is checked before
        /// an opcode is set, nor for array element loads or any opcode not listed.
        /// </summary>
        private void ValidateVariables()
        {
            if (this.OpcodeDetail != null)
            {
                switch (this.OpcodeDetail.Value)
                {
                    case OpcodeValues.ILOAD:
                    case OpcodeValues.ILOAD_0:
                    case OpcodeValues.ILOAD_1:
                    case OpcodeValues.ILOAD_2:
                    case OpcodeValues.ILOAD_3:
                    case OpcodeValues.ISTORE:
                    case OpcodeValues.ISTORE_0:
                    case OpcodeValues.ISTORE_1:
                    case OpcodeValues.ISTORE_2:
                    case OpcodeValues.ISTORE_3:
                    case OpcodeValues.IINC:
                        // The int group accepts the non-array types I, C, B, S and Z, because
                        // byte, char, short and boolean locals are held as ints. A descriptor with
                        // Dimensions 1 is rejected here.
                        this.ValidateVariableTypeCodes(new System.Func<BaseDescriptor, bool>((BaseDescriptor desc) => { 
                            return desc.Dimensions == 0 && (desc.TypeCode == 'I' || desc.TypeCode == 'C' || desc.TypeCode == 'B' || desc.TypeCode == 'S' || desc.TypeCode == 'Z');
                        }));
                        break;
                    case OpcodeValues.LLOAD:
                    case OpcodeValues.LLOAD_0:
                    case OpcodeValues.LLOAD_1:
                    case OpcodeValues.LLOAD_2:
                    case OpcodeValues.LLOAD_3:
                    case OpcodeValues.LSTORE:
                    case OpcodeValues.LSTORE_0:
                    case OpcodeValues.LSTORE_1:
                    case OpcodeValues.LSTORE_2:
                    case OpcodeValues.LSTORE_3:
                        this.ValidateVariableTypeCodes(new System.Func<BaseDescriptor, bool>((BaseDescriptor desc) => {
                            return desc.Dimensions == 0 && desc.TypeCode == 'J';
                        }));
                        break;
                    case OpcodeValues.FLOAD:
                    case OpcodeValues.FLOAD_0:
                    case OpcodeValues.FLOAD_1:
                    case OpcodeValues.FLOAD_2:
                    case OpcodeValues.FLOAD_3:
                    case OpcodeValues.FSTORE:
                    case OpcodeValues.FSTORE_0:
                    case OpcodeValues.FSTORE_1:
                    case OpcodeValues.FSTORE_2:
                    case OpcodeValues.FSTORE_3:
                        this.ValidateVariableTypeCodes(new System.Func<BaseDescriptor, bool>((BaseDescriptor desc) => {
                            return desc.Dimensions == 0 && desc.TypeCode == 'F';
                        }));
                        break;
                    case OpcodeValues.DLOAD:
                    case OpcodeValues.DLOAD_0:
                    case OpcodeValues.DLOAD_1:
                    case OpcodeValues.DLOAD_2:
                    case OpcodeValues.DLOAD_3:
                    case OpcodeValues.DSTORE:
                    case OpcodeValues.DSTORE_0:
                    case OpcodeValues.DSTORE_1:
                    case OpcodeValues.DSTORE_2:
                    case OpcodeValues.DSTORE_3:
                        this.ValidateVariableTypeCodes(new System.Func<BaseDescriptor, bool>((BaseDescriptor desc) => {
                            return desc.Dimensions == 0 && desc.TypeCode == 'D';
                        }));
                        break;
                    case OpcodeValues.ALOAD:
                    case OpcodeValues.ALOAD_0:
                    case OpcodeValues.ALOAD_1:
                    case OpcodeValues.ALOAD_2:
                    case OpcodeValues.ALOAD_3:
                    case OpcodeValues.ASTORE:
                    case OpcodeValues.ASTORE_0:
                    case OpcodeValues.ASTORE_1:
                    case OpcodeValues.ASTORE_2:
                    case OpcodeValues.ASTORE_3:
                        this.ValidateVariableTypeCodes(new System.Func<BaseDescriptor, bool>((BaseDescriptor desc) => {
                            return desc.Dimensions > 0 || desc.TypeCode == 'L';
                        }));
                        break;
                    case OpcodeValues.IALOAD:
                    case OpcodeValues.LALOAD:
                    case OpcodeValues.FALOAD:
                    case OpcodeValues.DALOAD:
                    case OpcodeValues.AALOAD:
                    case OpcodeValues.BALOAD:
                    case OpcodeValues.CALOAD:
                    case OpcodeValues.SALOAD:
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Arguments whose VariableDescriptor is null are skipped, and a null or empty array tests
        /// nothing. Every descriptor present must pass, not only the first.
        /// </summary>
        private void ValidateVariableTypeCodes(System.Func<BaseDescriptor, bool> isCompatible)
        {
            if (this.Arguments != null && this.Arguments.Length > 0)
            {
                foreach (IEmissionArgument arg in this.Arguments)
                {
                    if (arg.VariableDescriptor != null)
                    {
                        if (!isCompatible(arg.VariableDescriptor))
                        {
                            throw new InvalidVariableModelUsage($"The variable descriptor is not compatible with the {this.OpcodeDetail.Value} opcode.");
                        }
                    }
                }
            }
        }
    }
}
