/*
 * Models one method record of a class file. Input and Output move the access flags, the name and
 * descriptor pool indices and the attribute list through a PrimitiveBag. Resolve turns the indices
 * into text, and Commit writes edited text back into the same UTF-8 pool entries. Attributes live
 * in both a list and an array: every mutator edits the list and then rebuilds the array and count
 * that Output and the lookups read. Code-level work such as opcodes, labels, exception entries,
 * tables, stack map frames and rendering is forwarded to the first CodeAttributeInfo in the array,
 * and either throws or does nothing when there is none.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RENSAREN.IO.DataBag;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// Two method editors are equal when name, descriptor and modifier bits match. Every boolean
    /// flag property below reads and writes the single Access value.
    /// </summary>
    public class MethodEditor : AttributeHolder, SignatureHolder
    {
        /// <summary>
        /// Both indices are one-based positions in the constant pool and are read from pool[index -
        /// 1]. Zero means not yet assigned, and Resolve then leaves the editor unresolved.
        /// </summary>
        private ushort nameIndex = 0, descriptorIndex = 0;
        /// <summary>
        /// Output writes this count and loops over this many array elements, so it has to match
        /// attributes.Length. Each mutator recomputes it from the rebuilt array.
        /// </summary>
        private ushort attributesCount = 0;
        private AttributeInfo[] attributes = new AttributeInfo[0];
        private bool resolved = false;
        private String name = null, descriptor = null;
        /// <summary>
        /// The working copy of the attributes: Add and Remove edit this list, then copy it into the
        /// array.
        /// </summary>
        private List<AttributeInfo> attributesVector = new List<AttributeInfo>();
        /// <summary>
        /// Exception class names kept apart from the attribute list; Output never writes them, and
        /// they only reach a file through whatever builds an Exceptions attribute from them.
        /// </summary>
        private List<String> thrownExceptions = new List<String>();
        /// <summary>
        /// These values are copied into the code attribute's MaxStack and MaxLocals when automatic
        /// allocation is off for them, and receive the computed values when it is on.
        /// </summary>
        private int stackSize = 0, localVarCount = 0;
        /// <summary>
        /// Allows you to repackage the method removing or inserting new libraries. 
        /// </summary>
        /// <param name="map">Specify the find patterns and the replace names.</param>
        public void Repackage(Dictionary<String, String> map)
        {
            // The MethodDescriptor getter builds a new descriptor object from the stored string on
            // each call. The edited copy must therefore be assigned back on the next lines, or the
            // change is lost.
            ClassFileMethodDescriptor cfd = MethodDescriptor;
            cfd.Repackage(map);
            MethodDescriptor = cfd;
        }
        /**
         * Adds an attribute to the methods attribute collection.
         *
         * @param attinfo The attribute to be added.
         */
        public void AddAttribute(AttributeInfo attinfo)
        {
            // A code attribute replaces the existing one instead of being appended, because a
            // method keeps at most one here. For example, [Code, Exceptions] plus a new code
            // attribute becomes [newCode, Exceptions].
            bool add = true;
            if(attinfo is CodeAttributeInfo)
            {
                // The check reads the flags as they are at call time, so Native or Abstract set
                // later does not reject a code attribute added earlier.
                if(Native || Abstract)
                {
                    throw new ArgumentException("Can not add a code attribute to an abstract or native method.");
                }
                else
                {
                    // The loop does not stop at the first match; every code attribute already in
                    // the list is replaced by the same new instance.
                    for(int i = 0; i < attributesVector.Count; i++)
                    {
                        if(attributesVector[i] is CodeAttributeInfo)
                        {
                            attributesVector[i] = attinfo;
                            add = false;
                        }
                    }
                }
            }
            if(add)
            {
                attributesVector.Add(attinfo);
            }
            // The array is rebuilt because Output, FindAttribute, CodeAttribute and
            // ExceptionsAttribute all read the array, not the list.
            attributes = new AttributeInfo[attributesVector.Count];
            attributesVector.CopyTo(attributes);
            attributesCount = (ushort)attributes.Length;
        }
        /**
         * Removes an attribute to the method editor.
         *
         * @param rattinfo The attribute to remove.
         */
        public void RemoveAttribute(AttributeInfo rattinfo)
        {
            // List.Remove drops only the first element equal to the argument. If the attribute is
            // absent, the list is unchanged but the array and count are still rebuilt.
            attributesVector.Remove(rattinfo);
            attributes = new AttributeInfo[attributesVector.Count];
            attributes = attributesVector.ToArray();
            attributesCount = (ushort)attributes.Length;
        }
        /**
         * Finds an attribute based on its name.
         *
         * @param name The name, and Atribute name from the constant pool.
         * @return AttributeInfo Returns null or an AttributeInfo reference if found.
         */
        public AttributeInfo FindAttribute(String name)
        {
            AttributeInfo ai = null;
            // When names repeat, the last match is kept.
            foreach(AttributeInfo att in attributes)
            {
                // Attributes with a null name are skipped, and a null argument never matches, so
                // FindAttribute(null) returns null.
                if(att.Name != null)
                {
                    if(att.Name.Equals(name))
                    {
                        ai = att;
                    }
                }
            }
            return ai;
        }
        /**
         * Removes the attribute from the vector that has the name passed.
         *
         * @param name Check to see if the attribute name is in this collection using the FindAttribute() method.
         */
        public void RemoveAttributeByName(String name)
        {
            // Only the attribute FindAttribute picks, the last one with that name, is removed; any
            // earlier duplicates stay.
            AttributeInfo ai = FindAttribute(name);
            if(ai != null)
            {
                RemoveAttribute(ai);
            }
        }
        /// <summary>
        /// The field order here (flags, name index, descriptor index, count, then each attribute)
        /// is the order Input reads, so the two must change together.
        /// </summary>
        public void Output(PrimitiveBag pb)
        {
            int i = 0;
            pb.PutUnsignedShort(AccessFlags);
            pb.PutUnsignedShort(nameIndex);
            pb.PutUnsignedShort(descriptorIndex);
            pb.PutUnsignedShort(attributesCount);
            for(i = 0; i < attributesCount; i++)
            {
                attributes[i].Output(pb);
            }
        }
        /// <summary>
        /// Name and descriptor appear only once they are set by Resolve or assignment. The access
        /// words are followed by the raw flags in hexadecimal, and Bridge and Synthetic are not
        /// spelled out.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder asb = new StringBuilder();
            if(name != null)
            {
                sb.Append("Name =" + name);
                sb.Append(",");
            }
            if(descriptor != null)
            {
                sb.Append("Descriptor =" + descriptor);
                sb.Append(",");
            }
            sb.Append("Name Index=" + nameIndex);
            sb.Append(",");
            sb.Append("Descriptor Index=" + descriptorIndex);
            sb.Append(",Access='");
            if(Public)
            {
                asb.Append("public ");
            }
            if(Protected)
            {
                asb.Append("protected ");
            }
            if(Private)
            {
                asb.Append("private ");
            }
            if(Final)
            {
                asb.Append("final ");
            }
            if(Static)
            {
                asb.Append("static ");
            }
            if(Native)
            {
                asb.Append("native ");
            }
            if(Strict)
            {
                asb.Append("strictfp ");
            }
            if(Abstract)
            {
                asb.Append("abstract ");
            }
            if(Synchronized)
            {
                asb.Append("synchronized ");
            }
            if(Vararg)
            {
                asb.Append("vararg ");
            }
            sb.Append(asb.ToString().Trim());
            sb.Append("'");
            sb.Append("<0x");
            sb.Append(AccessFlags.ToString("X"));
            sb.Append(">");
            return sb.ToString();
        }
        /// <summary>
        /// Reads the same sequence Output writes. Every attribute becomes a GenericAttributeInfo
        /// whatever its name, and the array is sized by the count just read.
        /// </summary>
        public void Input(PrimitiveBag pb)
        {
            int i = 0;
            AccessFlags = pb.GetUnsignedShort();
            nameIndex = pb.GetUnsignedShort();
            descriptorIndex = pb.GetUnsignedShort();
            attributesCount = pb.GetUnsignedShort();
            attributes = new GenericAttributeInfo[attributesCount];
            for(i = 0; i < attributesCount; i++)
            {
                attributes[i] = new GenericAttributeInfo();
                attributes[i].Input(pb);
                // Input appends without clearing the list.
                attributesVector.Add(attributes[i]);
            }
        }
        /**
         * A more convenient way to set up the method, all Strings passed in should be lowercase in this method and match the corresponding java access modifiers.
         *
         * @param access The access specifiers to set.
         */
        public void SetAccessFlags(String access)
        {
            // Splits on single spaces and clears all flags first, so any flag not named, Synthetic
            // included, ends up off. Matching is exact and case-sensitive; unknown words and the
            // empty pieces left by double spaces are ignored. Vararg, Bridge and Synthetic cannot
            // be set this way. For example, "public static" leaves exactly Public and Static set.
            String[] sa = access.Split(' ');
            Access = ModifierConstants.NONE;
            foreach(String i in sa)
            {
                if(i.Equals("private"))
                {
                    Private = true;
                }
                if(i.Equals("public"))
                {
                    Public = true;
                }
                if(i.Equals("static"))
                {
                    Static = true;
                }
                if(i.Equals("final"))
                {
                    Final = true;
                }
                if(i.Equals("protected"))
                {
                    Protected = true;
                }
                if(i.Equals("native"))
                {
                    Native = true;
                }
                if(i.Equals("abstract"))
                {
                    Abstract = true;
                }
                if(i.Equals("strictfp"))
                {
                    Strict = true;
                }
                if(i.Equals("synchronized"))
                {
                    Synchronized = true;
                }
            }
        }
        /*
         * FindLabeled returns an Opcode reference to the label in the method.
         */
        public Opcode FindLabeled(String label)
        {
            // Returns null when there is no code attribute; otherwise it returns whatever the code
            // attribute's own label lookup gives.
            CodeAttributeInfo cai = CodeAttribute;
            Opcode opc = null;
            if(cai != null)
            {
                opc = cai.FindLabeled(label);
            }
            return opc;
        }
        /*
         * This simply allows you to find a label for a jump probably... if you dont have the offset for it.
         */
        public int FindLabelPc(String label)
        {
            Opcode opc = FindLabeled(label);
            // -1 signals that the label was not found or there is no code, since a real PC is
            // never negative.
            int rt = -1;
            if(opc != null)
            {
                rt = opc.PC;
            }
            return rt;
        }
        /// <summary>
        /// This method and the next two forward to the code attribute and quietly do nothing for a
        /// method without one, unlike AddOpcode, which throws.
        /// </summary>
        public void PointExceptionTable(ClassEditor ce)
        {
            CodeAttributeInfo cai = CodeAttribute;
            if(cai != null)
            {
                cai.PointExceptionTable(ce);
            }
        }
        public void InitializeLineNumberTable(ClassEditor ce)
        {
            CodeAttributeInfo cai = CodeAttribute;
            if(cai != null)
            {
                cai.InitializeLineNumberTable(ce);
            }
        }
        public void InitializeVariablesTables(ClassEditor ce)
        {
            CodeAttributeInfo cai = CodeAttribute;
            if(cai != null)
            {
                cai.InitializeVariablesTables(ce);
            }
        }
        /// <summary>
        /// First runs the automatic allocation steps, which may generate stack map frames. Then,
        /// for every frame not yet marked resolved, each Object-category verification type in
        /// locals and stack gets a class constant added through the class editor, and that
        /// constant's index is stored in it. Frames already marked resolved are left untouched.
        /// </summary>
        public void InitializeStackMapFrameEntry(ClassEditor ce)
        {
            CodeAttributeInfo cai = CodeAttribute;
            if(cai != null)
            {
                AutomaticAllocationTasks();
                //There is a StackFrame map entry in here some place.
                foreach(AttributeInfo ai in cai.Attributes)
                {
                    if(ai is StackMapTableAttributeInfo sai)
                    {
                        foreach(StackMapFrameEntry entry in sai.Entries)
                        {
                            if(!entry.Resolved)
                            {
                                for(int j = 0;j < entry.Locals.Count;j++)
                                {
                                    VerificationType vt = entry.Locals[j];
                                    if(vt.Category == ByteCodeVerificationCategory.Object)
                                    {
                                        if(vt.ClassName == null)
                                        {
                                            // Throwing here leaves the verification types
                                            // processed so far already converted and their
                                            // constants already added to the class.
                                            throw new InvalidOperationException("ClassName must be defined for an Object VerificationType instance.");
                                        }
                                        ClassPoolEntry cpe = new ClassPoolEntry();
                                        cpe.InternalClassName = vt.ClassName;
                                        // AddConstant returns an int, which is narrowed to the
                                        // two-byte index a verification type stores.
                                        vt.Index = (ushort)ce.AddConstant(cpe);
                                        vt.Resolved = true;
                                        // Writing vt back into the list keeps the updated index
                                        // whether vt is a copy or a shared reference.
                                        entry.Locals[j] = vt;
                                    }
                                }
                                for(int j = 0; j < entry.Stack.Count; j++)
                                {
                                    VerificationType vt = entry.Stack[j];
                                    if(vt.Category == ByteCodeVerificationCategory.Object)
                                    {
                                        if(vt.ClassName == null)
                                        {
                                            throw new InvalidOperationException("ClassName must be defined for an Object VerificationType instance.");
                                        }
                                        ClassPoolEntry cpe = new ClassPoolEntry();
                                        cpe.InternalClassName = vt.ClassName;
                                        vt.Index = (ushort)ce.AddConstant(cpe);
                                        vt.Resolved = true;
                                        entry.Stack[j] = vt;
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Without a code attribute this is a no-op, so nothing is rendered.
        /// </summary>
        public void Render(ClassEditor ce)
        {
            CodeAttributeInfo cai = CodeAttribute;
            if(cai != null)
            {
                cai.Render(ce);
            }
        }
        /// <summary>
        /// Not set anywhere in this class; whoever adds the method to a class has to assign it.
        /// </summary>
        public ClassEditor Parent { get; set; }
        /**
         * Add an opcode in order of the opcodes to the code attribute info object. If the code attribute info object
         * is not defined then a runtime exception will occur.
         *
         * @param oc The opcode to add.
         */
        public void AddOpcode(Opcode oc)
        {
            // Opcodes can only be stored once a code attribute exists; otherwise this throws
            // ArgumentException rather than dropping the opcode.
            CodeAttributeInfo cai = CodeAttribute;
            if(cai != null)
            {
                cai.AddOpcode(oc);
            }
            else
            {
                throw new ArgumentException("The MethodEditor does not have a CodeAttributeInfo object registered yet for " + Name + " so it can not store opcodes. This is probably due to the fact that the method has not been added to the class yet. (The AddMethod call.)");
            }
        }
        /**
         * This method can be used to swap opcodes with their equivalent operations, or to switch those with ones of similar
         * operation. The swapping is determined by the instruction set information contained in the CodeAttributeInfo object.
         *
         * This method will scan the CodeAttributeInfo ICode array to determine which opcodes need swapped.
         */
        public void InstSwap()
        {
            // Like AddOpcode, this requires a code attribute and throws ArgumentException without
            // one.
            CodeAttributeInfo cai = CodeAttribute;
            if(cai != null)
            {
                cai.InstSwap();
            }
            else
            {
                throw new ArgumentException("The MethodEditor does not have a CodeAttributeInfo object registered yet for " + Name + " so it can not Swap opcodes. This is probably due to the fact that the method has not been added to the class yet. (The AddMethod call.)");
            }
        }
        /**
         * Add an exception entry to the code attribute by passing an ExceptionTableEntry object initialized with proper pc information. If the
         * MethodEditor does not have a CodeAttributeInfo object registered it will thrown an ArgumentException.
         *
         * @param ete The exception handler entry to add.
         */
        public void AddExceptionEntry(ExceptionTableEntry ete)
        {
            // All three AddExceptionEntry overloads end here, so each throws ArgumentException
            // when the method has no code attribute.
            CodeAttributeInfo cai = CodeAttribute;
            if(cai != null)
            {
                cai.AddExceptionEntry(ete);
            }
            else
            {
                throw new ArgumentException("The MethodEditor does not have a CodeAttributeInfo object registered yet so it can not store exception entries.");
            }
        }
        /**
         * Add an exception entry to the code attribute by passing the parameters to the exception table entry constructor. If the
         * MethodEditor does not have a CodeAttributeInfo object registered it will thrown an ArgumentException.
         *
         * @param startPc See the ExceptionTableEntry class.
         * @param endPc See the ExceptionTableEntry class.
         * @param handlerPc See the ExceptionTableEntry class.
         * @param catchType See the ExceptionTableEntry class.
         */
        public void AddExceptionEntry(ushort startPc, ushort endPc, ushort handlerPc, ushort catchType)
        {
            // The values are passed straight to the entry's constructor, with no range check done
            // here.
            ExceptionTableEntry ete = new ExceptionTableEntry(startPc, endPc, handlerPc, catchType);
            AddExceptionEntry(ete);
        }
        /**
         * Add an exception entry to the code attribute by passing the parameters to the exception table entry constructor. If the
         * MethodEditor does not have a CodeAttributeInfo object registered it will thrown an ArgumentException.
         *
         * @param startLabel See the ExceptionTableEntry class.
         * @param endLabel See the ExceptionTableEntry class.
         * @param handlerLabel See the ExceptionTableEntry class.
         * @param catchClassType See the ExceptionTableEntry class.
         */
        public void AddExceptionEntry(String startLabel, String endLabel, String handlerLabel, String catchClassType)
        {
            // Label and class-name strings are passed through as they are; no lookup happens here.
            ExceptionTableEntry ete = new ExceptionTableEntry(startLabel, endLabel, handlerLabel, catchClassType);
            AddExceptionEntry(ete);
        }
        /// <summary>
        /// Each index in the Exceptions attribute names a class constant. Its value is turned into
        /// an external class name and appended. The list is not cleared first, so calling this
        /// twice lists every exception twice.
        /// </summary>
        public void PopulateThrowExceptions(ClassEditor ce, ExceptionsAttributeInfo eai)
        {
            int i = 0;
            ushort[] ei = eai.GetThrownExceptionIndexTable();
            String temp = null;
            for(i = 0; i < ei.Length; i++)
            {
                temp = BCEUtils.ExternalClassName(ce.GetClassConstantsValue(ei[i]));
                AddThrownException(temp);
            }
        }
        /// <summary>
        /// Appends each name to the current list rather than replacing it; a null array throws
        /// before anything is added.
        /// </summary>
        public void SetThrownExceptions(String[] classNames)
        {
            int i = 0;
            for(i = 0; i < classNames.Length; i++)
            {
                thrownExceptions.Add(classNames[i]);
            }
        }
        public void SetThrownExceptions(List<String> thrownExceptions)
        {
            // Adopts the caller's list object itself, so later changes made through either
            // reference are seen by both.
            this.thrownExceptions = thrownExceptions;
        }
        public void AddThrownException(String className)
        {
            thrownExceptions.Add(className);
        }
        public void ClearThrownExceptions()
        {
            thrownExceptions.Clear();
        }
        public String[] GetThrownExceptions()
        {
            // Returns a new array, so changing it does not affect the stored list.
            return thrownExceptions.ToArray();
        }
        /**
         * This will clear out the opcodes in this method editor if it has an info object allocated.
         */
        public void ClearOpcodes()
        {
            // Silently does nothing when the method has no code attribute.
            CodeAttributeInfo cai = CodeAttribute;
            if(cai != null)
            {
                cai.ClearOpcodes();
            }
        }
        /**
         * This method is used to tell whether a method is equal to another method. Same name descriptor and modifiers
         * will constutite a true value.
         *
         * @param obj An object reference to a method editor.
         * @return bool The results of the comparison.
         */ 
        public override bool Equals(object obj)
        {
            bool flag = false;
            MethodEditor me = null;
            if(obj is MethodEditor)
            {
                me = (MethodEditor)obj;
                // Name and Descriptor of the other editor must be non-null, or the comparison
                // throws.
                if(me.Name.Equals(Name))
                {
                    if(me.Descriptor.Equals(Descriptor))
                    {
                        if(me.Modifiers == Modifiers)
                        {
                            flag = true;
                        }
                    }
                }
            }
            return flag;
        }
        /**
         * Overriden GetHashCode method, hashes the values Equals compares.
         *
         * @return int The hash code of this object.
         */ 
        public override int GetHashCode()
        {
            // Built from the same three values Equals compares, so equal editors hash alike. The
            // sum wraps on overflow, and an unresolved editor with a null Name throws.
            return Name.GetHashCode() + Descriptor.GetHashCode() + Modifiers;
        }

        public bool Public
        {
            get
            {
                return FindAccess(ModifierConstants.PUBLIC);
            }
            set
            {
                DefineAccess(value, ModifierConstants.PUBLIC);
            }
        }
        public bool Static
        {
            get
            {
                return FindAccess(ModifierConstants.STATIC);
            }
            set
            {
                DefineAccess(value, ModifierConstants.STATIC);
            }
        }
        public bool Final
        {
            get
            {
                return FindAccess(ModifierConstants.FINAL);
            }
            set
            {
                DefineAccess(value, ModifierConstants.FINAL);
            }
        }
        public bool Protected
        {
            get
            {
                return FindAccess(ModifierConstants.PROTECTED);
            }
            set
            {
                DefineAccess(value, ModifierConstants.PROTECTED);
            }
        }
        public bool Private
        {
            get
            {
                return FindAccess(ModifierConstants.PRIVATE);
            }
            set
            {
                DefineAccess(value, ModifierConstants.PRIVATE);
            }
        }
        public bool Native
        {
            get
            {
                return FindAccess(ModifierConstants.NATIVE);
            }
            set
            {
                DefineAccess(value, ModifierConstants.NATIVE);
            }
        }
        public bool Abstract
        {
            get
            {
                return FindAccess(ModifierConstants.ABSTRACT);
            }
            set
            {
                DefineAccess(value, ModifierConstants.ABSTRACT);
            }
        }
        public bool Strict
        {
            get
            {
                return FindAccess(ModifierConstants.STRICT);
            }
            set
            {
                DefineAccess(value, ModifierConstants.STRICT);
            }
        }
        public bool Synchronized
        {
            get
            {
                return FindAccess(ModifierConstants.SYNCHRONIZED);
            }
            set
            {
                DefineAccess(value, ModifierConstants.SYNCHRONIZED);
            }
        }
        /// <summary>
        /// Vararg uses the TRANSIENT bit: in the class-file format the varargs method flag has the
        /// same bit value as the transient field flag.
        /// </summary>
        public bool Vararg
        {
            get
            {
                return FindAccess(ModifierConstants.TRANSIENT);
            }
            set
            {
                DefineAccess(value, ModifierConstants.TRANSIENT);
            }
        }
        /// <summary>
        /// Bridge uses the VOLATILE bit, which the class-file format shares between the bridge
        /// method flag and the volatile field flag.
        /// </summary>
        public bool Bridge
        {
            get
            {
                return FindAccess(ModifierConstants.VOLATILE);
            }
            set
            {
                DefineAccess(value, ModifierConstants.VOLATILE);
            }
        }
        public bool Synthetic
        {
            get
            {
                return FindAccess(ModifierConstants.SYNTHETIC);
            }
            set
            {
                DefineAccess(value, ModifierConstants.SYNTHETIC);
            }
        }
        /// <summary>
        /// A plain property, not tied to Access or to any attribute in this class.
        /// </summary>
        public bool Deprecated { get; set; }
        /// <summary>
        /// Copied into the code attribute's MaxStack unless automatic stack allocation is on, in
        /// which case it is overwritten with the computed value.
        /// </summary>
        public int StackSize
        {
            get
            {
                return stackSize;
            }
            set
            {
                stackSize = value;
            }
        }
        public int LocalVarCount
        {
            get
            {
                return localVarCount;
            }
            set
            {
                localVarCount = value;
            }
        }
        /// <summary>
        /// Read only by AutomaticAllocationTasks. Its Locals, StackSize and StackMapFrame flags
        /// each choose between computing a value and using the stored one.
        /// </summary>
        public AutoAllocationDirective AutoAllocationDirective { get; set; }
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
        public ushort DescriptorIndex
        {
            get
            {
                return descriptorIndex;
            }
            set
            {
                descriptorIndex = value;
            }
        }
        /// <summary>
        /// A ushort view of Access; the setter accepts any 16-bit value, including bits no named
        /// flag uses.
        /// </summary>
        public ushort AccessFlags
        {
            get
            {
                return (ushort)Access;
            }
            set
            {
                Access = (ModifierConstants)value;
            } 
        }
        /// <summary>
        /// The single store behind AccessFlags, Modifiers and every boolean flag property.
        /// </summary>
        public ModifierConstants Access { get; set; }
        public String Descriptor
        {
            get
            {
                return descriptor;
            }
            set
            {
                descriptor = value;
            }
        }
        public string Signature { get; set; }
        /// <summary>
        /// The setter stores value.ToString() as the descriptor text; the pool entry changes only
        /// when Commit runs.
        /// </summary>
        public ClassFileMethodDescriptor MethodDescriptor
        {
            get
            {
                return new ClassFileMethodDescriptor(descriptor);
            }
            set
            {
                Descriptor = value.ToString();
            }
        }
        /// <summary>
        /// The getter returns the live array, so changing an element changes what Output writes.
        /// The setter replaces the array, rebuilds the list and count from it, and throws on null.
        /// </summary>
        public AttributeInfo[] Attributes
        {
            get
            {
                return attributes;
            }
            set
            {
                attributes = value;
                attributesCount = (ushort)attributes.Length;
                attributesVector = new List<AttributeInfo>();
                for(int i = 0; i < attributes.Length; i++)
                {
                    attributesVector.Add(attributes[i]);
                }
            }
        }
        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        /// <summary>
        /// The int form of the flags, masked to 16 bits. The setter drops higher bits, so 0x10001
        /// becomes 0x0001.
        /// </summary>
        public int Modifiers
        {
            get
            {
                return AccessFlags & (0xffff);
            } 
            set
            {
                AccessFlags = (ushort)(value & 0xffff);
            }
        }
        /// <summary>
        /// Looks only at the name list, not at any Exceptions attribute in the attribute array.
        /// </summary>
        public bool HasThrownExceptions
        {
            get
            {
                return (thrownExceptions.Count > 0);
            }
        }
        public bool HasCodeAttribute
        {
            get
            {
                return CodeAttribute != null;
            }
        }
        /// <summary>
        /// Scans the array, not the list, and returns the first code attribute, or null when there
        /// is none.
        /// </summary>
        public CodeAttributeInfo CodeAttribute
        {
            get
            {
                int i = 0;
                CodeAttributeInfo cai = null;
                if(attributes != null)
                {
                    for(i = 0; i < attributes.Length; i++)
                    {
                        if(attributes[i] is CodeAttributeInfo)
                        {
                            cai = (CodeAttributeInfo)attributes[i];
                            break;
                        }
                    }
                }
                return cai;
            }
        }
        /// <summary>
        /// Same first-match scan as CodeAttribute, but for the Exceptions attribute.
        /// </summary>
        public ExceptionsAttributeInfo ExceptionsAttribute
        {
            get
            {
                int i = 0;
                ExceptionsAttributeInfo eai = null;
                if(attributes != null)
                {
                    for(i = 0; i < attributes.Length; i++)
                    {
                        if(attributes[i] is ExceptionsAttributeInfo)
                        {
                            eai = (ExceptionsAttributeInfo)attributes[i];
                            break;
                        }
                    }
                }
                return eai;
            }
        }
        public bool ReturningVoid
        {
            get
            {
                // In a method descriptor the return type comes last, and only void ends in 'V'
                // (object types end in ';'), so "(I)V" is true and "(I)I" is false. A null
                // descriptor throws.
                if(descriptor.EndsWith("V"))
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Runs at most once per editor. If either index is zero it returns without setting
        /// resolved, so a later call can still succeed. Pool entry n sits at pool[n - 1], so a name
        /// index of 5 reads pool[4]. A non-UTF-8 entry at that position throws
        /// InvalidCastException.
        /// </summary>
        internal void Resolve(PoolEntry[] pool)
        {
            if(resolved)
            {
                return;
            }
            if(nameIndex == 0 || descriptorIndex == 0)
            {
                return;
            }
            UTF8PoolEntry nameEntry = (UTF8PoolEntry)pool[nameIndex - 1];
            name = nameEntry.Data;
            UTF8PoolEntry descriptorEntry = (UTF8PoolEntry)pool[descriptorIndex - 1];
            descriptor = descriptorEntry.Data;
            resolved = true;
        }
        /// <summary>
        /// Overwrites the text of the UTF-8 entries at the current indices, so anything else
        /// pointing at those indices sees the new name or descriptor. An index of zero would read
        /// pool[-1] and throw.
        /// </summary>
        internal void Commit(PoolEntry[] pool)
        {
            ((UTF8PoolEntry)pool[nameIndex - 1]).Data = name;
            ((UTF8PoolEntry)pool[descriptorIndex - 1]).Data = descriptor;
            resolved = true;
        }
        /// <summary>
        /// Applies the named flag to Access and stores the returned value back in it.
        /// </summary>
        private void DefineAccess(bool flag, ModifierConstants mc)
        {
            if(flag)
            {
                Access = Access.SetFlag(mc);
            }
            else
            {
                Access = Access.ClearFlag(mc);
            }
        }
        private bool FindAccess(ModifierConstants mc)
        {
            return Access.HasFlag(mc);
        }
        /// <summary>
        /// Called here only from InitializeStackMapFrameEntry. For each directive flag, it either
        /// lets the code attribute compute the value and copies it into this editor, or pushes the
        /// stored value into the code attribute. Stored values are narrowed to ushort, so 65536
        /// becomes 0. Locals and stack are handled before any frames are generated.
        /// </summary>
        private void AutomaticAllocationTasks() 
        {
            CodeAttributeInfo code = CodeAttribute;
            if(code != null)
            {
                if(AutoAllocationDirective.HasFlag(AutoAllocationDirective.Locals))
                {
                    code.AutoAllocateLocals(this);
                    localVarCount = code.MaxLocals;
                }
                else
                {
                    code.MaxLocals = (ushort)localVarCount;
                }
                if(AutoAllocationDirective.HasFlag(AutoAllocationDirective.StackSize))
                {
                    code.AutoAllocateStack(this);
                    stackSize = code.MaxStack;
                }
                else
                {
                    code.MaxStack = (ushort)stackSize;
                }
                if(AutoAllocationDirective.HasFlag(AutoAllocationDirective.StackMapFrame))
                {
                    code.AutoAllocateStackMapFrames(this);
                }
            }
        }
    }
}
