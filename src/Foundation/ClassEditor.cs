using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using RENSAREN.IO.DataBag;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public class ClassEditor : AttributeHolder, SignatureHolder
    {
        public CommonAncestorNameResolver CommonAncestorResolver { get; set; }

        // Magic.
	    private uint magic = 0xCAFEBABE;
	
	    // Minor version.
	    private ushort minorVersion = 3;
	
	    // Major version.
	    private ushort majorVersion = 45;
	
	    // Count of items in the pool.
	    private ushort constantPoolCount = 3;
	
	    // Pool items.
	    private PoolEntry [] constantPool = new PoolEntry[2];
		
	    // Pool Entry vector
	    private List<PoolEntry> constantPoolVector = new List<PoolEntry>();

	    // 1-based pool indices by entry key (see ConstantKey), built from the pool when first needed
	    private Dictionary<string, int> constantIndices = null;
	
	    // Access flags.
        public ModifierConstants Access { get; set; } = ModifierConstants.PUBLIC;

	    // Index into constant pool of this class
	    private ushort thisClass = 0;
	
	    // Indext into constant pool of the name of the super class.
	    // 0 if the class has no super class.
	    private ushort superClass = 0;
	
	    // The number of interfaces this class implements.
	    private ushort interfacesCount = 0;
	
	    // Indices into the constant pool for the interfaces names.
	    private ushort [] interfaces = new ushort[0];
	
	    // The number of fields in the class.
	    private ushort fieldsCount = 0;
	
	    // The field table.
	    private FieldEditor [] fields = new FieldEditor[0];
	
	    // The field vector
	    private List<FieldEditor> fieldsVector = new List<FieldEditor>();
	
	    // The number of entries in the methods.
	    private ushort methodsCount = 0;
	
	    // The method table.
	    private MethodEditor [] methods = new MethodEditor[0];
	
	    // The method vector
	    private List<MethodEditor> methodsVector = new List<MethodEditor>(); 
	
	    // The number of attributes in this class
	    private ushort attributesCount = 0;
	
	    // The attribute table.
	    private AttributeInfo [] attributes = new AttributeInfo[0];
	
	    // The attribute vector
	    private List<AttributeInfo> attributesVector =  new List<AttributeInfo>();

        // Source extension
        private string sourceExt = ".java";

        // Bootstrap entry list
        private List<BootstrapMethodTableEntry> bootstrapList = new List<BootstrapMethodTableEntry>();
        
        // Name of the class in Binary Class Edit Form (BCEClass).
        // Or - external class name
	    private string className = null;
	
	    // Name of the super class in Binary Class Edit Form (BCECLass).
        // Or - external class name
	    private string superClassName = null;

        // Alias table
	    private Dictionary<string, string> aliasTable = null;
	
        // Verbose flag - used for debugging.
	    private bool verbose = false;
	
	    // Referenced pool indices map
	    private Dictionary<int, object> referencedPoolIndicesMap = null;
	
	    // If the class has the class$() method defined.
	    private bool hasClassGet = false;

        // Counter for generated names of unnamed classes
        private static int unknownCount = 0;

        // Static declarations of the EMU maps
        private static Dictionary<string, int> emuMajorMap = new Dictionary<string, int>();
        private static Dictionary<string, int> emuMinorMap = new Dictionary<string, int>();
        private static Dictionary<ushort, string> emuReverseMap = new Dictionary<ushort, string>();

        /// <summary>
        /// Constructor based on the class id provided.
        /// </summary>
        /// <param name="clsid"></param>
        public ClassEditor(JVMClassId clsid)
        {
            ClassName = clsid.FullClassName;
        }

        /// <summary>
        /// Constructor based on the class name provided.
        /// </summary>
        /// <param name="className"></param>
        public ClassEditor(string className)
        {
            ClassName = className;
        }

        /// <summary>
        /// Constructor based on the bytes read from the given array.
        /// </summary>
        /// <param name="inbytes"></param>
        public ClassEditor(byte[] inbytes)
        {
            Input(inbytes);
        }

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public ClassEditor() { }

        /// <summary>
        /// Static constructor that initializes the emulation version tables.
        /// </summary>
        static ClassEditor()
        {
            emuMajorMap["1.1"] = 45;
            emuMajorMap["1.2"] = 46;
            emuMajorMap["1.3"] = 47;
            emuMajorMap["1.4"] = 48;
            emuMajorMap["1.5"] = 49;
            emuMajorMap["SE5"] = 49;
            emuMajorMap["1.6"] = 50;
            emuMajorMap["SE6"] = 50;
            emuMajorMap["1.7"] = 51;
            emuMajorMap["SE7"] = 51;
            emuMajorMap["1.8"] = 52;
            emuMajorMap["SE8"] = 52;
            emuMajorMap["1.9"] = 53;
            emuMajorMap["SE9"] = 53;
            emuMajorMap["1.10"] = 54;
            emuMajorMap["SE10"] = 54;
            emuMajorMap["1.11"] = 55;
            emuMajorMap["SE11"] = 55;
            emuMajorMap["SE12"] = 56;
            emuMajorMap["SE13"] = 57;
            emuMajorMap["SE14"] = 58;
            emuMajorMap["SE15"] = 59;
            emuMajorMap["SE16"] = 60;
            emuMajorMap["SE17"] = 61;
            emuMajorMap["SE18"] = 62;
            emuMajorMap["SE19"] = 63;
            emuMajorMap["SE20"] = 64;
            emuMajorMap["SE21"] = 65;
            emuMajorMap["SE22"] = 66;
            emuMajorMap["SE23"] = 67;
            emuMajorMap["SE24"] = 68;
            emuMajorMap["SE25"] = 69;
            emuMajorMap["SE26"] = 70;
            emuMajorMap["SE27"] = 71;
            emuMajorMap["SE28"] = 72;

            emuMinorMap["1.1"] = 3;
            emuMinorMap["1.2"] = 0;
            emuMinorMap["1.3"] = 0;
            emuMinorMap["1.4"] = 0;
            emuMinorMap["1.5"] = 0;
            emuMinorMap["SE5"] = 0;
            emuMinorMap["1.6"] = 0;
            emuMinorMap["SE6"] = 0;
            emuMinorMap["1.7"] = 0;
            emuMinorMap["SE7"] = 0;
            emuMinorMap["1.8"] = 0;
            emuMinorMap["SE8"] = 0;
            emuMinorMap["1.9"] = 0;
            emuMinorMap["SE9"] = 0;
            emuMinorMap["1.10"] = 0;
            emuMinorMap["SE10"] = 0;
            emuMinorMap["1.11"] = 0;
            emuMinorMap["SE11"] = 0;
            emuMinorMap["SE12"] = 0;
            emuMinorMap["SE13"] = 0;
            emuMinorMap["SE14"] = 0;
            emuMinorMap["SE15"] = 0;
            emuMinorMap["SE16"] = 0;
            emuMinorMap["SE17"] = 0;
            emuMinorMap["SE18"] = 0;
            emuMinorMap["SE19"] = 0;
            emuMinorMap["SE20"] = 0;
            emuMinorMap["SE21"] = 0;
            emuMinorMap["SE22"] = 0;
            emuMinorMap["SE23"] = 0;
            emuMinorMap["SE24"] = 0;
            emuMinorMap["SE25"] = 0;
            emuMinorMap["SE26"] = 0;
            emuMinorMap["SE27"] = 0;
            emuMinorMap["SE28"] = 0;

            emuReverseMap[45] = "1.1";
            emuReverseMap[46] = "1.2";
            emuReverseMap[47] = "1.3";
            emuReverseMap[48] = "1.4";
            emuReverseMap[49] = "SE5";
            emuReverseMap[50] = "SE6";
            emuReverseMap[51] = "SE7";
            emuReverseMap[52] = "SE8";
            emuReverseMap[53] = "SE9";
            emuReverseMap[54] = "SE10";
            emuReverseMap[55] = "SE11";
            emuReverseMap[56] = "SE12";
            emuReverseMap[57] = "SE13";
            emuReverseMap[58] = "SE14";
            emuReverseMap[59] = "SE15";
            emuReverseMap[60] = "SE16";
            emuReverseMap[61] = "SE17";
            emuReverseMap[62] = "SE18";
            emuReverseMap[63] = "SE19";
            emuReverseMap[64] = "SE20";
            emuReverseMap[65] = "SE21";
            emuReverseMap[66] = "SE22";
            emuReverseMap[67] = "SE23";
            emuReverseMap[68] = "SE24";
            emuReverseMap[69] = "SE25";
            emuReverseMap[70] = "SE26";
            emuReverseMap[71] = "SE27";
            emuReverseMap[72] = "SE28";

        }

        /// <summary>
        /// Return a normal subpath for the class. This is built up
        /// from the class name so the property has to be set prior to
        /// calling this method. Otherwise, the output will just be the
        /// name ".class". So, no package namespace is known and this 
        /// just corresponds to ".class" which is not a legal class
        /// filename in all likelihood.
        /// </summary>
        /// <returns></returns>
        public string GetNormalSubpath()
        {
            return this.InternalClassName.Replace('/', Path.DirectorySeparatorChar) + ".class";
        }

        /// <summary>
        /// Parses the given stream to read in the class file that it
        /// contains.
        /// </summary>
        /// <param name="instr"></param>
        /// <exception cref="ArgumentException"></exception>
        public void Input(byte[] inb)
        {
            PrimitiveBag pb = new PrimitiveBag(inb);
            pb.Flip();
            try
            {
                Input(pb);
            }
            catch (ByteBagException bbe)
            {
                throw new ArgumentException("Could not Parse in class file structure: " + bbe.Message);
            }
            catch (LookingGlassFoundationException lgfe)
            {
                throw new ArgumentException("Could not Parse in class file structure: " + lgfe.Message);
            }
        }

        /// <summary>
        /// Parses the given stream to read in the class file that it
        /// contains.
        /// </summary>
        /// <param name="instr"></param>
        /// <exception cref="ArgumentException"></exception>
        public void Input(Stream instr)
        {
            int nRead = 0;
            byte[] buf = new byte[8192];
            PrimitiveBag pb = new PrimitiveBag(65536);
            while ((nRead = instr.Read(buf, 0, buf.Length)) > 0)
            {
                pb.Put(buf, 0, nRead);
            }
            pb.Flip();
            try
            {
                Input(pb);
            }
            catch (ByteBagException bbe)
            {
                throw new ArgumentException("Could not Parse in class file structure: " + bbe.Message);
            }
            catch (LookingGlassFoundationException lgfe)
            {
                throw new ArgumentException("Could not Parse in class file structure: " + lgfe.Message);
            }
        }

        /// <summary>
        /// Parses the given PrimitiveBag to read in the class file that it
        /// contains.
        /// </summary>
        /// <param name="instr"></param>
        /// <exception cref="ArgumentException"></exception>
        public void Input(PrimitiveBag pb)
        {
            int i = 0;
            string thisClassName = null;
            string sClassName = null;
            CodeAttributeInfo cai = null;
            ExceptionsAttributeInfo eai = null;
            DisassemblyResult dr = null;

            if (pb.GetInt() != (int)magic)
            {
                throw new LookingGlassFoundationException(
                    "Magic of input file does not match a class file.");
            }

            this.MinorVersion = pb.GetUnsignedShort();
            this.MajorVersion = pb.GetUnsignedShort();
            constantPoolCount = pb.GetUnsignedShort();

            // Receive the constant pool.
            constantPool = new PoolEntry[constantPoolCount - 1];
            constantIndices = null;
            // Pool indices are 1-based and slot 0 is never stored, so the array holds
            // constantPoolCount - 1 entries. For example, a count of 10 gives an array of 9
            // entries, for pool indices 1 to 9.
            for (i = 0; i < constantPool.Length; i++)
            {
                constantPool[i] = ReadPoolEntry(pb);
                constantPoolVector.Add(constantPool[i]);
                // A long or double takes two slots. The same object is stored in both, so the
                // array and the vector stay in step with the 1-based pool numbering. Later indices
                // then land on the right entry without any adjustment.
                if (IsDoubleLengthConstant(constantPool[i].Tag))
                {
                    // We have to advance the index by one and duplicate
                    // the last constant pool entry into this slot.
                    i++;
                    constantPool[i] = constantPool[i - 1];
                    constantPoolVector.Add(constantPool[i]);
                }
            }

            // After all of the constant pool entries are read in
            // the individual entries have to be resolved so each
            // can resolve the other entries in the constant pool
            // that it might need to resolve.
            for (i = 0; i < constantPool.Length; i++)
            {
                // This is a second pass over the pool. An entry can point forward to an entry that
                // was read after it, so nothing is resolved until the whole pool is in memory.
                constantPool[i].Resolve(constantPool);
            }

            // Receive the access flags.
            this.AccessFlags = pb.GetUnsignedShort();

            // Receive the this class index into the constant pool.
            thisClass = pb.GetUnsignedShort();

            // Receive the super class index.
            superClass = pb.GetUnsignedShort();

            // Receive the number of interfaces this class emulates 
            // and resolve the names of the interfaces this class
            // emulates.
            interfacesCount = pb.GetUnsignedShort();
            interfaces = new ushort[interfacesCount];
            for (i = 0; i < interfacesCount; i++)
            {
                interfaces[i] = pb.GetUnsignedShort();
            }

            // Receive the field information.
            fieldsCount = pb.GetUnsignedShort();
            fields = new FieldEditor[fieldsCount];
            for (i = 0; i < fieldsCount; i++)
            {
                fields[i] = new FieldEditor();
                fields[i].Input(pb);
                this.fieldsVector.Add(fields[i]);
            }
            // Fields are resolved only after all of them are read, in the same two-pass way as the
            // pool. Every lookup then goes to a fully resolved pool.
            for (i = 0; i < fieldsCount; i++)
            {
                fields[i].Resolve(constantPool);
            }

            // Receive the method information.
            methodsCount = pb.GetUnsignedShort();
            methods = new MethodEditor[methodsCount];
            for (i = 0; i < methodsCount; i++)
            {
                methods[i] = new MethodEditor();
                methods[i].Input(pb);
                this.methodsVector.Add(methods[i]);
            }
            for (i = 0; i < methodsCount; i++)
            {
                methods[i].Resolve(constantPool);
            }

            // Receive the class attributes.
            attributesCount = pb.GetUnsignedShort();
            attributes = new GenericAttributeInfo[attributesCount];
            for (i = 0; i < attributesCount; i++)
            {
                attributes[i] = new GenericAttributeInfo();
                attributes[i].Input(pb);
                this.attributesVector.Add(attributes[i]);
            }

            // Refine the raw attribute buckets for
            // the fields, methods and the for class
            // attributes.
            for (i = 0; i < fields.Length; i++)
            {
                RefineAttributes(fields[i]);
            }
            for (i = 0; i < methods.Length; i++)
            {
                RefineAttributes(methods[i]);

                // CodeAttribute is only found once RefineAttributes has given the method its
                // specific attribute types. So this lookup has to come after the refinement call
                // above.
                cai = methods[i].CodeAttribute;
                if (cai != null)
                {
                    methods[i].LocalVarCount = cai.MaxLocals;
                    methods[i].StackSize = cai.MaxStack;
                    // The Code attribute holds attributes of its own, such as local variable and
                    // stack map tables. These are refined separately, and this must happen before
                    // the merge and the stack map pass that follow.
                    RefineAttributes(cai);
                    MergeVariableTableData(cai);
                    SecondaryStackMapTableRefine(cai);
                }

                eai = methods[i].ExceptionsAttribute;
                if (eai != null)
                {
                    // The thrown exceptions are built from the class constants that the Exceptions
                    // attribute points to. That is why the editor itself is passed in.
                    methods[i].PopulateThrowExceptions(this, eai);
                }
            }
            RefineAttributes(this);

            // Once the class attributes have been created in their more 
            // specific forms then the ConstantValue attributes can be 
            // analyzed.
            //
            // First field constants are analyzed. After that the code
            // attribute has to be refined because of one of the attributes
            // that a code attribute can contain which might not be there.
            // All of the constants are resolved before going any further.
            foreach (FieldEditor fe in this.Fields)
            {
                ResolveSignature(fe);
            }

            // Opcode generation
            ///////////////////////////////////////////////////////////////
            if (this.GenerateOpcodesOnInput)
            {
                foreach (MethodEditor me in this.Methods)
                {
                    dr = MethodDisassembler.Disassemble(me, this);
                    if (me.CodeAttribute != null)
                    {
                        me.CodeAttribute.Opcodes.AddRange(dr.GetOpcodeArray());
                    }
                }
            }
            ///////////////////////////////////////////////////////////////

            foreach (MethodEditor me in this.Methods)
            {
                ResolveSignature(me);
                // This must run after opcode generation. It matches LineNumberTable start PCs
                // against opcode PCs.
                ResolveDebugLineNumbers(me);
            }
            // The cached names are set last, from the parsed indices. A superclass index of 0
            // gives "NONE", as GetClassConstantsValue shows.
            thisClassName = this.GetClassConstantsValue(
                thisClass);
            className = BCEUtils.ExternalClassName(thisClassName);
            sClassName = this.GetClassConstantsValue(
                superClass);
            superClassName = BCEUtils.ExternalClassName(sClassName);
        }

        // This method can be called to do second pass refinement
        // of stack map table labeled data in the event that 
        // object names need to be adjusted.
        private void SecondaryStackMapTableRefine(CodeAttributeInfo cai)
        {
            foreach (AttributeInfo ai in cai.Attributes)
            {
                StackMapTableAttributeInfo smtai = ai as StackMapTableAttributeInfo;
                if (smtai != null)
                {
                    foreach (StackMapFrameEntry smfe in smtai.Entries)
                    {
                        if (smfe.Locals.Count > 0 || smfe.Stack.Count > 0)
                        {
                            // Iterate through all of the local variable type entries
                            // checking for ObjectType entries for the class name
                            for (int cx = 0; cx < smfe.Locals.Count; cx++)
                            {
                                VerificationType vt = smfe.Locals[cx];
                                if (vt.Category == ByteCodeVerificationCategory.Object)
                                {
                                    // The index of an Object verification type is cast straight to
                                    // a class entry. A pool slot that holds any other kind of
                                    // entry throws InvalidCastException.
                                    ClassPoolEntry cpe = (ClassPoolEntry)GetConstant(vt.Index);
                                    vt.ClassName = cpe.InternalClassName;
                                    smfe.Locals[cx] = vt;
                                }
                            }
                            // Iterate through all of the stack type entries
                            // checking for ObjectType entries for the class name
                            for (int cx = 0; cx < smfe.Stack.Count; cx++)
                            {
                                VerificationType vt = smfe.Stack[cx];
                                if (vt.Category == ByteCodeVerificationCategory.Object)
                                {
                                    ClassPoolEntry cpe = (ClassPoolEntry)GetConstant(vt.Index);
                                    vt.ClassName = cpe.InternalClassName;
                                    smfe.Stack[cx] = vt;
                                }
                            }
                        }

                    }
                }
            }


        }

        /// <summary>
        /// This merges a Code attribute's LocalVariableTable and LocalVariableTypeTable into one
        /// list of local variables, with names, descriptors and signatures filled in. The two raw
        /// attributes are then removed from the Code attribute, but for an empty table.
        /// </summary>
        private void MergeVariableTableData(CodeAttributeInfo cai)
        {
            LocalVariableTableAttributeInfo lvtai = null;
            LocalVariableTypeTableAttributeInfo lvitai = null;
            List<LocalVariableTableEntry> newLocalVarList = new List<LocalVariableTableEntry>();
            BCEConstantWrapper bcw = null;

            // If the Code attribute holds more than one table of the same kind, only the last one
            // found is used.
            foreach (AttributeInfo ai in cai.Attributes)
            {
                if (ai is LocalVariableTableAttributeInfo)
                {
                    lvtai = (LocalVariableTableAttributeInfo)ai;
                }
                else if (ai is LocalVariableTypeTableAttributeInfo)
                {
                    lvitai = (LocalVariableTypeTableAttributeInfo)ai;
                }
            }

            if (lvtai != null)
            {
                foreach (LocalVariableTableEntry lvte in lvtai.Entries)
                {
                    // The merge works on a copy of each entry, so the attribute being removed
                    // below does not share entries with the new Locals list.
                    LocalVariableTableEntry cand = lvte.Dup();
                    if (lvitai != null)
                    {
                        foreach (LocalVariableTableEntry inlvte in lvitai.Entries)
                        {
                            // The first type-table entry that Same() matches supplies the generic
                            // signature. Later matches are ignored.
                            if (cand.Same(inlvte))
                            {
                                cand.SignatureIndex = inlvte.SignatureIndex;
                                break;
                            }
                        }
                    }
                    bcw = GetConstantsValue(cand.NameIndex);
                    if (bcw != null)
                    {
                        cand.Name = bcw.Value as string;
                    }
                    // Index 0 means "no constant". GetConstant throws on 0, so the descriptor and
                    // signature lookups are guarded.
                    if (cand.DescriptorIndex > 0)
                    {
                        bcw = GetConstantsValue(cand.DescriptorIndex);
                        if (bcw != null)
                        {
                            cand.Descriptor = bcw.Value as string;
                        }
                    }
                    if (cand.SignatureIndex > 0)
                    {
                        bcw = GetConstantsValue(cand.SignatureIndex);
                        if (bcw != null)
                        {
                            cand.Signature = bcw.Value as string;
                        }
                    }
                    newLocalVarList.Add(cand);
                }
            }

            // Locals is always replaced, even when there is no LocalVariableTable. In that case
            // the list ends up empty.
            cai.Locals.Clear();
            cai.Locals.AddRange(newLocalVarList);
            // Eliminate the two attributes now that they've
            // been merged into the local variable information. An
            // empty table stays, as no locals would write it again.
            if (lvtai != null && newLocalVarList.Count > 0)
            {
                cai.RemoveAttribute(lvtai);
            }
            if (lvitai != null)
            {
                cai.RemoveAttribute(lvitai);
            }
        }

        // This method scans an attribute holders attributes and
        // refines any generic attribute into its more specific
        // type.
        private void RefineAttributes(AttributeHolder ah)
        {
            int i = 0;
            AttributeInfo [] inAttributes = ah.Attributes;
            ushort nameIndex = 0;
            string nameVal = null;
            AttributeInfo [] outAttributes = new AttributeInfo[inAttributes.Length];
            AttributeInfo tmpAttribute = null;
            GenericAttributeInfo tmpGenericAttribute = null;
            for (i = 0; i < inAttributes.Length; i++)
            {
                if (inAttributes[i] is GenericAttributeInfo)
                {
                    tmpGenericAttribute = (GenericAttributeInfo)inAttributes[i];    
                    nameIndex = tmpGenericAttribute.NameIndex;
                    nameVal = GetUtfConstantsValue(nameIndex);
                    // A null result means the name is not known. The generic attribute is then
                    // kept as it is and a line is written to the console.
                    tmpAttribute = AssemblyTool.TranslateToSpecificAttributeType(nameVal,
                                                                tmpGenericAttribute);
                    // Check for handling of Record Attributes
                    RecordAttributeInfo rai = tmpAttribute as RecordAttributeInfo;
                    // Record attributes hold components that carry attributes of their own. These
                    // are refined recursively.
                    if (rai != null)
                    {
                        if (rai.Entries != null && rai.Entries.Count > 0)
                        {
                            foreach (AttributeHolder e in rai.Entries)
                            {
                                if (e != null)
                                {
                                    RefineAttributes(e);
                                }
                            }
                        }

                    }

                    if (tmpAttribute != null)
                    {
                        outAttributes[i] = tmpAttribute;
                    }
                    else
                    {
                        Console.WriteLine("Unhandled Attribute Type: " + nameVal);
                        outAttributes[i] = inAttributes[i];
                    }
                }
            }

            ah.Attributes = outAttributes;
        }

        /// <summary>
        /// Add a bootstrap method entry to the class.
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        public int AddBootstrapTableEntry(BootstrapMethodTableEntry entry)
        {
            int retval = this.bootstrapList.Count;

            this.bootstrapList.Add(entry);

            return retval;
        }

        /// <summary>
        /// Adds an interface to this class emulates.
        /// </summary>
        /// <param name="inClassName"></param>
        public void AddInterface(string inClassName)
        {
            ClassPoolEntry cpe =
                new ClassPoolEntry();
            string cName = TranslateAlias(inClassName);
            ushort interfaceIndex = 0;
            ushort[] newInterfaces = null;

            // First add the class name that will be emulated. This
            // is done through the intermediate ClassPoolEntry construct.
            // The new array then takes the place of the interfaces array.
            newInterfaces = new ushort[interfacesCount + 1];
            if (interfacesCount > 0)
            {
                Array.Copy(interfaces, 0, newInterfaces, 0, interfacesCount);
            }
            cpe.ClassName = cName;
            interfaceIndex = (ushort)AddConstant(cpe);
            newInterfaces[interfacesCount] = interfaceIndex;
            interfaces = newInterfaces;
            interfacesCount = (ushort)interfaces.Length;
        }

        /// <summary>
        /// X Make this construct a public interface.
        /// </summary>
        public void MakePublicInterface()
        {
            this.Access = ModifierConstants.NONE;
            DefineAccess(true, ModifierConstants.INTERFACE);
            DefineAccess(true, ModifierConstants.PUBLIC);
            DefineAccess(true, ModifierConstants.ABSTRACT);
        }

        /// <summary>
        /// X Make this construct a public class.
        /// </summary>
        public void MakePublicClass()
        {
            this.Access = ModifierConstants.NONE;
            DefineAccess(true, ModifierConstants.PUBLIC);
            // NOTE!
            // The Java compiler itself sets the synchronized flag on public 
            // classes so we're going to do it here.
            DefineAccess(true, ModifierConstants.SYNCHRONIZED);
        }

        /// <summary>
        /// X Make this construct a private class.
        /// </summary>
        public void MakePrivateClass()
        {
            this.Access = ModifierConstants.NONE;
            DefineAccess(true, ModifierConstants.SYNCHRONIZED);
        }

        /// <summary>
        /// X Make this construct a private interface.
        /// </summary>
        public void MakePrivateInterface()
        {
            this.Access = ModifierConstants.NONE;
            DefineAccess(true, ModifierConstants.INTERFACE);
            DefineAccess(true, ModifierConstants.ABSTRACT);
        }

        /// <summary>
        /// Create a code attribute.
        /// </summary>
        /// <param name="codeArray"></param>
        /// <returns></returns>
        public CodeAttributeInfo CreateCodeAttribute(byte[] codeArray)
        {
            // The defaults allow 100 local variable slots and an operand stack of depth 500.
            return CreateCodeAttribute(codeArray, 100, 500);
        }

        /// <summary>
        /// Create a code attribute.
        /// </summary>
        /// <param name="locals"></param>
        /// <param name="stack"></param>
        /// <returns></returns>
        public CodeAttributeInfo CreateCodeAttribute(int locals, int stack)
        {
            return CreateCodeAttribute(new byte[0], locals, stack);
        }

        /// <summary>
        /// Create a code attribute.
        /// </summary>
        /// <param name="codeArray"></param>
        /// <param name="locals"></param>
        /// <param name="stack"></param>
        /// <returns></returns>
        public CodeAttributeInfo CreateCodeAttribute(byte[] codeArray,
                                                     int locals,
                                                     int stack)
        {
            UTF8PoolEntry upe = new UTF8PoolEntry();
            CodeAttributeInfo retval = new CodeAttributeInfo();
            ushort index = 0;
            upe.Data = retval.Name;
            // Every Create* helper adds the attribute's own name as a UTF8 constant. This must
            // happen while the editor's pool is the one that will be written out, because
            // NameIndex points into that pool.
            index = (ushort)AddConstant(upe);
            retval.CodeArray = codeArray;
            // The casts to ushort keep only the low 16 bits. For example, a locals value of 70000
            // would be stored as 4464.
            retval.MaxLocals = (ushort)locals;
            retval.MaxStack = (ushort)stack;
            retval.NameIndex = index;
            return retval;
        }

        /// <summary>
        /// Create an exceptions attribute.
        /// </summary>
        /// <param name="thrownExceptions"></param>
        /// <returns></returns>
        public ExceptionsAttributeInfo CreateExceptionsAttribute(String [] thrownExceptions)
        {
            UTF8PoolEntry upe = new UTF8PoolEntry();
            ExceptionsAttributeInfo retval = new ExceptionsAttributeInfo();
            ushort index = 0;
            int i = 0;
            ushort exceptionIndex = 0;
            ClassPoolEntry cpe = null;
            upe.Data = retval.Name;
            index = (ushort)AddConstant(upe);
            retval.NameIndex = index;

            i = 0;
            // Each thrown exception name becomes a class constant. The attribute keeps their pool
            // indices in the order they were given.
            while (i < thrownExceptions.Length)
            {
                cpe = new ClassPoolEntry();
                cpe.ClassName = thrownExceptions[i];
                exceptionIndex = (ushort)AddConstant(cpe);
                retval.AddExceptionIndex(exceptionIndex);
                i++;
            }

            return retval;
        }

        /// <summary>
        /// Create a line number table attribute.
        /// </summary>
        /// <param name="entries"></param>
        /// <returns></returns>
        public LineNumberTableAttributeInfo CreateLineNumberTableAttribute(
            LineNumberTableEntry[] entries)
        {
            UTF8PoolEntry upe = new UTF8PoolEntry();
            LineNumberTableAttributeInfo retval = new LineNumberTableAttributeInfo(entries);
            ushort index = 0;
            upe.Data = retval.Name;
            index = (ushort)AddConstant(upe);
            retval.NameIndex = index;
            return retval;
        }

        /// <summary>
        /// Create a bootstrap table attribute.
        /// </summary>
        /// <returns></returns>
        public BootstrapMethodsAttributeInfo CreateBootstrapMethodsAttributeInfo()
        {
            BootstrapMethodsAttributeInfo bmai = new BootstrapMethodsAttributeInfo();
            ushort index = 0;
            UTF8PoolEntry upe = new UTF8PoolEntry();
            upe.Data = bmai.Name;
            index = (ushort)AddConstant(upe);
            bmai.NameIndex = index;
            // The attribute takes the live bootstrap list itself. Entries added to it later still
            // show up in this attribute.
            bmai.MethodEntries = this.bootstrapList;
            return bmai;
        }

        /// <summary>
        /// Create a source file attribute.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public SourceFileAttributeInfo CreateSourceFileAttribute(string value)
        {
            UTF8PoolEntry attrib = new UTF8PoolEntry();
            UTF8PoolEntry val = new UTF8PoolEntry();
            SourceFileAttributeInfo retval = new SourceFileAttributeInfo();
            ushort attribIndex = 0;
            ushort valIndex = 0;
            attrib.Data = retval.Name;
            attribIndex = (ushort)AddConstant(attrib);
            val.Data = value;
            valIndex = (ushort)AddConstant(val);
            retval.NameIndex = attribIndex;
            retval.ValueIndex = valIndex;
            return retval;
        }

        /// <summary>
        /// Create a source debug extension attribute.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public SourceDebugExtensionAttributeInfo CreateSourceDebugExtensionAttribute(byte[] debugExtension)
        {
            UTF8PoolEntry attrib = new UTF8PoolEntry();
            SourceDebugExtensionAttributeInfo retval = new SourceDebugExtensionAttributeInfo();
            ushort attribIndex = 0;
            attrib.Data = retval.Name;
            attribIndex = (ushort)AddConstant(attrib);
            retval.NameIndex = attribIndex;
            retval.Data = debugExtension;
            return retval;
        }

        /// <summary>
        /// Create a signature attribute.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public SignatureAttributeInfo CreateSignatureAttribute(string value)
        {
            UTF8PoolEntry attrib = new UTF8PoolEntry();
            UTF8PoolEntry val = new UTF8PoolEntry();
            SignatureAttributeInfo retval = new SignatureAttributeInfo();
            ushort attribIndex = 0;
            ushort valIndex = 0;
            attrib.Data = retval.Name;
            attribIndex = (ushort)AddConstant(attrib);
            val.Data = value;
            valIndex = (ushort)AddConstant(val);
            retval.NameIndex = attribIndex;
            retval.ValueIndex = valIndex;
            return retval;
        }
        
        /// <summary>
        /// Create a DeprecatedAttributeInfo object.
        /// </summary>
        /// <returns></returns>
        public DeprecatedAttributeInfo CreateDeprecatedAttribute()
        {
            UTF8PoolEntry upe = new UTF8PoolEntry();
            DeprecatedAttributeInfo retval = new DeprecatedAttributeInfo();
            ushort index = 0;
            upe.Data = retval.Name;
            index = (ushort)AddConstant(upe);
            retval.NameIndex = index;
            return retval;
        }

        /// <summary>
        /// Create an InnerClassesAttributeInfo instance and populate it with
        /// the entries given.
        /// </summary>
        /// <param name="entries"></param>
        /// <returns></returns>
        public InnerClassesAttributeInfo CreateInnerClassesAttribute(InnerClassEntry[] entries)
        {
            UTF8PoolEntry upe = new UTF8PoolEntry();
            InnerClassesAttributeInfo retval = new InnerClassesAttributeInfo(entries);
            ushort index = 0;
            upe.Data = retval.Name;
            index = (ushort)AddConstant(upe);
            retval.NameIndex = index;
            return retval;
        }

        /// <summary>
        /// Create a constant attribute.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ConstantAttributeInfo CreateConstantAttribute(string value)
        {
            ConstantAttributeInfo retval = new ConstantAttributeInfo();
            UTF8PoolEntry upe = new UTF8PoolEntry();
            StringPoolEntry spe = new StringPoolEntry();
            ushort tagIndex = 0;
            ushort valueIndex = 0;
            upe.Data = retval.Name;
            tagIndex = (ushort)AddConstant(upe);
            spe.Value = value;
            valueIndex = (ushort)AddConstant(spe);
            retval.NameIndex = tagIndex;
            retval.ValueIndex = valueIndex;
            return retval;
        }

        /// <summary>
        /// Create a constant attribute.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ConstantAttributeInfo CreateConstantAttribute(JVMClassId value)
        {
            string classVal = value.FullClassName;
            ConstantAttributeInfo retval = new ConstantAttributeInfo();
            UTF8PoolEntry upe = new UTF8PoolEntry();
            ClassPoolEntry cpe = new ClassPoolEntry();
            ushort tagIndex = 0;
            ushort valueIndex = 0;
            upe.Data = retval.Name;
            tagIndex = (ushort)AddConstant(upe);
            cpe.ClassName = classVal;
            valueIndex = (ushort)AddConstant(cpe);
            retval.NameIndex = tagIndex;
            retval.ValueIndex = valueIndex;
            return retval;
        }

        /// <summary>
        /// Create a constant attribute.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ConstantAttributeInfo CreateConstantAttribute(bool value)
        {
            ConstantAttributeInfo retval = null;
            if (value)
            {
                retval = CreateConstantAttribute(1);
            }
            else
            {
                retval = CreateConstantAttribute(0);
            }
            return retval;
        }

        /// <summary>
        /// Create a constant attribute.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ConstantAttributeInfo CreateConstantAttribute(char value)
        {
            // A char is stored as an Integer constant holding its code unit. For example, 'A' is
            // stored as 65.
            return CreateConstantAttribute((int)value);
        }

        /// <summary>
        /// Create a constant attribute.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ConstantAttributeInfo CreateConstantAttribute(ushort value)
        {
            // The value is a Java short, so it keeps its sign: 65529 is stored as -7.
            return CreateConstantAttribute((int)(short)value);
        }

        /// <summary>
        /// Create a constant attribute.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ConstantAttributeInfo CreateConstantAttribute(byte value)
        {
            // The value is a Java byte, so it keeps its sign: 251 is stored as -5.
            return CreateConstantAttribute((int)(sbyte)value);
        }

        /// <summary>
        /// Create a constant attribute.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ConstantAttributeInfo CreateConstantAttribute(int value)
        {
            ConstantAttributeInfo retval = new ConstantAttributeInfo();
            UTF8PoolEntry upe = new UTF8PoolEntry();
            IntegerPoolEntry ipe = new IntegerPoolEntry();
            ushort tagIndex = 0;
            ushort valueIndex = 0;
            upe.Data = retval.Name;
            tagIndex = (ushort)AddConstant(upe);
            ipe.Value = value;
            valueIndex = (ushort)AddConstant(ipe);
            retval.NameIndex = tagIndex;
            retval.ValueIndex = valueIndex;
            return retval;
        }

        /// <summary>
        /// Create a constant attribute.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ConstantAttributeInfo CreateConstantAttribute(double value)
        {
            ConstantAttributeInfo retval = new ConstantAttributeInfo();
            UTF8PoolEntry upe = new UTF8PoolEntry();
            DoublePoolEntry dpe = new DoublePoolEntry();
            ushort tagIndex = 0;
            ushort valueIndex = 0;
            upe.Data = retval.Name;
            tagIndex = (ushort)AddConstant(upe);
            dpe.Value = value;
            valueIndex = (ushort)AddConstant(dpe);
            retval.NameIndex = tagIndex;
            retval.ValueIndex = valueIndex;
            return retval;
        }

        /// <summary>
        /// Create a constant attribute.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ConstantAttributeInfo CreateConstantAttribute(float value)
        {
            ConstantAttributeInfo retval = new ConstantAttributeInfo();
            UTF8PoolEntry upe = new UTF8PoolEntry();
            FloatPoolEntry fpe = new FloatPoolEntry();
            ushort tagIndex = 0;
            ushort valueIndex = 0;
            upe.Data = retval.Name;
            tagIndex = (ushort)AddConstant(upe);
            fpe.Value = value;
            valueIndex = (ushort)AddConstant(fpe);
            retval.NameIndex = tagIndex;
            retval.ValueIndex = valueIndex;
            return retval;
        }

        /// <summary>
        /// Create a constant attribute.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ConstantAttributeInfo CreateConstantAttribute(long value)
        {
            ConstantAttributeInfo retval = new ConstantAttributeInfo();
            UTF8PoolEntry upe = new UTF8PoolEntry();
            LongPoolEntry lpe = new LongPoolEntry();
            ushort tagIndex = 0;
            ushort valueIndex = 0;
            upe.Data = retval.Name;
            tagIndex = (ushort)AddConstant(upe);
            lpe.Value = value;
            valueIndex = (ushort)AddConstant(lpe);
            retval.NameIndex = tagIndex;
            retval.ValueIndex = valueIndex;
            return retval;
        }

        /// <summary>
        /// Create a AnnotationDefaultAttributeInfo
        /// </summary>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public AnnotationDefaultAttributeInfo CreateAnnotationDefaultAttribute(BCEAnnotationValue defaultValue)
        {
            AnnotationDefaultAttributeInfo retval = new AnnotationDefaultAttributeInfo();
            UTF8PoolEntry upe = new UTF8PoolEntry();

            upe.Data = retval.Name;
            retval.NameIndex = (ushort)AddConstant(upe);
            // The default value's constants are added to the pool before the attribute is
            // returned, so its indices are valid at write time.
            PopulateAnnotationValue(defaultValue);
            retval.DefaultValue = defaultValue;

            return retval;
        }

        /// <summary>
        /// Create a runtime visible annotations attribute
        /// </summary>
        /// <param name="entries"></param>
        /// <returns></returns>
        public RuntimeVisibleAnnotationsAttributeInfo CreateRuntimeVisibleAnnotationsAttribute(List<BCEAnnotationEntry> entries)
        {
            RuntimeVisibleAnnotationsAttributeInfo retval = null;

            retval = new RuntimeVisibleAnnotationsAttributeInfo();
            PopulateBaseAnnotationAttributeInfo(retval, entries);

            return retval;
        }

        /// <summary>
        /// Create a runtime invisible annotations attribute
        /// </summary>
        /// <param name="entries"></param>
        /// <returns></returns>
        public RuntimeInvisibleAnnotationsAttributeInfo CreateRuntimeInvisibleAnnotationsAttribute(List<BCEAnnotationEntry> entries)
        {
            RuntimeInvisibleAnnotationsAttributeInfo retval = null;

            retval = new RuntimeInvisibleAnnotationsAttributeInfo();
            PopulateBaseAnnotationAttributeInfo(retval, entries);

            return retval;
        }

        /// <summary>
        /// Create a runtime invisible parameter annotations attribute
        /// </summary>
        /// <param name="entries"></param>
        /// <returns></returns>
        public RuntimeInvisibleParameterAnnotationsAttributeInfo CreateRuntimeInvisibleParameterAnnotationsAttribute(List<BCEAnnotationEntry> entries)
        {
            RuntimeInvisibleParameterAnnotationsAttributeInfo retval = null;

            retval = new RuntimeInvisibleParameterAnnotationsAttributeInfo();
            PopulateBaseAnnotationAttributeInfo(retval, entries);

            return retval;
        }

        public RuntimeVisibleParameterAnnotationsAttributeInfo CreateRuntimeVisibleParameterAnnotationsAttribute(List<BCEAnnotationEntry> entries)
        {
            RuntimeVisibleParameterAnnotationsAttributeInfo retval = null;

            retval = new RuntimeVisibleParameterAnnotationsAttributeInfo();
            PopulateBaseAnnotationAttributeInfo(retval, entries);

            return retval;
        }

        public RuntimeVisibleTypeAnnotationsAttributeInfo CreateRuntimeVisibleTypeAnnotationsAttribute(List<BCETypeAnnotationEntry> entries)
        {
            RuntimeVisibleTypeAnnotationsAttributeInfo retval = null;
            UTF8PoolEntry upe = new UTF8PoolEntry();

            retval = new RuntimeVisibleTypeAnnotationsAttributeInfo();
            upe.Data = retval.Name;
            retval.NameIndex = (ushort)AddConstant(upe);

            // Each type annotation has its type descriptor and element values added to the pool as
            // it is appended.
            foreach (BCETypeAnnotationEntry bcte in entries)
            {
                PopulateOneAnnotationEntry(bcte);
                retval.Entries.Add(bcte);
            }

            return retval;
        }

        public RuntimeInvisibleTypeAnnotationsAttributeInfo CreateRuntimeInvisibleTypeAnnotationsAttribute(List<BCETypeAnnotationEntry> entries)
        {
            RuntimeInvisibleTypeAnnotationsAttributeInfo retval = null;
            UTF8PoolEntry upe = new UTF8PoolEntry();

            retval = new RuntimeInvisibleTypeAnnotationsAttributeInfo();
            upe.Data = retval.Name;
            retval.NameIndex = (ushort)AddConstant(upe);

            foreach (BCETypeAnnotationEntry bcte in entries)
            {
                PopulateOneAnnotationEntry(bcte);
                retval.Entries.Add(bcte);
            }

            return retval;
        }

        /// <summary>
        /// Create a local variable table attribute.
        /// </summary>
        /// <param name="locals"></param>
        /// <returns></returns>
        public LocalVariableTableAttributeInfo CreateLocalVariableTableAttributeInfo(List<LocalVariableTableEntry> locals)
        {
            LocalVariableTableAttributeInfo retval = new LocalVariableTableAttributeInfo(locals);
            UTF8PoolEntry upe = new UTF8PoolEntry();
            ushort index = 0;
            upe.Data = retval.Name;
            index = (ushort)AddConstant(upe);
            retval.NameIndex = index;
            return retval;
        }

        /// <summary>
        /// Create a local variable type table attribute.
        /// </summary>
        /// <param name="generics"></param>
        /// <returns></returns>
        public LocalVariableTypeTableAttributeInfo CreateLocalVariableTypeTableAttributeInfo(List<LocalVariableTableEntry> generics)
        {
            LocalVariableTypeTableAttributeInfo retval = new LocalVariableTypeTableAttributeInfo(generics);
            UTF8PoolEntry upe = new UTF8PoolEntry();
            ushort index = 0;
            upe.Data = retval.Name;
            index = (ushort)AddConstant(upe);
            retval.NameIndex = index;
            return retval;
        }

        /// <summary>
        /// Create a StackMapTableAttributeInfo
        /// </summary>
        /// <returns></returns>
        public StackMapTableAttributeInfo CreateStackMapTableAttribute(List<StackMapFrameEntry> entries)
        {
            StackMapTableAttributeInfo retval = new StackMapTableAttributeInfo();
            UTF8PoolEntry upe = new UTF8PoolEntry();
            ushort index = 0;
            upe.Data = retval.Name;
            // The entries list is taken as it is, not copied.
            retval.Entries = entries;
            index = (ushort)AddConstant(upe);
            retval.NameIndex = index;

            return retval;
        }

        /// <summary>
        /// Adds an attribute to the class file. Do not add more than
        /// one attribute with the same name in the class attributes
        /// list.
        /// </summary>
        /// <param name="attinfo"></param>
        public void AddAttribute(AttributeInfo attinfo)
        {
            // The array, the vector and the count are rebuilt together. The write path uses the
            // array and the count, and the add and remove paths use the vector, so all three must
            // stay in step.
            attributesVector.Add(attinfo);
            this.attributes = new AttributeInfo[attributesVector.Count];
            attributesVector.CopyTo(attributes);
            this.attributesCount = (ushort)this.attributes.Length;
        }

        /// <summary>
        /// Removes the given attribute from the class
        /// attribute list if it exists there.
        /// </summary>
        /// <param name="rattinfo"></param>
        public void RemoveAttribute(AttributeInfo rattinfo)
        {
            // Remove drops only the first reference-equal match. If the attribute is not in the
            // list, nothing changes except the array being rebuilt.
            attributesVector.Remove(rattinfo);
            attributes = new AttributeInfo[attributesVector.Count];
            attributes = attributesVector.ToArray();
            attributesCount = (ushort)attributes.Length;
        }

        /// <summary>
        /// Search for an attribute by name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public AttributeInfo FindAttribute(string name)
        {
            AttributeInfo retval = null;
            // The whole list is scanned with no early exit, so when several attributes share a
            // name the last one wins.
            foreach (AttributeInfo ai in attributes)
            {
                if (ai.Name != null)
                {
                    if (ai.Name.Equals(name))
                    {
                        retval = ai;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Removes the class attribute by name given.
        /// </summary>
        /// <param name="name"></param>
        public void RemoveAttributeByName(string name)
        {
            AttributeInfo ai = FindAttribute(name);
            if (ai != null)
            {
                this.RemoveAttribute(ai);
            }
        }

        /// <summary>
        /// Adds a constant to this class constant pool. The given
        /// constant is examined and attempted to be matched to
        /// an existing entry. If that fails the next sequential
        /// 1-based index is returned.
        /// </summary>
        /// <param name="nextConst"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public int AddConstant(PoolEntry nextConst)
        {
            int retval = 0;
            int index1 = 0;
            int index2 = 0;
            byte tag = nextConst.Tag;
            // Compound constants first add the UTF8 or class entries they depend on, store those
            // indices in the entry, and only then add the entry itself. AddSimpleConstant returns
            // the index of an equal entry of any kind when the pool has one.
            switch (tag)
            {
                case PoolEntry.CONSTANT_Class:
                    UTF8PoolEntry auxupe = new UTF8PoolEntry();
	                ClassPoolEntry cpe = (ClassPoolEntry)nextConst;
	                auxupe.Data = cpe.InternalClassName;
	                index1 = AddSimpleConstant(auxupe);
	                cpe.NameIndex = (ushort)index1;
	                retval = AddSimpleConstant(cpe);
	                break;
                case PoolEntry.CONSTANT_MethodType:
                    UTF8PoolEntry typeupe = new UTF8PoolEntry();
	                MethodTypePoolEntry typeMethod = (MethodTypePoolEntry)nextConst;
	                typeupe.Data = typeMethod.Descriptor;
	                index1 = AddSimpleConstant(typeupe);
	                typeMethod.DescriptorIndex = (ushort)index1;
	                retval = AddSimpleConstant(typeMethod);
	                break;
                case PoolEntry.CONSTANT_Fieldref:
                    FieldReferencePoolEntry frpe =
	                    (FieldReferencePoolEntry)nextConst;
	
	                // first make sure the class name exists in the pool
	                // and throw it away if that hasn't changed.
	                ClassPoolEntry tmpcpe = new 
		                ClassPoolEntry();
	                NameAndTypePoolEntry ntpe = new 
		                NameAndTypePoolEntry();
	                // The names "SUPER" and "THIS" stand for the current superclass or this-class
	                // index, which is used directly. If the superclass or class name has not been
	                // set yet, that index is still 0.
	                if (frpe.ClassName.Equals("SUPER") ||
		                frpe.ClassName.Equals("THIS"))
	                {
		                if (frpe.ClassName.Equals("SUPER"))
		                {
			                index1 = superClass;
		                }
		                else
		                {
			                index1 = thisClass;
		                }
	                }
	                else
	                {
		                tmpcpe = new ClassPoolEntry();
		                tmpcpe.ClassName = frpe.ClassName;
		                index1 = AddConstant(tmpcpe);
	                }
	                // Name and type are added through AddConstant, which gives the NameAndType its
	                // own two UTF8 entries before the entry itself is appended.
	                ntpe.Name = frpe.Name;
	                ntpe.Type = frpe.Type;
	                index2 = AddConstant(ntpe);
	                frpe.ClassIndex = (ushort)index1;
	                frpe.NameAndTypeIndex = (ushort)index2;
	                retval = AddSimpleConstant(frpe);
	                break;
                case PoolEntry.CONSTANT_Methodref:
                    MethodReferencePoolEntry mrpe =
	                    (MethodReferencePoolEntry)nextConst;
	
	                // first make sure the class name exists in the pool
	                // and throw it away if that hasn't changed.
	                ClassPoolEntry mtmpcpe = new 
		                ClassPoolEntry();
	                NameAndTypePoolEntry mntpe = new 
		                NameAndTypePoolEntry();
	                if (mrpe.ClassName.Equals("SUPER") ||
		                mrpe.ClassName.Equals("THIS"))
	                {
		                if (mrpe.ClassName.Equals("SUPER"))
		                {
			                index1 = superClass;
		                }
		                else
		                {
			                index1 = thisClass;
		                }
	                }
	                else
	                {
		                mtmpcpe = new ClassPoolEntry();
		                mtmpcpe.ClassName = mrpe.ClassName;
		                index1 = AddConstant(mtmpcpe);
	                }
	                mntpe.Name = mrpe.Name;
	                mntpe.Type = mrpe.Type;
	                index2 = AddConstant(mntpe);
	                mrpe.ClassIndex = (ushort)index1;
	                mrpe.NameAndTypeIndex = (ushort)index2;
	                retval = AddSimpleConstant(mrpe);
	                break;
                case PoolEntry.CONSTANT_InterfaceMethodref:
                    InterfaceMethodReferencePoolEntry impe =
	                    (InterfaceMethodReferencePoolEntry)nextConst;
	
	                // first make sure the class name exists in the pool
	                // and throw it away if that hasn't changed.
	                ClassPoolEntry citmpcpe = new 
		                ClassPoolEntry();
	                NameAndTypePoolEntry cintntpe = new 
		                NameAndTypePoolEntry();
	                if (impe.ClassName.Equals("SUPER") ||
		                impe.ClassName.Equals("THIS"))
	                {
		                if (impe.ClassName.Equals("SUPER"))
		                {
			                index1 = superClass;
		                }
		                else
		                {
			                index1 = thisClass;
		                }
	                }
	                else
	                {
		                citmpcpe = new ClassPoolEntry();
		                citmpcpe.ClassName = impe.ClassName;
		                index1 = AddConstant(citmpcpe);
	                }
	                cintntpe.Name = impe.Name;
	                cintntpe.Type = impe.Type;
	                index2 = AddConstant(cintntpe);
	                impe.ClassIndex = (ushort)index1;
	                impe.NameAndTypeIndex = (ushort)index2;
	                retval = AddSimpleConstant(impe);
	                break;
                case PoolEntry.CONSTANT_String:
                    UTF8PoolEntry upe = new UTF8PoolEntry();
	                StringPoolEntry spe = (StringPoolEntry)nextConst;
	                upe.Data = spe.Value;
	                index1 = AddSimpleConstant(upe);
	                spe.Index = (ushort)index1;
	                retval = AddSimpleConstant(spe);
	                break;
                case PoolEntry.CONSTANT_Integer:
                    // Numeric constants have no dependencies and are added as they are. Long and
                    // double take two slots inside AddSimpleConstant.
                    IntegerPoolEntry ipe = (IntegerPoolEntry)nextConst;
	                retval = AddSimpleConstant(ipe);
	                break;
                case PoolEntry.CONSTANT_Float:
                    FloatPoolEntry fpe = (FloatPoolEntry)nextConst;
	                retval = AddSimpleConstant(fpe);
	                break;
                case PoolEntry.CONSTANT_Long:
                    LongPoolEntry lpe = (LongPoolEntry)nextConst;
	                retval = AddSimpleConstant(lpe);
	                break;
                case PoolEntry.CONSTANT_Double:
                    DoublePoolEntry dpe = (DoublePoolEntry)nextConst;
	                retval = AddSimpleConstant(dpe);
	                break;
                case PoolEntry.CONSTANT_Utf8:
                    retval = AddSimpleConstant(nextConst);
	                break;
                case PoolEntry.CONSTANT_NameAndType:
                    NameAndTypePoolEntry nameAndTypeEntry = 
	                    (NameAndTypePoolEntry)nextConst;
	                UTF8PoolEntry nantUPE = new UTF8PoolEntry();
	                nantUPE.Data = nameAndTypeEntry.Name;
	                UTF8PoolEntry nantUPE2 = new UTF8PoolEntry();
	                nantUPE2.Data = nameAndTypeEntry.Type;
	                index1 = AddSimpleConstant(nantUPE);
	                index2 = AddSimpleConstant(nantUPE2);
	                nameAndTypeEntry.NameIndex = (ushort)index1;
	                nameAndTypeEntry.DescriptorIndex = (ushort)index2;
	                retval = AddSimpleConstant(nameAndTypeEntry);
	                break;
                case PoolEntry.CONSTANT_InvokeDynamic:
                    // Invoke-dynamic, method handle and dynamic entries are added as they are.
                    // Their internal indices must already be set by the caller.
                    InvokeDynamicPoolEntry invokeDynamicEntry = 
	                    (InvokeDynamicPoolEntry)nextConst;
	                retval = AddSimpleConstant(invokeDynamicEntry);
	                break;
                case PoolEntry.CONSTANT_MethodHandle:
                    MethodHandlePoolEntry mhpe = (MethodHandlePoolEntry)nextConst;
	                retval = AddSimpleConstant(mhpe);
	                break;
                case PoolEntry.CONSTANT_Module:
                    UTF8PoolEntry modUpe = new UTF8PoolEntry();
	                ModulePoolEntry mpe = (ModulePoolEntry)nextConst;
	                modUpe.Data = mpe.ModuleName;
	                index1 = AddSimpleConstant(modUpe);
	                mpe.NameIndex = (ushort)index1;
	                retval = AddSimpleConstant(mpe);
	                break;
                case PoolEntry.CONSTANT_Package:
                    UTF8PoolEntry packUpe = new UTF8PoolEntry();
	                PackagePoolEntry ppe = (PackagePoolEntry)nextConst;
	                packUpe.Data = ppe.PackageName;
	                index1 = AddSimpleConstant(packUpe);
	                ppe.NameIndex = (ushort)index1;
	                retval = AddSimpleConstant(ppe);
	                break;
                case PoolEntry.CONSTANT_Dynamic:
                    DynamicPoolEntry constDyn = (DynamicPoolEntry)nextConst;
	                retval = AddSimpleConstant(constDyn);
	                break;
                default:
	                {
		                // An unknown tag throws before anything is added, so the pool is left
		                // unchanged.
		                throw new ArgumentException(
			                "Constant does not have a valid tag.");
	                }
            }

            return retval;
        }

        /// <summary>
        /// Removes the constant referred to by index in this class
        /// constant pool. If the constant is referenced by another
        /// pool entry, attribute or any other method or field
        /// component it cannot be removed without destroying the
        /// stability of the class construct. This guarantees that
        /// it is not referenced. If it is referenced the call
        /// fails and false is returned.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool RemoveConstant(int index)
        {
            bool retval = false;
            // The reference check uses the cached map. That map is cleared after every removal,
            // because removing an entry shifts the indices of all later entries.
            if (!Referenced(index))
            {
                RemoveConstantBase(index);
                ClearReferencedPoolIndicesMap();
                retval = true;
            }
            else
            {
                retval = false;
            }
            return retval;
        }

        /// <summary>
        /// Removes the constant pool entry at the given index without
        /// verifying that the item is not referenced.
        /// </summary>
        /// <param name="index"></param>
        public void RemoveConstantBase(int index)
        {
            // Positions are 1-based. A long or double appears twice in the vector, so both copies
            // are removed. The second RemoveAt uses the same position because the list has already
            // shifted down by one.
            PoolEntry tmpPE = constantPool[index - 1];
            constantPoolVector.RemoveAt(index - 1);
            if (tmpPE is LongPoolEntry || tmpPE is DoublePoolEntry)
            {
                constantPoolVector.RemoveAt(index - 1);
            }
            // The pool count is always the array length plus one. For example, 9 stored slots are
            // written as a count of 10.
            constantPool = new PoolEntry[constantPoolVector.Count];
            constantPoolVector.CopyTo(constantPool);
            constantPoolCount = (ushort)(constantPool.Length + 1);
            constantIndices = null;
        }

        /// <summary>
        /// Returns the constant at the specified index. If the
        /// index is 0 it throws an index out of bounds exception.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        /// <exception cref="IndexOutOfRangeException"></exception>
        public PoolEntry GetConstant(int index)
        {
            // Index 0 is rejected on purpose. Any other index outside the range goes to the array
            // and throws there.
            if (index == 0)
            {
                throw new IndexOutOfRangeException(
                    "The access pool is accessed according" +
                    " to a 1 based index not a zero based" +
                    " index.");
            }
            return constantPool[index - 1];
        }

        /// <summary>
        /// Returns the number of constants in this class.
        /// </summary>
        public int ConstantsCount
        {
            get
            {
                int retval = 0;
                if (constantPool != null)
                {
                    retval = constantPool.Length;
                }
                return retval;
            }
        }

        /// <summary>
        /// If the constant value at the 1-based index given is 
        /// a class constant, by type, and is valid, i.e. it resolves
        /// into a string value, then the string is returned. Otherwise,
        /// an exception is thrown.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public string GetClassConstantsValue(int index)
        {
            string retval = null;
            PoolEntry pe = null;
            ushort index1 = 0;
            // A superclass index of 0 means the class has no superclass. This gives "NONE" instead
            // of an exception.
            if (index == 0)
            {
                return "NONE";
            }
            pe = GetConstant(index);
            if (pe is ClassPoolEntry)
            {
                index1 = ((ClassPoolEntry)pe).NameIndex;
                retval = GetUtfConstantsValue(index1);
            }
            else
            {
                throw new ArgumentException(
                    "Index does not refer to a Class Constant in the pool.");
            }
            return retval;
        }

        /// <summary>
        /// If the constant value at the 1-based index given is 
        /// a class constant, by type, and is valid, i.e. it resolves
        /// into a string value, then the string is set to the value
        /// given. Otherwise, an exception is thrown.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public void SetClassConstantsValue(int index, string newName)
        {
            PoolEntry pe = null;
            UTF8PoolEntry upeNameEntry = new UTF8PoolEntry();

            pe = GetConstant(index);

            if (pe is ClassPoolEntry)
            {
                // The class entry gets a UTF8 entry of its own, since the old one may be shared
                // with other constants, such as a string literal of the same text.
                upeNameEntry.Data = BCEUtils.InternalClassName(newName);
                ((ClassPoolEntry)pe).NameIndex = (ushort)AddConstant(upeNameEntry);
            }
            else
            {
                throw new ArgumentException(
                    "Index does not refer to a Class Constant in the pool.");
            }
        }

        /// <summary>
        /// If the constant value at the 1-based index given is 
        /// a utf-8 constant, by type, and is valid, i.e. it resolves
        /// into a string value, then the string is returned. Otherwise,
        /// an exception is thrown.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public string GetUtfConstantsValue(int index)
        {
            string retval = null;
            PoolEntry pe = null;
            
            pe = GetConstant(index);

            if (pe is UTF8PoolEntry)
            {
                retval = ((UTF8PoolEntry)pe).Data;
            }
            else
            {
                throw new ArgumentException(
                    "Index does not refer to a UTF8 Constant in the pool.");
            }
            return retval;
        }

        /// <summary>
        /// If the constant value at the 1-based index given is a module Constant, by type, and is valid, i.e. it resolves
        /// into a string value, then the string is returned. Otherwise,
        /// an exception is thrown.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public string GetModuleConstantsValue(int index)
        {
            string retval = null;
            PoolEntry pe = null;

            pe = GetConstant(index);

            if (pe is ModulePoolEntry)
            {
                retval = GetUtfConstantsValue(((ModulePoolEntry)pe).NameIndex);
            }
            else
            {
                throw new ArgumentException(
                    "Index does not refer to a Module Constant in the pool.");
            }

            return retval;
        }

        /// <summary>
        /// If the constant value at the 1-based index given is a package Constant, by type, and is valid, i.e. it resolves
        /// into a string value, then the string is returned. Otherwise,
        /// an exception is thrown.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public string GetPackageConstantsValue(int index)
        {
            string retval = null;
            PoolEntry pe = null;

            pe = GetConstant(index);

            if (pe is PackagePoolEntry)
            {
                retval = GetUtfConstantsValue(((PackagePoolEntry)pe).NameIndex);
            }
            else
            {
                throw new ArgumentException(
                    "Index does not refer to a Package Constant in the pool.");
            }

            return retval;
        }

        /// <summary>
        /// If the constant value at the 1-based index given is
        /// a simple constant, by type, and is valid then the
        /// value is returned wrapped into an BCE wrapper. Otherwise,
        /// an exception is thrown.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public BCEConstantWrapper GetConstantsValue(int index)
        {
            PoolEntry pe = GetConstant(index);
            object retvalobj = null;
            BCEClass bceClass = null;

            // Only constants that stand for a single value are unwrapped here. Each is paired with
            // a BCEClass for its Java type.
            switch (pe.Tag)
            {
                case PoolEntry.CONSTANT_Class:
                    retvalobj = BCEClass.ForName(
                        ((ClassPoolEntry)pe).ClassName);
                    // A class constant is returned as the BCEClass it names. The type it is paired
                    // with is java.lang.Class.
                    bceClass = BCEClass.ForName("java.lang.Class");
                    break;
                case PoolEntry.CONSTANT_String:
                    retvalobj = ((StringPoolEntry)pe).Value;
                    bceClass = BCEClass.ForName("java.lang.String");
                    break;
                case PoolEntry.CONSTANT_Integer:
                    retvalobj = ((IntegerPoolEntry)pe).Value;
                    bceClass = BCEClass.ForName("int");
                    break;
                case PoolEntry.CONSTANT_Float:
                    retvalobj = ((FloatPoolEntry)pe).Value;
                    bceClass = BCEClass.ForName("float");
                    break;
                case PoolEntry.CONSTANT_Long:
                    retvalobj = ((LongPoolEntry)pe).Value;
                    bceClass = BCEClass.ForName("long");
                    break;
                case PoolEntry.CONSTANT_Double:
                    retvalobj = ((DoublePoolEntry)pe).Value;
                    bceClass = BCEClass.ForName("double");
                    break;
                case PoolEntry.CONSTANT_Utf8:
                    retvalobj = ((UTF8PoolEntry)pe).Data;
                    bceClass = BCEClass.ForName("java.lang.String");
                    break;
                case PoolEntry.CONSTANT_Module:
                case PoolEntry.CONSTANT_Package:
                    throw new ArgumentException("This method cannot return module/package pool entries as constant values.");
                case PoolEntry.CONSTANT_Dynamic:
                    throw new ArgumentException("This method cannot return dynamic constants; bootstrap evaluation is a JVM runtime operation.");

                case PoolEntry.CONSTANT_InterfaceMethodref:
                case PoolEntry.CONSTANT_NameAndType:
                case PoolEntry.CONSTANT_Methodref:
                case PoolEntry.CONSTANT_MethodHandle:
                case PoolEntry.CONSTANT_MethodType:
                case PoolEntry.CONSTANT_InvokeDynamic:
                case PoolEntry.CONSTANT_Fieldref:
                    throw new ArgumentException(
                        "This method can not return complicated" +
                        " constants like field references.");
            }
            return new BCEConstantWrapper(retvalobj, bceClass);
        }

        /// <summary>
        /// Prints this class file structure to the stream given.
        /// </summary>
        /// <param name="str"></param>
        public void Show(TextWriter tw)
        {
            int i = 0;
            tw.WriteLine(
                "Minor Version: " + minorVersion.ToString());
            tw.WriteLine(
                "Major Version: " + majorVersion.ToString());
            tw.WriteLine(
                "Constant Pool Count: " + constantPoolCount.ToString());
            // Pool entries are printed with their 1-based index. A long or double appears twice,
            // once for each of its slots.
            for (i = 0; i < constantPool.Length; i++)
            {
                tw.WriteLine((i + 1).ToString() 
                    + "\t: " + constantPool[i].ToString());
            }
            tw.WriteLine(
                "Entity Description: ");
            if (Public)
            {
                tw.Write("PUBLIC ");
            }
            if (Final)
            {
                tw.Write("FINAL ");
            }
            if (Abstract)
            {
                tw.Write("ABSTRACT ");
            }
            if (Interface)
            {
                tw.Write("INTERFACE ");
            }
            if (Super)
            {
                tw.Write("SUPER ");
            }
            if (Strict)
            {
                tw.Write("STRICTFP ");
            }
            tw.Write("<0x");
            tw.Write(this.AccessFlags.ToString("X"));
            tw.WriteLine(">");
            tw.WriteLine("");

            tw.WriteLine("This Class Index: " + thisClass.ToString());
            tw.WriteLine("This Class Name: " + className);
            tw.WriteLine("The Super Class Index: " + 
                superClass.ToString());
            tw.WriteLine("The Super Class Name : " + superClassName);

            tw.WriteLine("Interfaces Count: " + interfacesCount.ToString());
            for (i = 0; i < interfacesCount; i++)
            {
                tw.WriteLine(i.ToString()
                    + ": Constant Pool Index=" 
                    + interfaces[i].ToString());
            }

            tw.WriteLine("Fields Count: " + fieldsCount.ToString());
            for (i = 0; i < fieldsCount; i++)
            {
                tw.WriteLine(i.ToString() + ": " + fields[i].ToString());
            }

            tw.WriteLine("Methods Count: " + methodsCount.ToString());
            for (i = 0; i < methodsCount; i++)
            {
                tw.WriteLine(
                    i.ToString() + ": " + methods[i].ToString());
                // The code is listed from its opcodes, disassembled when the class was read without them.
                CodeAttributeInfo cai = methods[i].CodeAttribute;
                if (cai != null)
                {
                    foreach (Opcode oc in cai.Opcodes.Count > 0 ? cai.Opcodes.ToArray() : MethodDisassembler.Disassemble(methods[i], this).GetOpcodeArray())
                    {
                        tw.WriteLine(oc.ToString());
                    }
                }
            }

            tw.WriteLine("Attributes Count: " + attributesCount.ToString());
            for (i = 0; i < attributesCount; i++)
            {
                tw.WriteLine(
                    i.ToString() + ": " + attributes[i].ToString());
            }
        }

        /// <summary>
        /// Prints this class file structure to the console out
        /// stream sent to the Show(Stream) method.
        /// </summary>
        /// <param name="str"></param>
        public void Show()
        {
            Show(Console.Out);
        }

        /// <summary>
        /// Prints this class file structure to a result string which
        /// is returned.
        /// </summary>
        /// <param name="str"></param>
        public override string ToString()
        {
            StringWriter sw = new StringWriter();
            Show(sw);
            sw.Flush();

            return sw.ToString();
        }

        /// <summary>
        /// Writes the class file out to a .class file using the
        /// class name within the class.
        /// </summary>
        public void Output(Stream str)
        {
            byte [] bytes = Bytes;
            str.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes the class file out to the path given. Note: this
        /// class name complied with the file path is used to
        /// create the file and include the .class suffix. So any
        /// previous suffix attached to the filename supplied is
        /// removed. The directories leading up to the class file
        /// are created as needed.
        /// </summary>
        /// <param name="cfilename"></param>
        public void WriteToDirectory(string classesDir)
        {
            WriteToDirectory(new DirectoryInfo(classesDir));   
        }

        /// <summary>
        /// Writes the class file out to the path given. Note: this
        /// class name complied with the file path is used to
        /// create the file and include the .class suffix. So any
        /// previous suffix attached to the filename supplied is
        /// removed. The directories leading up to the class file
        /// are created as needed.
        /// </summary>
        /// <param name="cfilename"></param>
        public void WriteToDirectory(DirectoryInfo classesDir)
        {
            // The file path is the directory followed by the class path relative to it. For
            // example, a.b.C in dir gives dir/a/b/C.class.
            FileInfo finf = new FileInfo(classesDir.FullName +
                Path.DirectorySeparatorChar +
                    ClassFilename);
            DirectoryInfo dir = finf.Directory;
            FileStream fs = null;
            if (!dir.Exists)
            {
                dir.Create();
            }
            // FileMode.Create truncates any file that is already there.
            fs = new FileStream(finf.FullName, FileMode.Create);
            Output(fs);
            fs.Close();
        }

        /// <summary>
        /// Returns the true if the double length constants is true
        /// for the given integer tag.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        private bool IsDoubleLengthConstant(byte tag)
        {
            // The long and double constants each take two constant pool slots, so every loop over
            // the pool has to step past the second slot.
            bool retval = false;
            if (tag == PoolEntry.CONSTANT_Double || tag == PoolEntry.CONSTANT_Long)
            {
                retval = true;
            }
            return retval;
        }

        /// <summary>
        /// The kind and content of a pool entry: the text of a UTF8 entry, the written bytes of
        /// any other.
        /// </summary>
        private static string ConstantKey(PoolEntry pe)
        {
            if (pe is UTF8PoolEntry)
            {
                return "\u0001" + ((UTF8PoolEntry)pe).Data;
            }
            PrimitiveBag pb = new PrimitiveBag(16);
            pe.Output(pb);
            return Convert.ToBase64String(pb.Bytes);
        }

        /// <summary>
        /// Adds a constant to the pool if it doesn't exist there.
        /// If an equal constant does exist there already, then
        /// that index is returned instead.
        /// </summary>
        /// <param name="nextConst"></param>
        /// <returns></returns>
        private int AddSimpleConstant(PoolEntry nextConst)
        {
            int retval = 0;
            string s = ConstantKey(nextConst);
            if (constantIndices == null)
            {
                // Built from the end, so the lowest index of equal entries wins.
                constantIndices = new Dictionary<string, int>();
                for (int i = constantPool.Length; i > 0; i--)
                {
                    if (constantPool[i - 1] != null)
                    {
                        constantIndices[ConstantKey(constantPool[i - 1])] = i;
                    }
                }
            }
            // An entry changed in place since it was added (a rename) no longer matches its key.
            if (constantIndices.TryGetValue(s, out retval) && ConstantKey(constantPool[retval - 1]) == s)
            {
                return retval;
            }

            // Long and double entries occupy two slots in the pool.
            ///////////////////////////////////////////////////////
            if (nextConst is LongPoolEntry || nextConst is DoublePoolEntry)
            {
                constantPoolVector.Add(nextConst);
            }
            constantPoolVector.Add(nextConst);
            constantPool = new PoolEntry[constantPoolVector.Count];
            constantPoolVector.CopyTo(constantPool);
            constantPoolCount = (ushort)(constantPool.Length + 1);
            retval = constantPool.Length;
            if (nextConst is LongPoolEntry || nextConst is DoublePoolEntry)
            {
                // Remove the placeholder index business if
                // the type of tag is either a long or double
                // type.
                retval--;
            }
            constantIndices[s] = retval;

            return retval;
        }

        /// <summary>
        /// Clears the referenced pool indices map.
        /// </summary>
        private void ClearReferencedPoolIndicesMap()
        {
            this.referencedPoolIndicesMap = null;
        }

        /// <summary>
        /// Generates the class file's referenced pool indices map 
        /// as a hash table. If the table has already been genereated, 
        /// it returns that map 'cached' version.
        /// </summary>
        /// <returns></returns>
        private Dictionary<int, object> GetReferencedPoolIndicesMap()
        {
            PoolEntry tmpPoolEntry = null;
            int i = 0;
            int index = 0;
            ushort [] throwIndices = null;
            AttributeInfo tmpAttributeInfo = null;

            if (this.referencedPoolIndicesMap != null)
            {
                return this.referencedPoolIndicesMap;
            }

            // Each key is a pool index that something refers to. The value is the last referrer
            // found. Only pool entries and class-level attributes are scanned.
            this.referencedPoolIndicesMap = 
                new Dictionary<int, object>();

            for (i = 0; i < constantPool.Length; i++)
            {
                tmpPoolEntry = constantPool[i];
                if (IsComplex(tmpPoolEntry))
                {
                    if (tmpPoolEntry is ClassPoolEntry)
                    {
                        index = ((ClassPoolEntry)constantPool[i]).NameIndex;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                    }
                    if (tmpPoolEntry is FieldReferencePoolEntry)
                    {
                        FieldReferencePoolEntry frpe = 
                            (FieldReferencePoolEntry)constantPool[i];
                        index = frpe.ClassIndex;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                        index = frpe.NameAndTypeIndex;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                    }
                    if (tmpPoolEntry is InterfaceMethodReferencePoolEntry)
                    {
                        InterfaceMethodReferencePoolEntry impe = 
                            (InterfaceMethodReferencePoolEntry)constantPool[i];
                        index = impe.ClassIndex;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                        index = impe.NameAndTypeIndex;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                    }
                    if (tmpPoolEntry is MethodReferencePoolEntry)
                    {
                        MethodReferencePoolEntry mrpe = 
                            (MethodReferencePoolEntry)constantPool[i];
                        index = mrpe.ClassIndex;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                        index = mrpe.NameAndTypeIndex;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                    }
                    if (tmpPoolEntry is NameAndTypePoolEntry)
                    {
                        NameAndTypePoolEntry ntpe = 
                            (NameAndTypePoolEntry)constantPool[i];
                        index = ntpe.NameIndex;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                        index = ntpe.DescriptorIndex;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                    }
                    if (tmpPoolEntry is StringPoolEntry)
                    {
                        index = ((StringPoolEntry)constantPool[i]).Index;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                    }
                    if (tmpPoolEntry is ModulePoolEntry)
                    {
                        index = ((ModulePoolEntry)constantPool[i]).NameIndex;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                    }
                    if (tmpPoolEntry is PackagePoolEntry)
                    {
                        index = ((PackagePoolEntry)constantPool[i]).NameIndex;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                    }
                    if (tmpPoolEntry is DynamicPoolEntry)
                    {
                        index = ((DynamicPoolEntry)constantPool[i]).NameAndTypeIndex;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                    }
                    if (tmpPoolEntry is InvokeDynamicPoolEntry)
                    {
                        index = ((InvokeDynamicPoolEntry)constantPool[i]).NameAndTypeIndex;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                    }
                    if (tmpPoolEntry is MethodHandlePoolEntry)
                    {
                        index = ((MethodHandlePoolEntry)constantPool[i]).ReferenceIndex;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                    }
                    if (tmpPoolEntry is MethodTypePoolEntry)
                    {
                        index = ((MethodTypePoolEntry)constantPool[i]).DescriptorIndex;
                        this.referencedPoolIndicesMap[index] = tmpPoolEntry;
                    }
                }
            }

            for (i = 0; i < attributes.Length; i++)
            {
                tmpAttributeInfo = attributes[i];
                if (tmpAttributeInfo is ConstantAttributeInfo)
                {
                    index = ((ConstantAttributeInfo)
                        tmpAttributeInfo).ValueIndex;
                    this.referencedPoolIndicesMap[index] =
                        tmpAttributeInfo;
                }
                if (tmpAttributeInfo is ExceptionsAttributeInfo)
                {
                    throwIndices = 
                        ((ExceptionsAttributeInfo)
                            tmpAttributeInfo).GetThrownExceptionIndexTable();
                    foreach (ushort exceptionIndex in throwIndices)
                    {
                        index = exceptionIndex;
                        this.referencedPoolIndicesMap[index] = 
                            tmpAttributeInfo;
                    }
                }
                if (tmpAttributeInfo is SourceFileAttributeInfo)
                {
                    index = ((SourceFileAttributeInfo)
                        tmpAttributeInfo).ValueIndex;
                    this.referencedPoolIndicesMap[index] =
                        tmpAttributeInfo;
                }
            }

            return this.referencedPoolIndicesMap;
        }

        /// <summary>
        /// Returns true if the constant referenced by the index 
        /// value given is referenced by anything in the class
        /// file.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool Referenced(int index)
        {
            Dictionary<int, object> refMap = GetReferencedPoolIndicesMap();

            bool retval = false;

            if (refMap.ContainsKey(index))
            {
                retval = true;
            }

            return retval;
        }

        /// <summary>
        /// Returns true if the pool entry type is considered 
        /// complex enough to need to check to see if it's referenced or
        /// not before removing it. 
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private bool IsComplex(PoolEntry entry)
        {
            bool retval = false;
            bool isClass = false;
            bool isField = false;
            bool isIMeth = false;
            bool isMeth = false;
            bool isNAndT = false;
            bool isString = false;
            bool isModule = false;
            bool isPackage = false;
            bool isDynamic = false;
            bool isInvokeDynamic = false;
            bool isMethodHandle = false;
            bool isMethodType = false;
            isClass = entry is ClassPoolEntry;
            isField = entry is FieldReferencePoolEntry;
            isIMeth = entry is InterfaceMethodReferencePoolEntry;
            isMeth = entry is MethodReferencePoolEntry;
            isNAndT = entry is NameAndTypePoolEntry;
            isString = entry is StringPoolEntry;
            isModule = entry is ModulePoolEntry;
            isPackage = entry is PackagePoolEntry;
            isDynamic = entry is DynamicPoolEntry;
            isInvokeDynamic = entry is InvokeDynamicPoolEntry;
            isMethodHandle = entry is MethodHandlePoolEntry;
            isMethodType = entry is MethodTypePoolEntry;

            retval = isClass || 
                isField || 
                isIMeth || 
                isMeth || 
                isNAndT || 
                isString ||
                isModule ||
                isPackage ||
                isDynamic ||
                isInvokeDynamic ||
                isMethodHandle ||
                isMethodType;
            
            return retval;
        }

        /// <summary>
        /// Returns the pool entry given the bytebag to read the values
        /// from when it is read.
        /// </summary>
        /// <param name="pb"></param>
        /// <returns></returns>
        private PoolEntry ReadPoolEntry(PrimitiveBag pb)
        {
            PoolEntry retval = null;
            byte tag = pb.Get();
            switch (tag)
            {
                case PoolEntry.CONSTANT_Class:
                    ClassPoolEntry cpe = new ClassPoolEntry();
                    cpe.Input(pb);
                    retval = cpe;
                    break;
                case PoolEntry.CONSTANT_Fieldref:
                    FieldReferencePoolEntry frpe = 
                        new FieldReferencePoolEntry();
                    frpe.Input(pb);
                    retval = frpe;
                    break;
                case PoolEntry.CONSTANT_Methodref: 
                    MethodReferencePoolEntry mrpe = 
                        new MethodReferencePoolEntry();
                    mrpe.Input(pb);
                    retval = mrpe;
                    break;
                case PoolEntry.CONSTANT_InterfaceMethodref: 
                    InterfaceMethodReferencePoolEntry impe = 
                        new InterfaceMethodReferencePoolEntry();
                    impe.Input(pb);
                    retval = impe;
                    break;
                case PoolEntry.CONSTANT_String:
                    StringPoolEntry spe = new StringPoolEntry();
                    spe.Input(pb);
                    retval = spe;
                    break;
                case PoolEntry.CONSTANT_Integer: 
                    IntegerPoolEntry ipe = new IntegerPoolEntry();
                    ipe.Input(pb);
                    retval = ipe;
                    break;
                case PoolEntry.CONSTANT_Float: 
                    FloatPoolEntry fpe = new FloatPoolEntry();
                    fpe.Input(pb);
                    retval = fpe;
                    break;
                case PoolEntry.CONSTANT_Long: 
                    LongPoolEntry lpe = new LongPoolEntry();
                    lpe.Input(pb);
                    retval = lpe;
                    break;
                case PoolEntry.CONSTANT_Double: 
                    DoublePoolEntry dpe = new DoublePoolEntry();
                    dpe.Input(pb);
                    retval = dpe;
                    break;
                case PoolEntry.CONSTANT_NameAndType: 
                    NameAndTypePoolEntry ntpe = new NameAndTypePoolEntry();
                    ntpe.Input(pb);
                    retval = ntpe;
                    break;
                case PoolEntry.CONSTANT_Utf8:
                    UTF8PoolEntry upe = new UTF8PoolEntry();
                    upe.Input(pb);
                    retval = upe;
                    break;
                case PoolEntry.CONSTANT_MethodHandle:
                    // The three following constants are object types
                    // that are new to the Java7 release.
                    MethodHandlePoolEntry mhpe = new MethodHandlePoolEntry();
                    mhpe.Input(pb);
                    retval = mhpe;
                    break;
                case PoolEntry.CONSTANT_MethodType:
                    MethodTypePoolEntry mtpe = new MethodTypePoolEntry();
                    mtpe.Input(pb);
                    retval = mtpe;
                    break;
                case PoolEntry.CONSTANT_InvokeDynamic:
                    InvokeDynamicPoolEntry idpe = new InvokeDynamicPoolEntry();
                    idpe.Input(pb);
                    retval = idpe;
                    break;
                case PoolEntry.CONSTANT_Module:
                    // Java9 or so adds the module and package information
                    ModulePoolEntry mpe = new ModulePoolEntry();
                    mpe.Input(pb);
                    retval = mpe;
                    break;
                case PoolEntry.CONSTANT_Package:
                    PackagePoolEntry ppe = new PackagePoolEntry();
                    ppe.Input(pb);
                    retval = ppe;
                    break;
                case PoolEntry.CONSTANT_Dynamic:
                    // Java11 or so adds the new Dynamic constant support
                    DynamicPoolEntry dne = new DynamicPoolEntry();
                    dne.Input(pb);
                    retval = dne;
                    break;
                default:
                    throw new ByteBagException(
                        "Unsupported constant type tag: " + tag.ToString());
            }
            return retval;
        }

        /// <summary>
        /// Translate a given tag to an alias if available.
        /// Otherwise, return the tag given.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        private string BaseTranslateAlias(string tag)
        {
            // TryGetValue sets the out value to null when the key is missing. The null check below
            // puts the original tag back in that case.
            string retval = tag;

            if (aliasTable != null)
            {
                aliasTable.TryGetValue(tag, out retval);
                if (retval == null)
                {
                    retval = tag;
                }
            }

            return retval;
        }


        /// <summary>
        /// Defines whether a particular access bit on the given access
        /// mask or not. If the flag is true, it is defined. The flags that
        /// are set are controlled by the ModifierConstants enumeration.
        /// </summary>
        /// <param name="flag"></param>
        /// <param name="mc"></param>
        private void DefineAccess(bool flag, ModifierConstants mc)
        {
            if (flag)
            {
                this.Access = EnumHelper.SetFlag(Access,
                    mc);
            }
            else
            {
                this.Access = EnumHelper.ClearFlag(Access,
                    mc);
            }
        }

        /// <summary>
        /// Returns true if the given modifiers has the flag 
        /// given. If it does not, false is returned.
        /// </summary>
        /// <param name="mc"></param>
        /// <returns></returns>
        private bool FindAccess(ModifierConstants mc)
        {
            return Access.HasFlag(mc);
        }

        /// <summary>
        /// Set up an emulation.
        /// </summary>
        /// <param name="emuIn"></param>
        private void SetEmulation(string emuIn)
        {
            string emu = null;
            int index = -1;

            if (emuIn == null)
            {
                throw new ArgumentNullException("Emulation value cannot be null.");
            }

            // The input is made upper case and its spaces are removed. For example, "se 11"
            // becomes "SE11".
            emu = emuIn.ToUpper().Replace(" ", "");

            // Check for situations where the given emulation is given
            // as an SEx.y.z release since those are valid. IF it is then
            // chop off the longest prefix to get the valid prefix for
            // both the major and minor emulation maps.
            index = emu.LastIndexOf('.');
            // An SE form with a dot is cut back at its last dot. For example, "SE11.0" becomes
            // "SE11". Forms starting with "1." are left as they are.
            if(emu.StartsWith("SE") && index > -1)
            {
                emu = emu.Substring(0, index);
            }

            int majorVal = 0;
            int minorVal = 0;

            // Both maps must contain the key, otherwise the current version stays unchanged and an
            // exception is thrown.
            if (emuMajorMap.TryGetValue(emu, out majorVal) && emuMinorMap.TryGetValue(emu, out minorVal))
            {
                this.MajorVersion = (ushort)majorVal;
                this.MinorVersion = (ushort)minorVal;
            }
            else
            {
                throw new ArgumentException("Invalid emulation level passed: " + emu);
            }
        }

        /// <summary>
        /// Return the emulation related to the generated class file's
        /// major/minor version numbers. The version numbers are always
        /// adjsuted to an acceptable level even if the value set as
        /// the emulation property is not valid. That means even an
        /// invalid Emulation value setting will be overridden to
        /// the jdk 1.1 version.
        /// </summary>
        /// <returns></returns>
        private string GetEmulation()
        {
            string retval;
            ushort majorv = this.MajorVersion;
            emuReverseMap.TryGetValue(majorv, out retval);
            // An unknown major version is reset to 45.3, so reading Emulation can change the
            // version numbers.
            if (retval == null)
            {
                retval = "1.1";
                this.MajorVersion = 45;
                this.MinorVersion = 3;
            }
            return retval;
        }

        /// <summary>
        /// Set up a class to be deprecated. This cannot be undone.
        /// </summary>
        /// <param name="flag"></param>
        /// <exception cref="NotImplementedException"></exception>
        private void SetDeprecated(bool flag)
        {
            DeprecatedAttributeInfo dai = null;
            if (flag)
            {
                if (!GetDeprecated())
                {
                    dai = CreateDeprecatedAttribute();
                    AddAttribute(dai);
                }
            }
            else
            {
                // Clearing the flag once the Deprecated attribute exists throws. Clearing it on a
                // class that is not deprecated does nothing.
                if (GetDeprecated())
                {
                    throw new NotImplementedException(
                        "Currently the Deprecated attribute is a write" +
                        " once attribute in the low level API.");
                }
            }
        }

        /// <summary>
        /// Return if the class is deprecated based on the
        /// DeprecatedAttribute being found.
        /// </summary>
        /// <returns></returns>
        private bool GetDeprecated()
        {
            bool retval = false;
            AttributeInfo [] ail = Attributes;
            int i = 0;
            for (i = 0; i < ail.Length; i++)
            {
                if (ail[i] is DeprecatedAttributeInfo)
                {
                    retval = true;
                    break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Create the source file attribute if one doesn't already
        /// exist when we're setting or replace the value if it
        /// does exist.
        /// </summary>
        /// <param name="sourceFilename"></param>
        private void SetSourceFilename(string sourceFilename)
        {
            SourceFileAttributeInfo sfai = null;
            if(sourceFilename == null)
            {
                return;
            }
            // Any earlier SourceFile attribute is removed first, so the class keeps only one. A
            // null name leaves the current attribute unchanged.
            RemoveAttributeByName("SourceFile");
            sfai = CreateSourceFileAttribute(
                sourceFilename);
            AddAttribute(sfai);
        }

        /// <summary>
        /// Find and obtain the source file attribute name and
        /// return it in FQ form.
        /// </summary>
        /// <returns></returns>
        private string GetSourceFilename()
        {
            AttributeInfo [] ail = Attributes;
            string sourceName = null;
            int i = 0;
            SourceFileAttributeInfo sfai = null;
            
            // If there are several SourceFile attributes, the last one wins.
            for (i = 0; i < ail.Length; i++)
            {
                if (ail[i] is SourceFileAttributeInfo)
                {
                    sfai = (SourceFileAttributeInfo)ail[i];
                    sourceName = GetUtfConstantsValue(
                        sfai.ValueIndex);
                }
            }
            return sourceName;
        }

        /// <summary>
        /// Create the source debug extension attribute if one doesn't already
        /// exist when we're setting or replace the value if it
        /// does exist.
        /// </summary>
        /// <param name="sourceFilename"></param>
        private void SetSourceDebugExtension(byte [] debugExtension)
        {
            SourceDebugExtensionAttributeInfo sdeai = null;
            if(debugExtension == null)
            {
                return;
            }
            RemoveAttributeByName("SourceDebugExtension");
            sdeai = CreateSourceDebugExtensionAttribute(
                debugExtension);
            AddAttribute(sdeai);
        }
        

        /// <summary>
        /// Find and obtain the source debug extension dta
        /// </summary>
        /// <returns></returns>
        private byte [] GetSourceDebugExtension()
        {
            AttributeInfo [] ail = Attributes;
            byte [] debugExtension = null;
            int i = 0;
            
            for (i = 0; i < ail.Length; i++)
            {
                if (ail[i] is SourceDebugExtensionAttributeInfo)
                {
                    debugExtension = ((SourceDebugExtensionAttributeInfo)
                        ail[i]).Data;
                }
            }
            return debugExtension;
        }

        /// <summary>
        /// Add a signature attribute holding the given generic signature.
        /// </summary>
        /// <param name="gsig"></param>
        private void SetSignature(string gsig)
        {
            SignatureAttributeInfo sai = null;
            if (gsig == null)
            {
                return;
            }
            // Any earlier Signature attribute is removed first, so the class keeps only one.
            RemoveAttributeByName("Signature");
            sai = CreateSignatureAttribute(gsig);
            AddAttribute(sai);
        }

        /// <summary>
        /// Find and obtain the signature attribute name 
        /// and return it in FQ form.
        /// </summary>
        /// <returns></returns>
        private string GetSignature()
        {
            AttributeInfo [] ail = Attributes;
            string valueName = null;
            int i = 0;
            SignatureAttributeInfo sai = null;
            
            for (i = 0; i < ail.Length; i++)
            {
                if (ail[i] is SignatureAttributeInfo)
                {
                    sai = (SignatureAttributeInfo)ail[i];
                    valueName = GetUtfConstantsValue(
                        sai.ValueIndex);
                }
            }
            return valueName;
        }

        /// <summary>
        /// Resolves the signature attribute of the given holder
        /// and stores its value in the holder's Signature property.
        /// </summary>
        /// <param name="sigholder"></param>
        internal void ResolveSignature(SignatureHolder sigholder)
        {
            string gsig = null;
            int i = 0;
            SignatureAttributeInfo sai = null;
            AttributeInfo [] ais = sigholder.Attributes;
            // With several Signature attributes, the holder ends up with the last one. With none,
            // its Signature is left unchanged.
            for (i = 0; i < ais.Length; i++)
            {
                if (ais[i] is SignatureAttributeInfo)
                {
                    sai = (SignatureAttributeInfo)ais[i];
                    gsig = GetUtfConstantsValue(sai.ValueIndex);
                    sigholder.Signature = gsig;
                }
            }
        }

        /// <summary>
        /// Matches the line number table entries of the method's code
        /// attribute with its opcodes and sets their line numbers.
        /// </summary>
        /// <param name="me"></param>
        internal void ResolveDebugLineNumbers(MethodEditor me)
        {
            if (me.CodeAttribute != null)
            {
                CodeAttributeInfo cai = me.CodeAttribute;
                List<Opcode> opcodes = cai.Opcodes;

                AttributeInfo tmpAttribute = 
                    cai.FindAttribute("LineNumberTable");
                LineNumberTableAttributeInfo lnInfo = null;
                if (tmpAttribute != null)
                {
                    lnInfo = tmpAttribute as LineNumberTableAttributeInfo;
                    if (lnInfo != null)
                    {
                        // Go through the entries to match them up with an
                        // actual opcode if necessary.
                        foreach (LineNumberTableEntry entr in lnInfo.Entries)
                        {
                            // Each line entry goes to the first opcode whose PC matches its start
                            // PC. Entries with no matching PC are skipped.
                            foreach (Opcode op in opcodes)
                            {
                                if (entr.StartPc == op.PC)
                                {
                                    op.LineNumber = entr.LineNumber;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the name of the annotations attribute to the pool and
        /// populates the pool entries for each of the given entries.
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="entries"></param>
        private void PopulateBaseAnnotationAttributeInfo(BaseAnnotationsAttributeInfo attribute, List<BCEAnnotationEntry> entries)
        {
            UTF8PoolEntry upe = new UTF8PoolEntry();
            upe.Data = attribute.Name;
            attribute.NameIndex = (ushort)AddConstant(upe);
            // The entries list is stored as it is, and each entry has its constants added to the
            // pool.
            attribute.Entries = entries;
            foreach (BCEAnnotationEntry entry in entries)
            {
                PopulateOneAnnotationEntry(entry);
            }
        }

        /// <summary>
        /// Adds the type descriptor and the element value pairs of
        /// an annotation entry to the pool.
        /// </summary>
        /// <param name="entry"></param>
        private void PopulateOneAnnotationEntry(BCEAnnotationEntry entry)
        {
            UTF8PoolEntry upe = new UTF8PoolEntry();
            upe.Data = entry.TypeDescriptor;
            entry.TypeIndex = (ushort)AddConstant(upe);
            foreach (BCEAnnotationEntryElementValuePair pair in entry.Pairs)
            {
                PopulateElementValuePair(pair);
            }
        }

        /// <summary>
        /// Adds the name and the value of an element value pair to the pool.
        /// </summary>
        /// <param name="pair"></param>
        private void PopulateElementValuePair(BCEAnnotationEntryElementValuePair pair)
        {
            UTF8PoolEntry upe = new UTF8PoolEntry();
            upe.Data = pair.Name;
            pair.NameIndex = (ushort)AddConstant(upe);
            PopulateAnnotationValue(pair.Value);
        }

        /// <summary>
        /// Adds the constants of an annotation value to the pool and
        /// records their indices in the value.
        /// </summary>
        /// <param name="avalue"></param>
        /// <exception cref="InvalidOperationException"></exception>
        private void PopulateAnnotationValue(BCEAnnotationValue avalue)
        {
            object value = avalue.Value;
            ConstantAttributeInfo cai = null;
            UTF8PoolEntry upe = null;

            // Annotation values are stored in the pool as follows. Byte, char, short and boolean
            // values become Integer constants. Strings, class descriptors and enum names become
            // UTF8 entries. Nested annotations and arrays are filled in recursively.
            switch (avalue.Tag)
            {
                case BCEAnnotationValueTag.AnnotationTag:
                    PopulateOneAnnotationEntry(avalue.Annotation);
                    break;
                case BCEAnnotationValueTag.ByteTag:
                    if (!(value is sbyte) && !(value is byte))
                    {
                        throw new InvalidOperationException("Expected value type of byte not found for annotation value.");
                    }
                    // A signed byte is widened to int so its sign is kept. For example, -1 is
                    // stored as -1, not 255.
                    if (value is sbyte)
                    {
                        cai = CreateConstantAttribute((int)(sbyte)value);
                        avalue.ConstValueIndex = cai.ValueIndex;
                    }
                    if (value is byte)
                    {
                        cai = CreateConstantAttribute((byte)value);
                        avalue.ConstValueIndex = cai.ValueIndex;
                    }
                    break;
                case BCEAnnotationValueTag.BooleanTag:
                    if (!(value is bool))
                    {
                        throw new InvalidOperationException("Expected value type of bool not found for annotation value.");
                    }
                    cai = CreateConstantAttribute((bool)value);
                    avalue.ConstValueIndex = cai.ValueIndex;
                    break;
                case BCEAnnotationValueTag.CharTag:
                    if (!(value is char))
                    {
                        throw new InvalidOperationException("Expected value type of char not found for annotation value.");
                    }
                    cai = CreateConstantAttribute((char)value);
                    avalue.ConstValueIndex = cai.ValueIndex;
                    break;
                case BCEAnnotationValueTag.ShortTag:
                    if (!(value is short) && !(value is ushort))
                    {
                        throw new InvalidOperationException("Expected value type of ushort not found for annotation value.");
                    }
                    cai = value is ushort ? CreateConstantAttribute((ushort)value) : CreateConstantAttribute((int)(short)value);
                    avalue.ConstValueIndex = cai.ValueIndex;
                    break;
                case BCEAnnotationValueTag.FloatTag:
                    if (!(value is float))
                    {
                        throw new InvalidOperationException("Expected value type of float not found for annotation value.");
                    }
                    cai = CreateConstantAttribute((float)value);
                    avalue.ConstValueIndex = cai.ValueIndex;
                    break;
                case BCEAnnotationValueTag.IntegerTag:
                    if (!(value is int))
                    {
                        throw new InvalidOperationException("Expected value type of int not found for annotation value.");
                    }
                    cai = CreateConstantAttribute((int)value);
                    avalue.ConstValueIndex = cai.ValueIndex;
                    break;
                case BCEAnnotationValueTag.LongTag:
                    if (!(value is long))
                    {
                        throw new InvalidOperationException("Expected value type of long not found for annotation value.");
                    }
                    cai = CreateConstantAttribute((long)value);
                    avalue.ConstValueIndex = cai.ValueIndex;
                    break;
                case BCEAnnotationValueTag.DoubleTag:
                    if (!(value is double))
                    {
                        throw new InvalidOperationException("Expected value type of double not found for annotation value.");
                    }
                    cai = CreateConstantAttribute((double)value);
                    avalue.ConstValueIndex = cai.ValueIndex;
                    break;
                case BCEAnnotationValueTag.StringTag:
                    if (!(value is string))
                    {
                        throw new InvalidOperationException("Expected value type of String not found for annotation value.");
                    }
                    upe = new UTF8PoolEntry();
                    upe.Data = (string)value;
                    avalue.ConstValueIndex = (ushort)AddConstant(upe);
                    break;
                case BCEAnnotationValueTag.ClassTag:
                    if (!(value is JVMClassId))
                    {
                        throw new InvalidOperationException("Expected value type of ClassId not found for annotation value.");
                    }
                    JVMClassId classId = (JVMClassId)value;
                    upe = new UTF8PoolEntry();
                    // A class value is stored as its field descriptor, not as a class constant.
                    upe.Data = classId.AsFieldDescriptor;
                    avalue.ConstValueIndex = (ushort)AddConstant(upe);
                    break;
                case BCEAnnotationValueTag.EnumTag:
                    if (!(value is BCEEnumId))
                    {
                        throw new InvalidOperationException("Expected value type of EnumId not found for annotation value.");
                    }
                    BCEEnumId enumId = (BCEEnumId)value;
                    upe = new UTF8PoolEntry();
                    upe.Data = enumId.ClassId.AsFieldDescriptor;
                    // An enum value needs two UTF8 entries: the type descriptor goes in
                    // TypeNameIndex and the constant name goes in ConstValueIndex.
                    avalue.TypeNameIndex = (ushort)AddConstant(upe);
                    upe = new UTF8PoolEntry();
                    upe.Data = enumId.Name;
                    avalue.ConstValueIndex = (ushort)AddConstant(upe);
                    break;
                case BCEAnnotationValueTag.ArrayTag:
                    foreach (BCEAnnotationValue element in avalue.AnnotationValueArray)
                    {
                        PopulateAnnotationValue(element);
                    }
                    break;
            }
        }

        /// <summary>
        /// Translate the tag directly, or through the alias
        /// table if it appears in the table and return it.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public string TranslateAlias(string tag)
        {
            // Array suffixes are split off before the alias lookup and added back after it. For
            // example, "Foo []" looks up "Foo" and returns alias + "[]".
            int bracketIndex = tag.IndexOf('[');
            string tpart = tag;
            string apart = "";
            string retval = tag;
            if (bracketIndex != -1)
            {
                tpart = tag.Substring(0, bracketIndex).Trim();
                apart = tag.Substring(bracketIndex);
                retval = BaseTranslateAlias(tpart) + apart;
            }
            else
            {
                retval = BaseTranslateAlias(tag);
            }
            return retval;
        }

        /// <summary>
        /// Removes a field from this class file.
        /// </summary>
        /// <param name="field"></param>
        public void RemoveField(FieldEditor field)
        {
            // The removed field's constants stay in the pool.
            fieldsVector.Remove(field);
            fields = new FieldEditor[fieldsVector.Count];
            fieldsVector.CopyTo(fields);
            fieldsCount = (ushort)fields.Length;
        }

        /// <summary>
        /// Removes a method from this class file.
        /// </summary>
        /// <param name="method"></param>
        public void RemoveMethod(MethodEditor method)
        {
            methodsVector.Remove(method);
            methods = new MethodEditor[methodsVector.Count];
            methodsVector.CopyTo(methods);
            methodsCount = (ushort)methods.Length;
        }

        /// <summary>
        /// Adds a field to this class file.
        /// </summary>
        /// <param name="fi"></param>
        public FieldEditor AddField(FieldEditor fi)
        {
            ushort nindex = 0;
            ushort dindex = 0;
            UTF8PoolEntry name = null;
            UTF8PoolEntry dnam = null;
            fi.Parent = this;
            
            // A Signature attribute is added only when the field has a signature and no attribute
            // for it yet, so calling this again does not duplicate it.
            if (!String.IsNullOrEmpty(fi.Signature))
            {
                SignatureAttributeInfo sai = null;
                if (fi.Attributes != null)
                {
                    foreach (AttributeInfo eai in fi.Attributes)
                    {
                        if (eai is SignatureAttributeInfo)
                        {
                            sai = (SignatureAttributeInfo)eai;
                        }
                    }
                }
                if (sai == null)
                {
                    sai = CreateSignatureAttribute(fi.Signature);
                    fi.AddAttribute(sai);
                }
            }

            // Unlike the signature check, a Deprecated attribute is added whenever the flag is
            // set, even if the field already has one.
            if (fi.Deprecated)
            {
                DeprecatedAttributeInfo dai = 
                    CreateDeprecatedAttribute();
                fi.AddAttribute(dai);
            }
            name = new UTF8PoolEntry();
            name.Data = fi.Name;
            dnam = new UTF8PoolEntry();
            dnam.Data = fi.Descriptor;
            // The field name and descriptor are added through the UTF8 deduplication, so fields
            // that share a descriptor share one pool entry.
            nindex = (ushort)AddSimpleConstant(name);
            dindex = (ushort)AddSimpleConstant(dnam);
            fi.NameIndex = nindex;
            fi.DescriptorIndex = dindex;
            fieldsVector.Add(fi);
            fields = new FieldEditor[fieldsVector.Count];
            fieldsVector.CopyTo(fields);
            fieldsCount = (ushort)fields.Length;

            return fi;
        }

        /// <summary>
        /// Adds a field given the field name and the type that
        /// it represents through the BinaryClassEdit apis.
        /// </summary>
        /// <param name="modifiers"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        public FieldEditor AddFieldAsType(int modifiers, string name,
            BCEClass type)
        {
            FieldEditor retval = new FieldEditor();
            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(type);
            AddField(retval);
            // Modifiers are set after the field is added. Nothing in AddField reads the access
            // flags, so the order does not change the result.
            retval.Modifiers = modifiers;
            return retval;
        }

        /// <summary>
        /// Adds a field given the field name and the type that
        /// it represents through the BinaryClassEdit apis.
        /// </summary>
        /// <param name="modifiers"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        public FieldEditor AddFieldAsType(ModifierConstants access, string name,
            BCEClass type)
        {
            FieldEditor retval = new FieldEditor();
            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(type);
            AddField(retval);
            retval.Access = access;
            return retval;
        }

        /// <summary>
        /// Adds a field given the field name and the type that
        /// it represents through the BinaryClassEdit apis. The user
        /// may also specify a signature that may be null.
        /// </summary>
        /// <param name="modifiers"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        public FieldEditor AddFieldAsType(int modifiers, string name, BCEClass type, string signature)
        {
            FieldEditor retval = new FieldEditor();
            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(type);
            retval.Signature = signature;
            AddField(retval);
            retval.Modifiers = modifiers;
            return retval;
        }

        /// <summary>
        /// Adds a field given the field name and the type that
        /// it represents through the BinaryClassEdit apis.
        /// </summary>
        /// <param name="modifiers"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        public FieldEditor AddFieldAsType(ModifierConstants access, string name,
            BCEClass type, string signature)
        {
            FieldEditor retval = new FieldEditor();
            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(type);
            retval.Signature = signature;
            AddField(retval);
            retval.Access = access;
            return retval;
        }

        /// <summary>
        /// Adds a field given the field name and the type that
        /// it represents through the BinaryClassEdit apis.
        /// </summary>
        /// <param name="modifiers"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        public FieldEditor AddFieldAsType(int modifiers, string name, string descriptor)
        {
            FieldEditor retval = new FieldEditor();
            retval.Name = name;
            retval.Descriptor = descriptor;
            AddField(retval);
            retval.Modifiers = modifiers;
            return retval;
        }

        /// <summary>
        /// Adds a field given the field name and the type that
        /// it represents through the BinaryClassEdit apis.
        /// </summary>
        /// <param name="modifiers"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        public FieldEditor AddFieldAsType(ModifierConstants access, string name,
            string descriptor)
        {

            FieldEditor retval = new FieldEditor();
            retval.Name = name;
            retval.Descriptor = descriptor;
            AddField(retval);
            retval.Access = access;
            return retval;
        }

        /// <summary>
        /// Adds a field given the field name and the type that
        /// it represents through the BinaryClassEdit apis. The user
        /// may also specify a signature that may be null.
        /// </summary>
        /// <param name="modifiers"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        public FieldEditor AddFieldAsType(int modifiers, string name, string descriptor, string signature)
        {
            FieldEditor retval = new FieldEditor();
            retval.Name = name;
            retval.Descriptor = descriptor;
            retval.Signature = signature;
            AddField(retval);
            retval.Modifiers = modifiers;
            return retval;
        }

        /// <summary>
        /// Adds a field given the field name and the type that
        /// it represents through the BinaryClassEdit apis.
        /// </summary>
        /// <param name="modifiers"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        public FieldEditor AddFieldAsType(ModifierConstants access, string name,
            string descriptor, string signature)
        {
            FieldEditor retval = new FieldEditor();
            retval.Name = name;
            retval.Descriptor = descriptor;
            retval.Signature = signature;
            AddField(retval);
            retval.Access = access;
            return retval;
        }

        public FieldEditor AddFieldUsingConstant(int modifiers, string name,
            string descriptor, string signature, ClassFileFieldConst fconst)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;
            retval.Name = name;
            retval.Descriptor = descriptor;
            retval.Signature = signature;
            // Only String, Double, Float, Integer and Long carry a ConstantValue attribute. Null
            // and Unknown give a plain field. The casts throw if Data does not hold the type that
            // StorageType names.
            switch (fconst.StorageType)
            {
                case ClassFileFieldConstantStorageType.String:
                    cai = CreateConstantAttribute((string)fconst.Data);
                    retval.AddAttribute(cai);
                    break;
                case ClassFileFieldConstantStorageType.Double:
                    cai = CreateConstantAttribute((double)fconst.Data);
                    retval.AddAttribute(cai);
                    break;
                case ClassFileFieldConstantStorageType.Float:
                    cai = CreateConstantAttribute((float)fconst.Data);
                    retval.AddAttribute(cai);
                    break;
                case ClassFileFieldConstantStorageType.Integer:
                    cai = CreateConstantAttribute((int)fconst.Data);
                    retval.AddAttribute(cai);
                    break;
                case ClassFileFieldConstantStorageType.Long:
                    cai = CreateConstantAttribute((long)fconst.Data);
                    retval.AddAttribute(cai);
                    break;
                case ClassFileFieldConstantStorageType.Null:
                    break;
                case ClassFileFieldConstantStorageType.Unknown:
                    break;
            }
            AddField(retval);
            retval.Modifiers = modifiers;
            return retval;

        }

        public FieldEditor AddFieldUsingConstant(ModifierConstants access, string name,
            string descriptor, string signature, ClassFileFieldConst fconst)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;
            retval.Name = name;
            retval.Descriptor = descriptor;
            retval.Signature = signature;
            switch (fconst.StorageType)
            {
                case ClassFileFieldConstantStorageType.String:
                    cai = CreateConstantAttribute((string)fconst.Data);
                    retval.AddAttribute(cai);
                    break;
                case ClassFileFieldConstantStorageType.Double:
                    cai = CreateConstantAttribute((double)fconst.Data);
                    retval.AddAttribute(cai);
                    break;
                case ClassFileFieldConstantStorageType.Float:
                    cai = CreateConstantAttribute((float)fconst.Data);
                    retval.AddAttribute(cai);
                    break;
                case ClassFileFieldConstantStorageType.Integer:
                    cai = CreateConstantAttribute((int)fconst.Data);
                    retval.AddAttribute(cai);
                    break;
                case ClassFileFieldConstantStorageType.Long:
                    cai = CreateConstantAttribute((long)fconst.Data);
                    retval.AddAttribute(cai);
                    break;
                case ClassFileFieldConstantStorageType.Null:
                    break;
                case ClassFileFieldConstantStorageType.Unknown:
                    break;
            }
            AddField(retval);
            retval.Access = access;
            return retval;

        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(int modifiers, string name, string value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            // The descriptor comes from the value's type, and the value itself becomes a
            // ConstantValue attribute.
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Modifiers = modifiers;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(ModifierConstants access, string name, string value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Access = access;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(int modifiers, string name, bool value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Modifiers = modifiers;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(ModifierConstants access, string name, bool value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Access = access;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(int modifiers, string name, char value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Modifiers = modifiers;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(ModifierConstants access, string name, char value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Access = access;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(int modifiers, string name, ushort value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Modifiers = modifiers;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(ModifierConstants access, string name, ushort value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Access = access;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(int modifiers, string name, byte value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Modifiers = modifiers;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(ModifierConstants access, string name, byte value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Access = access;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(int modifiers, string name, int value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Modifiers = modifiers;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(ModifierConstants access, string name, int value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Access = access;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(int modifiers, string name, long value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Modifiers = modifiers;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(ModifierConstants access, string name, long value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Access = access;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(int modifiers, string name, double value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Modifiers = modifiers;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(ModifierConstants access, string name, double value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Access = access;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(int modifiers, string name, float value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Modifiers = modifiers;
            return retval;
        }

        /// <summary>
        /// Adds a field that is a string constant to the class. This field
        /// is initialized by the static initializer (&lt;clinit&gt;).
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public FieldEditor AddField(ModifierConstants access, string name, float value)
        {
            FieldEditor retval = new FieldEditor();
            ConstantAttributeInfo cai = null;

            retval.Name = name;
            retval.Descriptor = DescriptorUtilities.Generate(value);
            cai = CreateConstantAttribute(value);
            retval.AddAttribute(cai);
            AddField(retval);
            retval.Access = access;
            return retval;
        }

        /// <summary>
        /// Adds a method to this class file.
        /// </summary>
        /// <param name="mi"></param>
        public void AddMethod(MethodEditor mi)
        {
            ushort nindex = 0;
            ushort dindex = 0;
            UTF8PoolEntry name = new UTF8PoolEntry();
            CodeAttributeInfo cai = null;
            ExceptionsAttributeInfo eai = null;
            UTF8PoolEntry dnam = new UTF8PoolEntry();
            mi.Parent = this;

            if (!String.IsNullOrEmpty(mi.Signature))
            {
                SignatureAttributeInfo sai = null;
                if (mi.Attributes != null)
                {
                    foreach (AttributeInfo eai2 in mi.Attributes)
                    {
                        if (eai2 is SignatureAttributeInfo)
                        {
                            sai = (SignatureAttributeInfo)eai2;
                        }
                    }
                }
                if (sai == null)
                {
                    sai = CreateSignatureAttribute(mi.Signature);
                    mi.AddAttribute(sai);
                }
            }

            if (mi.Deprecated)
            {
                DeprecatedAttributeInfo dai = 
                    CreateDeprecatedAttribute();
                mi.AddAttribute(dai);
            }
            name.Data = mi.Name;
            dnam.Data = mi.Descriptor;
            nindex = (ushort)AddSimpleConstant(name);
            dindex = (ushort)AddSimpleConstant(dnam);
            mi.NameIndex = nindex;
            mi.DescriptorIndex = dindex;
            methodsVector.Add(mi);
            methods = new MethodEditor[methodsVector.Count];
            methodsVector.CopyTo(methods);
            methodsCount = (ushort)methods.Length;

            // For every method that isn't native or
            // abstract there has to be a code attribute 
            // in it.
            if (!mi.HasCodeAttribute && !mi.Native && !mi.Abstract)
            {
                cai = CreateCodeAttribute(mi.LocalVarCount, mi.StackSize);
                mi.AddAttribute(cai);
            }

            // Check to see if the method has a exceptions attribute 
            // to add. If it does, add it.
            if (mi.HasThrownExceptions)
            {
	            eai = CreateExceptionsAttribute(
		            mi.GetThrownExceptions());
	            mi.AddAttribute(eai);
            }
        }

        /// <summary>
        /// Adds a method given the method name, the args and return type of
        /// the method. The default access for a method is public.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="args"></param>
        /// <param name="rettype"></param>
        /// <returns></returns>
        public MethodEditor AddMethod(string name, string[] args, string rettype)
        {
            return AddMethod("public", name, args, rettype);
        }

        /// <summary>
        /// Adds a method given the access, method name, the args and 
        /// return type of the method.
        /// </summary>
        /// <param name="access"></param>
        /// <param name="name"></param>
        /// <param name="args"></param>
        /// <param name="rettype"></param>
        /// <returns></returns>
        public MethodEditor AddMethod(string access, string name, string[] args, string rettype)
        {
            string descriptor = DescriptorUtilities.Decode(args, rettype);
            return AddMethod(access, name, descriptor);
        }

        /// <summary>
        /// Adds a method given the access, method name, the args and 
        /// return type and thrown exceptions of the method.
        /// </summary>
        /// <param name="access"></param>
        /// <param name="name"></param>
        /// <param name="args"></param>
        /// <param name="rettype"></param>
        /// <returns></returns>
        public MethodEditor AddMethod(string access, string name, 
            string[] args, string rettype, string[] thrownExceptions)
        {
            string descriptor = DescriptorUtilities.Decode(args, rettype);
            return AddMethod(access, name, descriptor, thrownExceptions);
        }

        /// <summary>
        /// Adds a method given the access, method name, the args and 
        /// return type and thrown exceptions of the method.
        /// </summary>
        /// <param name="access"></param>
        /// <param name="name"></param>
        /// <param name="args"></param>
        /// <param name="rettype"></param>
        /// <returns></returns>
        public MethodEditor AddMethod(int modifiers, string name, 
            string[] args, string rettype, string[] thrownExceptions)
        {
            string descriptor = DescriptorUtilities.Decode(args, rettype);
            return AddMethod(modifiers, name, descriptor, thrownExceptions);
        }

        /// <summary>
        /// Adds a method without any thrown exceptions
        /// </summary>
        /// <param name="access"></param>
        /// <param name="name"></param>
        /// <param name="descriptor"></param>
        /// <returns></returns>
        public MethodEditor AddMethod(string access, string name, string descriptor)
        {
            return AddMethod(access, name, descriptor, new String[0]);
        }

        /// <summary>
        /// Adds a method without any thrown exceptions
        /// </summary>
        /// <param name="modifiers"></param>
        /// <param name="name"></param>
        /// <param name="descriptor"></param>
        /// <returns></returns>
        public MethodEditor AddMethod(int modifiers, string name, string descriptor)
        {
            return AddMethod(modifiers, name, descriptor, new String[0]);
        }

        /// <summary>
        /// Adds a method given the access, method name, the args and 
        /// return type of the method.
        /// </summary>
        /// <param name="access"></param>
        /// <param name="name"></param>
        /// <param name="descriptor"></param>
        /// <returns></returns>
        public MethodEditor AddMethod(string access, string name, 
            string descriptor, string [] thrownExceptions)
        {
            MethodEditor mi = new MethodEditor();
            mi.SetAccessFlags(access);
            mi.Name = name;
            mi.Descriptor = descriptor;
            mi.SetThrownExceptions(thrownExceptions);
            AddMethod(mi);
            return mi;
        }

        /// <summary>
        /// Adds a method given the access, method name, the args and 
        /// return type and thrown exceptions of the method.
        /// </summary>
        /// <param name="access"></param>
        /// <param name="name"></param>
        /// <param name="args"></param>
        /// <param name="rettype"></param>
        /// <returns></returns>
        public MethodEditor AddMethod(int modifiers, string name, 
            string descriptor, string [] thrownExceptions)
        {
            MethodEditor mi = new MethodEditor();
            mi.Modifiers = modifiers;
            mi.Name = name;
            mi.Descriptor = descriptor;
            mi.SetThrownExceptions(thrownExceptions);
            AddMethod(mi);
            return mi;
        }

        /// <summary>
        /// Add a default constructor.
        /// </summary>
        public MethodEditor AddConstructor()
        {
            MethodEditor mi = new MethodEditor();
            CodeAttributeInfo cai = null;
            byte [] codeArray = null;
            MethodReferencePoolEntry pe = new MethodReferencePoolEntry();
	        ushort supIndex = 0;
            PrimitiveBag pb = new PrimitiveBag();

            // Construct the code array.
            pe.ClassName = "SUPER";
            pe.Name = "<init>";
            pe.Type = "()V";
            supIndex = (ushort)AddConstant(pe);
		   
            // The code is aload_0 (0x2A), invokespecial (0xB7) with a two-byte pool index, and
            // return (0xB1). In all that is 4 bytes of code that call the no-argument super
            // constructor.
            pb.Put((byte)0x2A);
            pb.Put((byte)0xB7);
            pb.PutUnsignedShort(supIndex);
            pb.Put((byte)0xB1);
		    codeArray = pb.Bytes;

            mi.Name = "<init>";
            mi.Descriptor = "()V";
            // The default limits of 100 locals and 500 stack are used here, which is far more than
            // this code needs.
            cai = CreateCodeAttribute(codeArray);
            mi.AddAttribute(cai);
            mi.LocalVarCount = cai.MaxLocals;
            mi.StackSize = cai.MaxStack;
            AddMethod(mi);
            return mi;

        }

        /// <summary>
        /// Returns the 1-based index of the UTF8 pool entry, if any,
        /// that has a value equal to the one given.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ushort IndexOfUtfConstant(string value)
        {
            int i = 0;
            ushort retval = 0;
            PoolEntry cte = null;
            UTF8PoolEntry utfe = null;
            // This is a linear scan, and the lowest matching index wins. It returns 0 when nothing
            // matches, and 0 is never a valid pool index.
            for (i = 0; i < constantPool.Length; i++)
            {
                cte = constantPool[i];
                if (cte is UTF8PoolEntry)
                {
                    utfe = (UTF8PoolEntry)cte;
                    if (value.Equals(utfe.Data))
                    {
                        retval = (ushort)(i + 1);
                        break;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Returns the 1-based index of the Class pool entry, if any,
        /// that has a value equal to the one given.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ushort IndexOfClassConstant(string value)
        {
            int i = 0;
            ushort retval = 0;
            PoolEntry cte = null;
            // Class entries are matched by the index of their UTF8 name.
            ushort tmpIndex = IndexOfUtfConstant(value);
            for (i = 0; i < constantPool.Length; i++)
            {
                cte = constantPool[i];
                if ((cte is ClassPoolEntry) &&
                    ((ClassPoolEntry)cte).NameIndex == tmpIndex)
                {
                    retval = (ushort)(i + 1);
                    break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Renames packages given a map of strings
        /// (key=old packagename;value=new packagename).
        /// </summary>
        /// <param name="map"></param>
        public void Repackage(Dictionary<string, string> map)
        {
            int i = 0;
            PoolEntry tmppe = null;
            ClassPoolEntry tmpcpe = null;
            string trans = null;
            string pkgName = null;
            string thisClassName = null;
            string superClassName = null;

            // The order matters. Signature attributes and the descriptors named by annotations, those
            // of record components too, are renamed first, once each, while their UTF8 entries still
            // hold the old names. Class entries are renamed and committed next, then fields and
            // methods with their local variables, and then the NameAndType and MethodType entries, so
            // their descriptors pick up the new package names. The cached class names are refreshed
            // last.
            HashSet<ushort> signatures = new HashSet<ushort>();
            foreach (AttributeHolder holder in fields.Cast<AttributeHolder>().Concat(methods).Append(this).Concat(methods.Select(m => m.CodeAttribute).Where(c => c != null))
                .Concat((Attributes ?? new AttributeInfo[0]).OfType<RecordAttributeInfo>().SelectMany(r => r.Entries)))
            {
                foreach (AttributeInfo ai in holder.Attributes ?? new AttributeInfo[0])
                {
                    IEnumerable<ushort> names = ai switch
                    {
                        SignatureAttributeInfo sai => new[] { sai.ValueIndex },
                        BaseAnnotationsAttributeInfo bai => bai.Entries.SelectMany(e => AnnotationDescriptors(e)),
                        BaseTypeAnnotationsAttributeInfo btai => btai.Entries.SelectMany(e => AnnotationDescriptors(e)),
                        AnnotationDefaultAttributeInfo adai => AnnotationDescriptors(adai.DefaultValue),
                        _ => new ushort[0]
                    };
                    foreach (ushort index in names.Where(signatures.Add))
                    {
                        ((UTF8PoolEntry)GetConstant(index)).Data = RepackageSignature(GetUtfConstantsValue(index), map);
                    }
                }
            }
            for (i = 0; i < constantPool.Length; i++)
            {
                tmppe = constantPool[i];
                if (tmppe is ClassPoolEntry)
                {
                    tmpcpe = (ClassPoolEntry)tmppe;
                    pkgName = tmpcpe.PackageName;
                    map.TryGetValue(pkgName, out trans);
                    if (trans != null)
                    {
                        tmpcpe.PackageName = trans;
                        tmpcpe.Commit(constantPool);
                    }
                }
            }
            for (i = 0; i < fields.Length; i++)
            {
                FieldEditor field = fields[i];
                field.Repackage(map);
                field.Commit(constantPool);
            }
            for (i = 0; i < methods.Length; i++)
            {
                MethodEditor method = methods[i];
                method.Repackage(map);
                method.Commit(constantPool);
                foreach (LocalVariableTableEntry lv in method.CodeAttribute?.Locals ?? new List<LocalVariableTableEntry>())
                {
                    lv.Descriptor = RepackageSignature(lv.Descriptor, map);
                    lv.Signature = RepackageSignature(lv.Signature, map);
                    if (lv.DescriptorIndex != 0) ((UTF8PoolEntry)GetConstant(lv.DescriptorIndex)).Data = lv.Descriptor;
                    if (lv.SignatureIndex != 0) ((UTF8PoolEntry)GetConstant(lv.SignatureIndex)).Data = lv.Signature;
                }
            }
            for (i = 0; i < constantPool.Length; i++)
            {
                tmppe = constantPool[i];
                if (tmppe is NameAndTypePoolEntry)
                {
                    NameAndTypePoolEntry ntpe = (NameAndTypePoolEntry)tmppe;
                    if (ntpe.Type.StartsWith("("))
                    {
                        ClassFileMethodDescriptor cfmd = new ClassFileMethodDescriptor(ntpe.Type);
                        cfmd.Repackage(map);
                        ntpe.Type = cfmd.ToString();
                    }
                    else
                    {
                        ClassFileFieldDescriptor cffd = new ClassFileFieldDescriptor(ntpe.Type);
                        cffd.Repackage(map);
                        ntpe.Type = cffd.ToString();
                    }
                    ntpe.Commit(constantPool);
                }
                else if (tmppe is MethodTypePoolEntry mtpe)
                {
                    mtpe.Descriptor = RepackageSignature(mtpe.Descriptor, map);
                    ((UTF8PoolEntry)constantPool[mtpe.DescriptorIndex - 1]).Data = mtpe.Descriptor;
                }
            }
            thisClassName = GetClassConstantsValue(thisClass);
            className = BCEUtils.ExternalClassName(thisClassName);
            superClassName = GetClassConstantsValue(superClass);
            this.superClassName = BCEUtils.ExternalClassName(superClassName);
        }

        /// <summary>
        /// The UTF8 indices of the descriptors an annotation names: its type, and the enum types,
        /// classes and nested annotations of its values, arrays included.
        /// </summary>
        private static IEnumerable<ushort> AnnotationDescriptors(BCEAnnotationEntry entry)
        {
            return entry.Pairs.SelectMany(p => AnnotationDescriptors(p.Value)).Prepend(entry.TypeIndex);
        }

        private static IEnumerable<ushort> AnnotationDescriptors(BCEAnnotationValue value)
        {
            return value.TagChar switch
            {
                'e' => new[] { value.TypeNameIndex },
                'c' => new[] { value.ConstValueIndex },
                '@' => AnnotationDescriptors(value.Annotation),
                '[' => value.AnnotationValueArray.SelectMany(v => AnnotationDescriptors(v)),
                _ => new ushort[0]
            };
        }

        /// <summary>
        /// Renames the package of every class a descriptor or signature names, such as the
        /// a/Helper of "Ljava/util/List<La/Helper;>;". A null stays null.
        /// </summary>
        private static string RepackageSignature(string sig, Dictionary<string, string> map)
        {
            return sig == null ? null : Regex.Replace(sig, "L([^;<>.:]+)/([^;<>.:/]+)(?=[;<.])", m =>
                map.TryGetValue(m.Groups[1].Value.Replace('/', '.'), out string to) ? "L" + to.Replace('.', '/') + "/" + m.Groups[2].Value : m.Value);
        }

        public void GenerateClassGet()
        {
            string[] args = { "java.lang.String" };
            // This adds the static class$(String) helper. It returns Class.forName(name), and any
            // exception in that range is turned into a NoClassDefFoundError with the original as
            // its cause.
            MethodEditor mi = AddMethod("static", "class$", args, "java.lang.Class");
            AssemblyTool tool = new AssemblyTool(this, mi);

            string startLabel = "class_acs_starting";
            string endLabel = "class_acs_ending";
            string handlerLabel = "class_acs_handler";
            string refClass = "java.lang.NoClassDefFoundError";

            UsingClassGet = true;

            // Local 0 is the name argument and local 1 holds the caught exception. The stack never
            // holds more than two values at once (the new error and its duplicate).
            mi.LocalVarCount = 2;
            mi.StackSize = 2;

            tool.PointLabel(startLabel);
            tool.Aload(0);
            tool.Invokestatic("java.lang.Class", "forName", "(Ljava/lang/String;)Ljava/lang/Class;");
            tool.PointLabel(endLabel);
            tool.Return();
            tool.PointLabel(handlerLabel);
            tool.Astore(1);
            tool.New(refClass);
            tool.Dup();
            tool.Invokespecial(refClass,  "<init>",  "()V");
            tool.Aload(1);
            tool.Invokevirtual(refClass, "initCause", "(Ljava/lang/Throwable;)Ljava/lang/Throwable;");
            tool.Athrow();
            // The exception range runs from the start label to the end label. The return falls
            // outside the range, and control goes to the handler.
            tool.AddExceptionEntry(startLabel, endLabel, handlerLabel, "any");
        }

        #region Properties

        /// <summary>
        /// Returns the overall name of the class. This corresponds
        /// the the FQ name with '.'.
        /// </summary>
        public string Name
        {
            get
            {
                return ClassName;
            }
            set
            {
                ClassName = value;
            }
        }

        /// <summary>
        /// Returns the source file, as reported by the class file,
        /// back to a FQ source file name with '.'.
        /// </summary>
        public string SourceFilename
        {
            get
            {
                return GetSourceFilename();
            }
            set
            {
                SetSourceFilename(value);
            }
        }

        /// <summary>
        /// Returns the source debug extension attribute data
        /// which can contain SourceDebugExtension(SMAP) info
        /// for other languages compiled to the JVM
        /// </summary>
        public byte[] SourceDebugExtension
        {
            get
            {
                return GetSourceDebugExtension();
            }
            set
            {
                SetSourceDebugExtension(value);
            }
        }


        /// <summary>
        /// Returns the generic signature that may be attached to the classfile.
        /// </summary>
        public string Signature
        {
            get
            {
                return GetSignature();
            }
            set
            {
                SetSignature(value);
            }
        }

        /// <summary>
        /// Returns the qualified name of the class with
        /// the '.' separators. Note: The getter for this
        /// method may return a null value if a value has not
        /// been set to it.
        /// </summary>
        public string ClassName
        {
            get
            {
                return className;
            }
            set
            {
                ClassPoolEntry cpe = new ClassPoolEntry();
                string cn = TranslateAlias(value);
                // On the first assignment the class constant is created and its index becomes
                // thisClass, and a SourceFile attribute is added from the simple name and
                // sourceExt. Later assignments point the class constant at a UTF8 name of its own.
                if (className != null)
                {
                    SetClassConstantsValue(thisClass, cn);
                    className = cn;
                }
                else
                {
                    className = cn;
                    cpe.ClassName = cn;
                    thisClass = (ushort)AddConstant(cpe);
                    SetSourceFilename(
                        BCEUtils.FindSimpleClassName(cn) +
                            this.sourceExt);
                }
            }
        }

        /// <summary>
        /// Sets and Returns the name of the super class. All classes
        /// have a super class, at minimum, java.lang.Object. Note: The 
        /// getter for this method may return a null value if a value 
        /// has not been set to it.
        /// </summary>
        public string SuperClassName
        {
            get
            {
                return superClassName;
            }
            set
            {
                ClassPoolEntry cpe = new ClassPoolEntry();
                string cn = TranslateAlias(value);
                // Works like ClassName: the first call adds the class constant, and later calls
                // point it at a UTF8 name of its own.
                if (superClassName != null)
                {
                    SetClassConstantsValue(superClass, cn);
                    superClassName = cn;
                }
                else
                {
                    superClassName = cn;
                    cpe.ClassName = cn;
                    superClass = (ushort)AddConstant(cpe);
                }
            }
        }

        /// <summary>
        /// Set the major version number to this value for
        /// special cases of changing the version number. The
        /// JDK version number is: 
        /// ej. 45 is JDK 1.1,  45.3 is JDK 1.1, 
        /// ej. 45 is JDK 1.1,  46.0 is JDK 1.2, 
        /// ej. 45 is JDK 1.1,  47.0 is JDK 1.3
        /// ej. 45 is JDK 1.1,  48.0 is JDK 1.4
        /// ej. 45 is JDK 1.1,  49.0 is JDK 1.5
        /// Subsequent versions after the 1.1 version are backward compatible.
        /// The minor version number is kept at the same value always.
        /// </summary>
        public ushort MajorVersion
        {
            get
            {
                return majorVersion;
            }
            set
            {
                majorVersion = value;
            }
        }

        /// <summary>
        /// Set the minor version to this value for special
        /// cases of changing the version number.
        /// </summary>
        public ushort MinorVersion
        {
            get
            {
                return minorVersion;
            }
            set
            {
                minorVersion = value;
            }
        }

        /// <summary>
        /// Set to true to generate opcodes which are not normally 
        /// created by default on a class file input.
        /// </summary>
        public bool GenerateOpcodesOnInput
        {
            get;
            set;
        }

        /// <summary>
        /// Source file extension
        /// </summary>
        public string SourceExt
        {
            get
            {
                return sourceExt;
            }
            set
            {
                sourceExt = value;
            }
        }

        /// <summary>
        /// Emulate one version of the JDK or another. The emulation
        /// value controls both the major and minor version numbers
        /// together. It assumes that there is no dependency on
        /// the minor version number.
        /// </summary>
        public string Emulation
        {
            get
            {
                return GetEmulation();
            }
            set
            {
                SetEmulation(value);
            }
        }

        /// <summary>
        /// Make the construct deprecated.
        /// </summary>
        public bool Deprecated
        {
            get
            {
                return GetDeprecated();
            }
            set
            {
                SetDeprecated(value);
            }
        }

        /// <summary>
        /// True if the class is using the class$ method implementation.
        /// </summary>
        public bool UsingClassGet
        {
            get
            {
                return hasClassGet;
            }
            set
            {
                hasClassGet = value;
            }
        }

        /// <summary>
        /// Sets and returns the verbosity of the output of this
        /// class file structure. Used for debugging purposes.
        /// </summary>
        public bool Verbose
        {
            get
            {
                return verbose;
            }
            set
            {
                verbose = value;
            }
        }

        /// <summary>
        /// The name of the file that would be constructed for this class
        /// file. The name is generated based on the FQ class name in the 
        /// ClassName data member of the class. The name is a normal 
        /// language shell file path. Note: The file name returned includes
        /// a ".class" suffix.
        /// </summary>
        public string ClassFilename
        {
            get
            {
                return GetNormalSubpath();
            }
        }

        /// <summary>
        /// Returns the internal class name in FQ form with '/'.
        /// </summary>
        public string InternalClassName
        {
            get 
            {
                if (className == null)
                {
                    return null;
                }
                return BCEUtils.InternalClassName(className);
            }
        }

        /// <summary>
        /// Returns the index into the constant pool of this class.
        /// </summary>
        public ushort ThisClassIndex
        {
            get
            {
                return thisClass;
            }
        }

        #region Class and Entity Access mask bits
        
        /// <summary>
        /// Returns the access flags as a series of bit flags. Set or
        /// reset the access bit flags individually by calling the
        /// corresponding property
        /// </summary>
        public ushort AccessFlags
        {
            get
            {
                return (ushort)this.Access;
            }
            set
            {
                this.Access = (ModifierConstants)value; 
            }
        }

        /// <summary>
        /// True if the access flags say this construct is an abstract
        /// construct. Abstract constructs have no implementation and are
        /// subclassed.
        /// </summary>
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

        /// <summary>
        /// True if the access flags say this construct is final.
        /// </summary>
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

        /// <summary>
        /// True if the access flags say this class is an interface.
        /// Note: Interface has quite a different meaning between
        /// Java the language versus the underlying binary class file
        /// format.
        /// </summary>
        public bool Interface
        {
            get
            {
                return FindAccess(ModifierConstants.INTERFACE);
            }
            set
            {
                DefineAccess(value, ModifierConstants.INTERFACE);
            }
        }

        /// <summary>
        /// True if the access flags say this construct is public. If this
        /// method theis property is set, then the protected or private
        /// flags are cleared.
        /// </summary>
        public bool Public
        {
            get
            {
                return FindAccess(ModifierConstants.PUBLIC);
            }
            set
            {
                DefineAccess(value, ModifierConstants.PUBLIC);
                DefineAccess(false, ModifierConstants.PROTECTED);
                DefineAccess(false, ModifierConstants.PRIVATE);
            }
        }

        /// <summary>
         /// True if the access flags say this construct is protected. If this
        /// method theis property is set, then the public or private
        /// flags are cleared.
        /// </summary>
        public bool Protected
        {
            get
            {
                return FindAccess(ModifierConstants.PROTECTED);
            }
            set
            {
                DefineAccess(value, ModifierConstants.PROTECTED);
                DefineAccess(false, ModifierConstants.PUBLIC);
                DefineAccess(false, ModifierConstants.PRIVATE);
            }
        }

        /// <summary>
        /// True if the access flags say this construct is private. If this
        /// method theis property is set, then the protected or public 
        /// flags are cleared.
        /// </summary>
        public bool Private
        {
            get
            {
                return FindAccess(ModifierConstants.PRIVATE);
            }
            set
            {
                DefineAccess(value, ModifierConstants.PRIVATE);
                DefineAccess(false, ModifierConstants.PROTECTED);
                DefineAccess(false, ModifierConstants.PUBLIC);
            }
        }

        /// <summary>
        /// True if the access flags say this construct is strict.
        /// </summary>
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

        /// <summary>
        /// True if the access flags say this construct is static.
        /// </summary>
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

	    /// <summary>
        /// True if the access flags say this construct is super or
        /// synchronized depending upon the context. Classes set this
        /// flag so they are not themselves tagged as super. Methods
        /// set it to indicate they are synchronized. This property
        /// just manipulates the given flag in whatever context it is
        /// being used.
        /// </summary>
        public bool Super
        {
            get
            {
                return FindAccess(ModifierConstants.SYNCHRONIZED);
            }
            // This flag has the same bit as ACC_SUPER on a class, 0x0020.
            set
            {
                DefineAccess(value, ModifierConstants.SYNCHRONIZED);
            }
        }

        /// <summary>
        /// True if the access flags say this construct is synthetic.
        /// </summary>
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
        /// True if the access flags say this construct is an annotation.
        /// </summary>
        public bool Annotation
        {
            get
            {
                return FindAccess(ModifierConstants.ANNOTATION);
            }
            set
            {
                DefineAccess(value, ModifierConstants.ANNOTATION);
            }
        }

        /// <summary>
        /// True if the access flags say this construct is an enum. Field constants
        /// in the Enum class use this flag among in various methods.
        /// </summary>
        public bool Enum
        {
            get
            {
                return FindAccess(ModifierConstants.ENUM);
            }
            set
            {
                DefineAccess(value, ModifierConstants.ENUM);
            }
        }

        /// <summary>
        /// True if the access flags say this construct is an module. This is used on ClassEditor constructs that emulate
        /// JDK 9.x or greater modules.
        /// </summary>
        public bool Module
        {
            get
            {
                return FindAccess(ModifierConstants.MODULE);
            }
            set
            {
                DefineAccess(value, ModifierConstants.MODULE);
            }
        }
        #endregion

        /// <summary>
        /// Return any translation table set for the Class. Otherwise, return null.
        /// </summary>
        public Dictionary<string, string> AliasTable
        {
            get
            {
                return aliasTable;
            }
            set
            {
                aliasTable = value;
            }
        }

        /// <summary>
        /// Returns the array of strings containing the interface names
        /// the class emulates.
        /// </summary>
        public List<string> Interfaces
        {
            get
            {
                int i = 0;
                string iName = null;
                List<string> retval = new List<string>();
                for (i = 0; i < interfacesCount; i++)
                {
                    iName = GetClassConstantsValue(interfaces[i]);
                    retval.Add(BCEUtils.ExternalClassName(iName));
                }
                return retval;
            }
        }

        public AttributeInfo [] Attributes
        {
            get
            {
                return attributes;
            }
            set
            {
                int i = 0;
                // The vector and the count are rebuilt from the new array.
                attributes = value;
                attributesCount = (ushort)attributes.Length;
                this.attributesVector = new List<AttributeInfo>();
                for (i = 0; i < attributes.Length; i++)
                {
                    attributesVector.Add(attributes[i]);
                }
            }
        }

        /// <summary>
        /// Writes the serialized class out to a bucket.
        /// </summary>
        public byte[] Bytes
        {
            get
            {
                int i = 0;
                PrimitiveBag pb = new PrimitiveBag(65536);

                // If the class name is not set then set the
                // name to an unknown value and use a static
                // count value to give each class with the
                // same name prefix a different value out to
                // the file system.
                if (this.className == null)
                {
                    ClassName = "DynamicClassName" + unknownCount++;
                }

                if (Verbose)
                {
                    Console.WriteLine(
                        "Generating class: " + className);
                }

                // Make sure the fields and methods have their
                // parent set to this class construct.
                if (fields != null)
                {
                    foreach (FieldEditor fe in fields)
                    {
                        fe.Parent = this;
                    }
                }
                if (methods != null)
                {
                    foreach (MethodEditor me in methods)
                    {
                        me.Parent = this;
                    }

                }

                // First assign the exception tables.
                for (i = 0; i < methods.Length; i++)
                {
                    methods[i].PointExceptionTable(this);
                }

                // Second, assign the line number table and local variables.
                for (i = 0; i < methods.Length; i++)
                {
                    methods[i].InitializeLineNumberTable(this);
                    methods[i].InitializeVariablesTables(this);
                    methods[i].InitializeStackMapFrameEntry(this);
                }

                if (Verbose)
                {
                    if (bootstrapList.Count > 0)
                    {
                        Console.WriteLine("Determining the BootstrapMethods table attribute.");
                    }
                }
                // Any earlier BootstrapMethods attribute is removed first, so only one stays,
                // built from the current list.
                if (bootstrapList.Count > 0)
                {
                    RemoveAttributeByName("BootstrapMethods");
                    BootstrapMethodsAttributeInfo bmai = CreateBootstrapMethodsAttributeInfo();
                    this.AddAttribute(bmai);
                }

                pb.PutInt(
                    (int)magic);
                pb.PutUnsignedShort(
                    minorVersion);
                pb.PutUnsignedShort(
                    majorVersion);
                // The count is one more than the number of stored slots. The long and double
                // duplicates are counted here, but each one is written only once below.
                pb.PutUnsignedShort(
                    constantPoolCount);
                if (Verbose)
                {
                    Console.WriteLine("Writing constant pool.");
                }
                for (i = 0; i < constantPool.Length; i++)
                {
                    constantPool[i].Output(pb);
                    // The second slot of a long or double holds the same object again, so it is
                    // skipped here and the entry is not written twice.
                    if (IsDoubleLengthConstant(constantPool[i].Tag))
                    {    
                        i++;
                    }
                }
                if (Verbose)
                {
                    Console.WriteLine("Writing access, this class, superclass and interfaces.");
                }
                pb.PutUnsignedShort(AccessFlags);
                pb.PutUnsignedShort(thisClass);
                pb.PutUnsignedShort(superClass);
                pb.PutUnsignedShort(interfacesCount);
                for (i = 0; i < interfaces.Length; i++)
                {
                    pb.PutUnsignedShort(interfaces[i]);
                }
                if (Verbose)
                {
                    Console.WriteLine("Writing fields.");
                }
                pb.PutUnsignedShort(fieldsCount);
                for (i = 0; i < fields.Length; i++)
                {
                    fields[i].Output(pb);
                }
                if (Verbose)
                {
                    Console.WriteLine("Writing methods.");
                }
                pb.PutUnsignedShort(methodsCount);
                for (i = 0; i < methods.Length; i++)
                {
                    if (Verbose)
                    {
                        Console.WriteLine("Writing Method: " + methods[i].Name);
                    }
                    // Each method is rendered just before it is written. Any pool entries that
                    // rendering adds would come after the pool has already been written.
                    methods[i].Render(this);
                    methods[i].Output(pb);
                }
                if (Verbose)
                {
                    Console.WriteLine("Writing attributes.");
                }
                pb.PutUnsignedShort(attributesCount);
                for (i = 0; i < attributes.Length; i++)
                {
                    attributes[i].Output(pb);
                }

                return pb.Bytes;
            }
        }

        /// <summary>
        /// Convenient access to the access flags via the BCE modifers
        /// </summary>
        public int Modifiers
        {
            get
            {
                // The mask keeps only the 16 bits of the class file access flags. For example,
                // 0x10021 becomes 0x0021.
                return (int)(this.AccessFlags & 0xFFFF);
            }

            set
            {
                this.AccessFlags = (ushort)(value & 0xFFFF);
            }
        }

        /// <summary>
        /// Returns the field vector.
        /// </summary>
        public List<FieldEditor> FieldsVector
        {
            get
            {
                return fieldsVector;
            }
        }

        /// <summary>
        /// Returns the fields array.
        /// </summary>
        public FieldEditor[] Fields
        {
            get
            {
                return fields;
            }
        }

        /// <summary>
        /// Returns the method vector.
        /// </summary>
        public List<MethodEditor> MethodsVector
        {
            get
            {
                return methodsVector;
            }
        }

        /// <summary>
        /// Returns the methods array.
        /// </summary>
        public MethodEditor[] Methods
        {
            get
            {
                return methods;
            }
        }
        #endregion
    }
}
