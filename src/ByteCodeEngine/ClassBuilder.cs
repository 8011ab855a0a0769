using System;
using System.Collections.Generic;
using System.IO;
using RENSAREN.VALMELOR.LookingGlass.Foundation;

namespace RENSAREN.VALMELOR.LookingGlass.ByteCodeEngine;

/// <summary>
/// Builds the content of a Java .class file from a <c>ClassModel</c>. The class model is
/// translated into a <c>ClassEditor</c> which carries the constant pool, fields, methods,
/// byte code and class level attributes. The resulting bytes can be returned, written
/// to a stream or written to a file below a configurable root directory.
/// </summary>
public class ClassBuilder
{
    private ClassModel cm;
    private string emulation;

    private DirectoryInfo root = new DirectoryInfo(".");

    private bool verifyClassExists = true;

    // The last opcode each instruction was written as; a frame finds an unlabelled new here.
    private Dictionary<Instruction, Opcode> emittedOpcodes = new Dictionary<Instruction, Opcode>();

    //
    // Constructor
    //
    public ClassBuilder(ClassModel cm)
    {
        this.cm = cm;
        Debug = false;
        AutomaticStackMapGeneration = cm.AutomaticStackMapGeneration;
        AutomaticStackSize = cm.AutomaticStackSize;
        AutomaticLocals = cm.AutomaticLocals;
    }

    //
    // Used to write the fully resolved byte code file
    // to the disk.
    //
    public void WriteToStream(Stream os)
    {
        // The whole class is built in memory first, so nothing is written if the build throws.
        byte[] buf = Bytes();
        os.Write(buf, 0, buf.Length);
    }

    //
    // Used to write the fully resolved byte code file
    // to the disk.
    //
    public void WriteToFile()
    {
        // Contains the file name taken from
        // the supplied class.
        string name = cm.ClassFilename;

        // Invoke actual write once we have the filename.
        WriteToFile(name);

    }

    /// <summary>
    ///   Used to write the fully resolved byte code file
    ///   to the disk. In this version we only need
    ///   to supply the filename for the file to be
    ///   written.</summary>
    ///
    /// <param name="file"></param>
    public void WriteToFile(FileInfo file)
    {
        FileStream os = null;

        // Confirm that the user supplied root exists and the
        // package directory structure exists so we can write
        // the file.
        EnsurePackageDirectoryValid(file);

        //
        // Open a new file for output.
        //
        os = new FileStream(file.FullName, FileMode.Create);

        // call the stream verison of write out the file.
        // This allows us to write it against for example
        // a Socket stream.
        WriteToStream(os);

        // Close the stream.
        os.Close();
    }

    /// <summary>
    ///  Used to write the fully resolved byte code file
    /// to the disk. In this version we only need
    /// to supply the filename for the file to be
    /// written. The file will be written across
    /// the supplied root.</summary>
    /// 
    /// <param name="file"></param>
    public void WriteToFile(String file)
    {
        EnsureRootValid();

        // Construct the full file path from the supplied
        // root and the file filepath.
        FileInfo filePath = new FileInfo(root.FullName + System.IO.Path.DirectorySeparatorChar + file);
        
        // Invoke actual write once we have the filename.
        WriteToFile(filePath);
    }

    /// <summary>
    ///  The root of the classfile that will be written.
    /// Use this if you need to write the file against
    /// a path other than your current directory.</summary>
    public DirectoryInfo Root
    {
        get { return root; }
        set { root = value; }
    }

    /// <summary>
    ///  Should we verify the class exists if we are using the
    /// class reference for write annotations for fields,
    /// methods, and fields itherwise we are going to use
    /// the descriptor as is.</summary>
    public bool VerifyClassExists
    {
        get { return verifyClassExists; }
        set { verifyClassExists = value; }
    }

    public bool AutomaticStackMapGeneration { get; set; }

    public bool AutomaticStackSize { get; set; }

    public bool AutomaticLocals { get; set; }

    public bool Debug { get; set; }

    // This brings all of our pieces together
    // and produces a class editor for the file
    // model we have built up.
    public ClassEditor ClassEditor
    {
        get
        {
            // Used as a counter
            int index = 0;

            FieldModel fieldModel = null;

            MethodModel methodModel = null;

            System.Collections.Generic.List<FieldModel> fieldModels = cm.Fields;
            System.Collections.Generic.List<MethodModel> methodModels = cm.Methods;
            System.Collections.Generic.List<String> interfaceModels = cm.InterfaceList;

            CodeBlock block = null;
            ClassEditor ce = new ClassEditor();
            // Local copy of the class name
            string className = cm.Name;

            ce.ClassName = cm.ClassName;

            // When the model has no resolver, the editor keeps whatever resolver it has by
            // default.
            // The model's resolver works on ClassId values, while the editor works on internal
            // name strings. The adapter converts both arguments, and a null result passes through
            // as null, not as a name.
            CommonAncestorResolverDelegate modelResolver = cm.CommonAncestorResolver;

            if (modelResolver != null) { 
                ce.CommonAncestorResolver = (leftName, rightName) =>
                {
                    var result = modelResolver(ClassId.FromInternal(leftName), ClassId.FromInternal(rightName));
                    if (result != null) {
                        return result.InternalClassName;
                    }
                    return null;
                };
            }

            ce.Verbose = cm.Verbose;

            // Major and minor version
            ce.MajorVersion = cm.MajorVersion;
            ce.MinorVersion = cm.MinorVersion;

            // Assign the class editor default modifiers
            ce.Modifiers = cm.Modifiers;

            // Assign the source file for the output
            // class.
            ce.SourceFilename = cm.SourceFilename;

            // Assign redundant JSR-45 data, if present.
            if ((cm.SourceDebugExtension != null) && (cm.SourceDebugExtension.Length != 0))
                ce.SourceDebugExtension = cm.SourceDebugExtension;

            // Assign the super class name; a module has none, nor has java.lang.Object, which
            // the class editor reads as "NONE".
            if (!cm.Module && cm.SuperClassName != "NONE")
                ce.SuperClassName = cm.SuperClassName;

            // Copy the deprecated attribute for the
            // class.
            ce.Deprecated = cm.Deprecated;

            //
            // Install any class-level attributes.
            //

            if (!String.IsNullOrEmpty(cm.Signature))
            {
                ce.Signature = cm.Signature;
            }

            // Install annotations on the class
            InstallClassAnnotations(cm, ce);

            // Install type annotations on the class
            InstallClassTypeAnnotations(cm, ce);

            // Install inner class attribute.
            InstallInnerClassReferences(cm, ce);

            // Install enclosing class attribute for anonymous/local classes.
            if (!String.IsNullOrEmpty(cm.EnclosingClassName))
            {
                InstallEnclosingMethodAttribute(cm, ce);
            }

            // Install Record attribute for record classes (JDK 16+)
            if (cm.Record)
            {
                InstallRecordAttribute(cm, ce);
            }

            // Install PermittedSubclasses attribute for sealed classes.
            if (cm.IsSealed)
            {
                InstallPermittedSubclassesAttribute(cm, ce);
            }

            // Install nest attributes (only supported for class file version 55+)
            if (ce.MajorVersion >= 55)
            {
                if (!String.IsNullOrEmpty(cm.NestHost))
                {
                    InstallNestHostAttribute(cm, ce);
                }
                else
                {
                    // Install NestMembers attribute for JDK 11+ nest-based access control; a
                    // class with a nest host is a member and lists no members of its own.
                    InstallNestMembersAttribute(cm, ce);
                }
            }

            // Supplying module info also marks the model itself as a module. The module, package
            // and main class attributes are added in that order.
            if (cm.ModuleInfo != null)
            {
                cm.Module = true;
                InstallModuleAttribute(cm, ce);
                InstallModulePackagesAttribute(cm, ce);
                InstallModuleMainClassAttribute(cm, ce);
            }

            // The emulation setting is applied only when it was set explicitly. Otherwise the
            // editor keeps its own default.
            if (emulation != null)
            {
                ce.Emulation = emulation;
            }

            index = 0;

            // iterate over all interfaces defined and add them to
            // the editor
            for (; index < interfaceModels.Count; index++)
            {
                ce.AddInterface(interfaceModels[index]);
            }

            index = 0;

            // iterate over all fields creating a file model for
            // each description.
            for (; index < fieldModels.Count; index++)
            {
                fieldModel = fieldModels[index];
                EmitField(ce, fieldModel);
            }

            index = 0;

            for (; index < methodModels.Count; index++)
            {
                methodModel = methodModels[index];

                // Make sure methods named as constructors are
                // marked.
                if (!methodModel.Constructor && methodModel.Name.Equals(className))
                {
                    methodModel.Constructor = true;
                }

                // Make sure static initializer methods are properly
                // flagged.
                if (!methodModel.StaticInitializer && methodModel.Name.Equals("<clinit>"))
                {
                    methodModel.StaticInitializer = true;
                }
            }


            //
            // Configure the default constructor if one
            // was not already established.
            //

            if (!cm.HasConstructor && !cm.Interface && !cm.Module)
            {
                // If the class had no constructor when we are not
                // compiling an interface or a module add a default constructor
                methodModel = new MethodModel();
                methodModel.Public = true;
                methodModel.ReturnsTypeDescriptor = "V";
                // The method is named after the class. The check above also uses that name to
                // recognise a constructor.
                methodModel.Name = cm.Name;
                // Build the code block that will invoke the
                // superclasses constructor.
                block = BuildDefaultConstructorBlock();

                // Install the code block into the method.
                methodModel.Block = block;

                methodModel.Constructor = true;
                // AutoAllocate is called after the block is attached, so it can size from the
                // block's contents.
                methodModel.AutoAllocate();

                cm.AddMethod(methodModel);
            }

            //
            // Now with all fields installed our of the way, emit
            // all of the methods we have defined for the class.
            //

            index = 0;

            // iterate over all methods defined and create the methods.
            for (; index < methodModels.Count; index++)
            {
                methodModel = methodModels[index];
                EmitMethod(ce, methodModel);
            }

            return ce;
        }
    }

    /// <summary>
    /// Return the produced file class bytes.
    /// </summary>
    /// <returns></returns>
    public byte[] Bytes()
    {
        return ClassEditor.Bytes;
    }


    //
    /// <summary>
    /// Used to override the emulation settings in the generated class.
    /// </summary>
    public string Emulation
    {
        get { return emulation; }
        set { emulation = value; }
    }
    //
    // Builds the default constructor
    //
    // @method buildDefaultConstructorBlock
    // @return CodeBlock
    private CodeBlock BuildDefaultConstructorBlock()
    {
        // Create a new code block
        CodeBlock block = new CodeBlock();

        // Allocated one item on the stacl for this method
        int allocation = 1;

        // The super class name
        string super = cm.SuperClassName;

        // we always constructor
        string name = "<init>";

        // constructors never return a value
        string descriptor = "()V";

        // An instruction object we reuse inside this method.
        Instruction instr = null;

        // Push the this variable on the stack
        instr = new Instruction(OpcodeValues.ALOAD_0);
        block.AddInstruction(instr);

        // Build the invocation instruction we want to use.
        instr = new Instruction(OpcodeValues.INVOKESPECIAL);

        // Call the super class constructor.
        instr.AddMethodSpecArgument(super, name, descriptor);
        block.AddInstruction(instr);

        // Release the method
        instr = new Instruction(OpcodeValues.RETURN);
        block.AddInstruction(instr);

        // Set the stack size for this block (default constructor who has none)
        block.StackSize = allocation;

        // Return the code block
        return block;
    }

    //
    // Builds the method body definition
    //
    // @param mm The method model we are going to build out
    //
    private void EmitMethod(ClassEditor ce, MethodModel mm)
    {
        MethodEditor me = new MethodEditor();

        // Get the method throwns list
        System.Collections.Generic.List<String> t = mm.Throwns;

        // The editor we will use to construct the message body.
        AssemblyTool tool = new AssemblyTool(ce, me);

        // Reference handler code
        ExceptionHandlerModel handler = null;

        // holds our list of handlers
        System.Collections.Generic.List<ExceptionHandlerModel> handlers = null;

        // Used to store the loop counter for the byte code array
        int index = 0;

        // The number of instructions in the array.
        int count = 0;

        // A temp variable to hold the current instruction as
        // we iterate over the instruction array.
        Instruction instr = null;

        // Copy the JVM safe name into the method elditor
        me.Name = mm.JVMName;

        // Copy the modifiers
        me.Modifiers = mm.Modifiers;

        // Copy the descriptor
        me.Descriptor = mm.Descriptor;

        // Copy the deprecated flag.
        me.Deprecated = mm.Deprecated;

        // Install annotations on the methodx
        InstallMethodAnnotations(mm, ce, me);

        // Install type annotations on the method
        InstallMethodTypeAnnotations(mm, ce, me);

        // Install parameter annotations
        InstallParameterAnnotations(mm, ce, me);

        // Install method parameters info
        InstallMethodParameters(mm, ce, me);

        // Install annotation default for @interface methods
        if (mm.AnnotationDefault != null)
        {
            InstallAnnotationDefault(mm, ce, me);
        }

        // Install method signature if active
        if (mm.MethodSignature != null)
        {
            if (mm.MethodSignature.Active)
            {
                me.Signature = mm.Signature;
            }
        }

        // Setup the method exceptions
        me.SetThrownExceptions(t);

        // At this point method construction is almost complete
        // We can now add the method to the editor.
        ce.AddMethod(me);

        // Fetch the code block from the instance we are embedded
        // inside the model.
        CodeBlock block = mm.Block;

        if (cm.Verbose)
        {
            Console.WriteLine(mm.ToString());
        }

        // If we have a code block and we are
        // not native or abstract we now unpack
        // the block and produce instructions as
        // needed.
        if ((block != null) && !me.Native && !me.Abstract)
        {
            // A method that is as it was read keeps the frames and the stack size it was read with.
            bool framesRead = (mm.FramesRead != null) && (mm.FramesRead == mm.CodeFingerprint(cm.ClassName));

            // Query the block for its stack size.
            // if we are using automatic stack size we need to
            // clear these fields
            if (AutomaticStackSize && !framesRead)
            {
                me.AutoAllocationDirective = me.AutoAllocationDirective | AutoAllocationDirective.StackSize;
                me.StackSize = 0;
            }
            else
            {
                me.StackSize = block.StackSize;
            }

            // The same rule applies to locals: either the editor computes them, or the block's
            // count is used unchanged.
            if (AutomaticLocals)
            {
                me.AutoAllocationDirective = me.AutoAllocationDirective | AutoAllocationDirective.Locals;
                me.LocalVarCount = 0;
            }
            else
            {
                me.LocalVarCount = block.LocalAllocation;
            }

            // Install the instructions into the method body.

            // count up how many instructions we have defined in the
            // method block.
            count = block.Count;
            index = 0;

            // Iterate over all instructions.
            for (; index < count; index++)
            {
                // Fetch the next instruction
                instr = block[index];

                // used the assembly tool to allocate the required
                // byte code instructions into the method body.
                EmitInstruction(tool, instr);
                emittedOpcodes[instr] = tool.LastAdded;
            }

            // Assign local variable debugging info
            if (Debug && mm.VariableTable)
            {
                InstallLocalVariableDebug(mm, ce, me);
            }

            InstallCodeTypeAnnotations(mm, ce, me);

            // Assign stack map frame information.
            if (AutomaticStackMapGeneration && !framesRead)
            {
                me.AutoAllocationDirective = me.AutoAllocationDirective | AutoAllocationDirective.StackMapFrame;
            }
            else
            {
                InstallStackMapTable(mm, ce, me);
            }

            // Fetch a reference to the handlers list.
            handlers = block.ExceptionHandlers;
            count = handlers.Count;

            // Iterate over the exception handlers and
            // install each in turn
            index = 0;

            // Produce exception handler table entries.
            for (; index < count; index++)
            {
                handler = handlers[index];
                me.AddExceptionEntry(handler.StartLabel, handler.EndLabel, handler.HandlerLabel, handler.ClassName);
            }
        }
    }

    /// <summary>
    /// This method is a lingering place holder, for flow control analysis, debug, etc.
    /// </summary>
    /// <param name="mm"></param>
    /// <param name="ce"></param>
    /// <param name="me"></param>
    private void FlowControlAnalysis(MethodModel mm,
                                     ClassEditor ce,
                                     MethodEditor me)
    {
        if (ce.Verbose)
        {
            Console.WriteLine("Automatic stack map frame generation is not available at this time.");
        }
    }

    /// <summary>
    /// Installs the stack map table with the supplied method installation edit. 
    /// </summary>
    /// <param name="mm"></param>
    /// <param name="ce"></param>
    /// <param name="me"></param>
    private void InstallStackMapTable(MethodModel mm,
                                      ClassEditor ce,
                                      MethodEditor me)
    {
        // Fetch the code attribute, if one exists.
        //
        CodeAttributeInfo codeAttribute = me.CodeAttribute;

        // This we will reuse to walk the instructions.
        //
        Instruction currentInstruction = null;

        // The frame models attached to the labelled instructions
        // are converted into stack map table entries.
        StackMapFrameModel currentFrameModel = null;
        List<StackMapFrameEntry> tableEntryList = new List<StackMapFrameEntry>();
        StackMapFrameEntry tableEntry = null;
        StackMapTableAttributeInfo table = null;
        VerificationType localObjectOrUninitVT;
        string thisClassName = null;
        // Only instance methods track the class name of 'this'.
        if (!mm.Static)
        {
            thisClassName = ce.ClassName;
        }

        if ((codeAttribute != null) && (mm.Block != null))
        {
            // Frames are collected in the order of the block's Labels. Labels with no instruction
            // or no frame model are skipped, and an instruction with several labels has one frame.
            HashSet<Instruction> framed = new HashSet<Instruction>();
            foreach (String currentLabel in mm.Block.Labels)
            {
                currentInstruction = mm.Block[currentLabel];

                if (currentInstruction != null && framed.Add(currentInstruction))
                {
                    currentFrameModel = currentInstruction.StackFrameModel;

                    if (currentFrameModel != null)
                    {
                        tableEntry = new StackMapFrameEntry();
                        // The model's frame type is cast straight to the table tag. The two enums
                        // must keep the same numbering.
                        tableEntry.TagFrameType = (StackMapFrameEntry.FrameTagType)currentFrameModel.FrameType;
                        tableEntry.Count = currentFrameModel.Count;

                        // Add local variables to the table entry.
                        foreach (VerificationTypeModel vtm in currentFrameModel.Locals)
                        {
                            localObjectOrUninitVT = ConvertVTModel(vtm, thisClassName, codeAttribute);
                            tableEntry.Locals.Add(localObjectOrUninitVT);
                        }

                        // Add method stack frame to the table entry.
                        foreach (VerificationTypeModel vtm in currentFrameModel.Stack)
                        {
                            localObjectOrUninitVT = ConvertVTModel(vtm, thisClassName, codeAttribute);
                            tableEntry.Stack.Add(localObjectOrUninitVT);
                        }

                        // Install the label this frame corresponds to.
                        tableEntry.Label = currentLabel;

                        // Add the frame to the table.
                        tableEntryList.Add(tableEntry);
                    }
                }
            }

            // Add the table to a stack map table
            if (tableEntryList.Count > 0)
            {
                table = ce.CreateStackMapTableAttribute(tableEntryList);

                // The table is installed in the method editors
                // code attribute.
                codeAttribute.AddAttribute(table);
            }

        }
    }


    /// <summary>
    /// Converts a constant value model into an field const object suitable for the final
    /// file model we are going to build.
    /// </summary>
    /// <param name="fcmod"></param>
    /// <returns></returns>
    private ClassFileFieldConst ConvertFieldConst(FieldConst fcmod)
    {
        return new ClassFileFieldConst()
        {
            Data = fcmod.Data,
            StorageType = (ClassFileFieldConstantStorageType)fcmod.StorageType
        };
    }
    private VerificationType ConvertVTModel(VerificationTypeModel vtm, string thisClassName, CodeAttributeInfo codeAttribute)
    {
        VerificationType t;
        t = new VerificationType();
        // The category is cast across enums, so their values must stay in step. Resolved false
        // leaves the class name to be resolved later.
        t.Category = (ByteCodeVerificationCategory)vtm.Category;
        t.Resolved = false;
        if (vtm.Category == VerificationCategory.Object)
        {
            // If this is the current class object, write its InternalClassName so the 
            // "this" object can be tracked in the LookingGlass read paths.
            if (thisClassName != null && vtm.VariableModel.VariableType == VariableType.This)
            {
                t.ClassName = thisClassName;
            }
            else
            {
                t.ClassName = vtm.StorageClassId;
            }
        }
        else if (vtm.Category == VerificationCategory.Uninitialized && vtm.NewTag != null)
        {
            // The offset is where the new instruction that made the object is written now.
            t.Offset = (ushort)(codeAttribute.Opcodes.FirstOrDefault(o => o.Labels.Intersect(vtm.NewTag.Labels).Any()) ?? emittedOpcodes[vtm.NewTag]).PC;
        }
        return t;
    }


    /// <summary>
    /// Internal method to load a constant value - not visible as method
    /// in the byte code fabricator</summary>
    /// <param name="at"></param>
    /// <param name="arg"></param>
    private static void LoadConstant(AssemblyTool at, IEmissionArgument arg)
    {
        object constValue = arg.ConstantValue;
        JVMClassId classId;

        //
        // Obtain class object
        //

        if (arg.Class)
        {
            classId = new JVMClassId(arg.ClassName);
            at.Push(classId);
            return;
        }
        //
        // Constant values
        //
        if (constValue is String) at.Push((String)constValue);
        if (constValue is Int32) at.Push((Int32)constValue);
        if (constValue is Int64) at.Push((Int64)constValue);
        if (constValue is Single) at.Push((Single)constValue);
        if (constValue is Double) at.Push((Double)constValue);
    }

    /// <summary>
    /// Installs the Record attribute for record classes (JDK 16+).
    /// The Record attribute contains entries with component names, descriptors, and annotations.
    /// </summary>
    /// <param name="cm">The class model containing record component information</param>
    /// <param name="ce">The class editor to install the attribute into</param>
    private void InstallRecordAttribute(ClassModel cm, ClassEditor ce)
    {
        RecordAttributeInfo recordAttr = null;

        // Only create attribute if there are record components
        if (cm.RecordComponents == null || cm.RecordComponents.Count == 0)
            return;

        // Create the Record attribute with the proper name index
        recordAttr = new RecordAttributeInfo();

        var nameEntry = new UTF8PoolEntry();
        nameEntry.Data = "Record";  // Standard attribute name
        recordAttr.NameIndex = (ushort)ce.AddConstant(nameEntry);

        // Process each record component
        foreach (var component in cm.RecordComponents)
        {
            // Create a record component entry
            RecordComponentEntry entry = new RecordComponentEntry();

            // Add component name to constant pool
            var componentNameEntry = new UTF8PoolEntry();
            componentNameEntry.Data = component.Name;
            entry.NameIndex = (ushort)ce.AddConstant(componentNameEntry);

            // Add component descriptor to constant pool
            var componentDescEntry = new UTF8PoolEntry();
            componentDescEntry.Data = component.Descriptor;
            entry.DescriptorIndex = (ushort)ce.AddConstant(componentDescEntry);

            // Add signature to constant pool if available
            if (!String.IsNullOrEmpty(component.Signature))
            {
                // Create a signature attribute
                var sigAttr = new SignatureAttributeInfo();
                var sigValEntry = new UTF8PoolEntry();
                var sigNameEntry = new UTF8PoolEntry();

                sigValEntry.Data = component.Signature;
                sigNameEntry.Data = "Signature";

                sigAttr.ValueIndex = (ushort)ce.AddConstant(sigValEntry);
                sigAttr.NameIndex = (ushort)ce.AddConstant(sigNameEntry);

                entry.AddAttribute(sigAttr);
            }

            // Add annotations if any
            var runtimeVisibleAnnotations = new System.Collections.Generic.List<BCEAnnotationEntry>();
            var runtimeInvisibleAnnotations = new System.Collections.Generic.List<BCEAnnotationEntry>();

            // Component annotations are split by visibility into two separate attributes. Each
            // attribute is written only when its list is non-empty.
            foreach (var ae in component.Annotations)
            {
                if (ae.Visible)
                {
                    runtimeVisibleAnnotations.Add(M2LAnnotationEntry(ae));
                    continue;
                }
                runtimeInvisibleAnnotations.Add(M2LAnnotationEntry(ae));
            }

            // Install visible annotations if any
            if (runtimeVisibleAnnotations.Count > 0)
            {
                var visibleAttr = ce.CreateRuntimeVisibleAnnotationsAttribute(runtimeVisibleAnnotations);
                entry.AddAttribute(visibleAttr);
            }

            // Install invisible annotations if any
            if (runtimeInvisibleAnnotations.Count > 0)
            {
                var invisibleAttr = ce.CreateRuntimeInvisibleAnnotationsAttribute(runtimeInvisibleAnnotations);
                entry.AddAttribute(invisibleAttr);
            }

            // Type annotations on the component's type
            AddTypeAnnotations(ce, entry, component.TypeAnnotations.Select(t => M2LTypeAnnotationEntry(t, null, null)));

            // Add this component to the Record attribute
            recordAttr.Entries.Add(entry);
        }

        // Add the completed Record attribute to the class
        ce.AddAttribute(recordAttr);
    }

    /// <summary>
    /// Installs the EnclosingMethod attribute for anonymous and local classes.
    /// This attribute indicates the innermost class that encloses the current class,
    /// optionally including the enclosing method.
    /// </summary>
    /// <param name="cm">The class model for the anonymous/local class</param>
    /// <param name="ce">The class editor to install the attribute into</param>
    private void InstallEnclosingMethodAttribute(ClassModel cm, ClassEditor ce)
    {
        var attr = new EnclosingMethodAttributeInfo();

        // Add attribute name to constant pool
        var attrNameEntry = new UTF8PoolEntry();
        attrNameEntry.Data = "EnclosingMethod";
        attr.NameIndex = (ushort)ce.AddConstant(attrNameEntry);

        var classEntry = new ClassPoolEntry();
        // Dotted names are converted to the internal form that uses '/'.
        classEntry.ClassName = cm.EnclosingClassName.Replace('.', '/');
        attr.ClassIndex = (ushort)ce.AddConstant(classEntry);

        // Without an enclosing method, the method index stays at its default, meaning only the
        // class is known.
        if (cm.EnclosingMethod != null)
        {
            var methodEntry = new NameAndTypePoolEntry();
            methodEntry.Name = FindJVMMethodName(cm.EnclosingClassName, cm.EnclosingMethod.Name);
            methodEntry.Type = cm.EnclosingMethod.Descriptor;
            attr.MethodIndex = (ushort)ce.AddConstant(methodEntry);
        }

        ce.AddAttribute(attr);
    }

    /// <summary>
    /// Installs the NestHost attribute for nest based access control.
    /// This attribute indicates the host of the nest to which the current class belongs.
    /// </summary>
    /// <param name="cm">The class model for the nested class</param>
    /// <param name="ce">The class editor to install the attribute into</param>
    private void InstallNestHostAttribute(ClassModel cm, ClassEditor ce)
    {
        var attr = new NestHostAttributeInfo();

        var nameEntry = new UTF8PoolEntry();
        nameEntry.Data = "NestHost";
        attr.NameIndex = (ushort)ce.AddConstant(nameEntry);

        var classEntry = new ClassPoolEntry();
        classEntry.ClassName = cm.NestHost.Replace('.', '/');
        attr.HostClassIndex = (ushort)ce.AddConstant(classEntry);

        ce.AddAttribute(attr);
    }

    /// <summary>
    /// Installs the NestMembers attribute for nest host classes.
    /// This attribute lists all classes nested inside this host class.
    /// </summary>
    /// <param name="cm">The class model for the host class</param>
    /// <param name="ce">The class editor to install the attribute into</param>
    private void InstallNestMembersAttribute(ClassModel cm, ClassEditor ce)
    {
        var attr = new NestMembersAttributeInfo();

        var nameEntry = new UTF8PoolEntry();

        // Get this class's internal name
        String outerInternal = cm.ClassName.Replace('.', '/');
        var nestedClassNames = new System.Collections.Generic.List<String>();

        // A class read from a class file lists the members it had, then the inner classes added
        // since, or none when it had none.
        if (cm.NestMembers != null)
        {
            nestedClassNames.AddRange(cm.NestMembers.Select(n => n.Replace('.', '/')));
            if (nestedClassNames.Count == 0)
                return;
        }

        // Get nested class names
        foreach (InnerClassModel innerModel in cm.InnerClasses)
        {
            if (!String.IsNullOrEmpty(innerModel.InnerClassInternalName))
            {
                String nested = innerModel.InnerClassInternalName.Replace('.', '/');

                // Only add if actually nested inside this class
                if (nested.StartsWith(outerInternal + "$") && !nestedClassNames.Contains(nested))
                {
                    nestedClassNames.Add(nested);
                }
            }
        }

        // Only create if we have nested classes
        if (nestedClassNames.Count == 0)
        {
            return;
        }

        nameEntry.Data = "NestMembers";
        attr.NameIndex = (ushort)ce.AddConstant(nameEntry);

        foreach (String nestedName in nestedClassNames)
        {
            var classEntry = new ClassPoolEntry();
            classEntry.ClassName = nestedName;
            attr.AddClassIndex((ushort)ce.AddConstant(classEntry));
        }

        ce.AddAttribute(attr);
    }

    /// <summary>
    /// Installs the PermittedSubclasses attribute for sealed classes (Java 15+).
    /// This attribute lists all classes explicitly permitted to extend this sealed class.
    /// </summary>
    /// <param name="cm">The class model for the sealed class</param>
    /// <param name="ce">The class editor to install the attribute into</param>
    private void InstallPermittedSubclassesAttribute(ClassModel cm, ClassEditor ce)
    {
        var attr = new PermittedSubclassesAttributeInfo();

        var nameEntry = new UTF8PoolEntry();
        nameEntry.Data = "PermittedSubclasses";
        attr.NameIndex = (ushort)ce.AddConstant(nameEntry);

        foreach (String subclassName in cm.PermittedSubclasses)
        {
            var classEntry = new ClassPoolEntry();
            classEntry.ClassName = subclassName;
            attr.AddClassIndex((ushort)ce.AddConstant(classEntry));
        }

        ce.AddAttribute(attr);
    }

    /// <summary>
    /// Installs the Module attribute on the module-info class.
    /// Contains the module name, flags, version, requires, exports, opens, uses, and provides.
    /// </summary>
    private void InstallModuleAttribute(ClassModel cm, ClassEditor ce)
    {
        ModuleAttributeInfo attr = new ModuleAttributeInfo();

        // Attribute name
        var attrNameEntry = new UTF8PoolEntry();
        attrNameEntry.Data = "Module";
        attr.NameIndex = (ushort)ce.AddConstant(attrNameEntry);

        // Module name
        var moduleEntry = new ModulePoolEntry();
        moduleEntry.ModuleName = cm.ModuleInfo.ModuleName;
        attr.ModuleNameIndex = (ushort)ce.AddConstant(moduleEntry);

        // Module flags
        attr.ModuleFlags = (ushort)cm.ModuleInfo.Flags;

        // Module version (optional)
        if (!String.IsNullOrEmpty(cm.ModuleInfo.Version))
        {
            var versionEntry = new UTF8PoolEntry();
            versionEntry.Data = cm.ModuleInfo.Version;
            attr.ModuleVersionIndex = (ushort)ce.AddConstant(versionEntry);
        }

        // Requires
        foreach (ModuleRequires req in cm.ModuleInfo.Requires)
        {
            ModuleRequiresEntry entry = new ModuleRequiresEntry();

            var reqModuleEntry = new ModulePoolEntry();
            reqModuleEntry.ModuleName = req.ModuleName;
            entry.RequiresIndex = (ushort)ce.AddConstant(reqModuleEntry);

            entry.RequiresFlags = (ushort)req.Flags;

            if (!String.IsNullOrEmpty(req.Version))
            {
                var reqVersionEntry = new UTF8PoolEntry();
                reqVersionEntry.Data = req.Version;
                entry.RequiresVersionIndex = (ushort)ce.AddConstant(reqVersionEntry);
            }

            attr.Requires.Add(entry);
        }

        // Exports
        foreach (ModuleExports exp in cm.ModuleInfo.Exports)
        {
            ModuleExportsEntry entry = new ModuleExportsEntry();

            var pkgEntry = new PackagePoolEntry();
            pkgEntry.PackageName = exp.PackageName.Replace('.', '/');
            entry.ExportsIndex = (ushort)ce.AddConstant(pkgEntry);

            entry.ExportsFlags = (ushort)exp.Flags;

            // Each "to" module gets its own pool entry, and the index array keeps the order of the
            // model list. An empty list means an unqualified export.
            ushort[] toIndexes = new ushort[exp.ExportsTo.Count];
            for (int i = 0; i < exp.ExportsTo.Count; i++)
            {
                var toModuleEntry = new ModulePoolEntry();
                toModuleEntry.ModuleName = exp.ExportsTo[i];
                toIndexes[i] = (ushort)ce.AddConstant(toModuleEntry);
            }
            entry.ExportsToIndexes = toIndexes;

            attr.Exports.Add(entry);
        }

        // Opens
        foreach (ModuleOpens op in cm.ModuleInfo.Opens)
        {
            ModuleOpensEntry entry = new ModuleOpensEntry();

            var pkgEntry = new PackagePoolEntry();
            pkgEntry.PackageName = op.PackageName.Replace('.', '/');
            entry.OpensIndex = (ushort)ce.AddConstant(pkgEntry);

            entry.OpensFlags = (ushort)op.Flags;

            ushort[] toIndexes = new ushort[op.OpensTo.Count];
            for (int i = 0; i < op.OpensTo.Count; i++)
            {
                var toModuleEntry = new ModulePoolEntry();
                toModuleEntry.ModuleName = op.OpensTo[i];
                toIndexes[i] = (ushort)ce.AddConstant(toModuleEntry);
            }
            entry.OpensToIndexes = toIndexes;

            attr.Opens.Add(entry);
        }

        // Uses (service names = class names)
        foreach (String useService in cm.ModuleInfo.Uses)
        {
            var serviceEntry = new ClassPoolEntry();
            serviceEntry.ClassName = useService.Replace('.', '/');
            attr.UsesIndexes.Add((ushort)ce.AddConstant(serviceEntry));
        }

        // Provides
        foreach (ModuleProvides prov in cm.ModuleInfo.Provides)
        {
            ModuleProvidesEntry entry = new ModuleProvidesEntry();

            var serviceEntry = new ClassPoolEntry();
            serviceEntry.ClassName = prov.ServiceName.Replace('.', '/');
            entry.ProvidesIndex = (ushort)ce.AddConstant(serviceEntry);

            ushort[] implIndexes = new ushort[prov.ProvidesWith.Count];
            for (int i = 0; i < prov.ProvidesWith.Count; i++)
            {
                var implEntry = new ClassPoolEntry();
                implEntry.ClassName = prov.ProvidesWith[i].Replace('.', '/');
                implIndexes[i] = (ushort)ce.AddConstant(implEntry);
            }
            entry.ProvidesWithIndexes = implIndexes;

            attr.Provides.Add(entry);
        }

        ce.AddAttribute(attr);
    }

    /// <summary>
    /// Installs the ModulePackages attribute on the module-info class.
    /// Lists all packages in the module (exported + opened), or those a module read from a class
    /// file listed.
    /// </summary>
    private void InstallModulePackagesAttribute(ClassModel cm, ClassEditor ce)
    {
        // Collect all unique package names from exports and opens
        System.Collections.Generic.HashSet<String> packageNames = new System.Collections.Generic.HashSet<String>();
        
        foreach (ModuleExports exp in cm.ModuleInfo.Exports)
        {
            packageNames.Add(exp.PackageName.Replace('.', '/'));
        }
        
        foreach (ModuleOpens op in cm.ModuleInfo.Opens)
        {
            packageNames.Add(op.PackageName.Replace('.', '/'));
        }

        // A module read from a class file lists the packages it had and those exported or opened
        // since, or none when it had none.
        if (cm.ModuleInfo.Packages != null)
        {
            var listed = new System.Collections.Generic.HashSet<String>(cm.ModuleInfo.Packages.Select(p => p.Replace('.', '/')));
            if (listed.Count > 0)
                listed.UnionWith(packageNames);
            packageNames = listed;
        }
        
        // Only create if we have packages
        if (packageNames.Count == 0)
            return;
        
        ModulePackagesAttributeInfo attr = new ModulePackagesAttributeInfo();
        
        // Attribute name
        var attrNameEntry = new UTF8PoolEntry();
        attrNameEntry.Data = "ModulePackages";
        attr.NameIndex = (ushort)ce.AddConstant(attrNameEntry);
        
        // Add all packages
        foreach (String pkgName in packageNames)
        {
            var pkgEntry = new PackagePoolEntry();
            pkgEntry.PackageName = pkgName;
            attr.AddPackageIndex((ushort)ce.AddConstant(pkgEntry));
        }
        
        ce.AddAttribute(attr);
    }

    /// <summary>
    /// Installs the ModuleMainClass attribute on the module-info class.
    /// Only added if the module has a main class specified.
    /// </summary>
    private void InstallModuleMainClassAttribute(ClassModel cm, ClassEditor ce)
    {
        if (String.IsNullOrEmpty(cm.ModuleInfo.MainClass))
            return;

        ModuleMainClassAttributeInfo attr = new ModuleMainClassAttributeInfo();

        // Attribute name
        var attrNameEntry = new UTF8PoolEntry();
        attrNameEntry.Data = "ModuleMainClass";
        attr.NameIndex = (ushort)ce.AddConstant(attrNameEntry);

        // Main class
        var classEntry = new ClassPoolEntry();
        classEntry.ClassName = cm.ModuleInfo.MainClass.Replace('.', '/');
        attr.MainClassIndex = (ushort)ce.AddConstant(classEntry);

        ce.AddAttribute(attr);
    }

    /// <summary>
    /// Installs the InnerClass relationship references. The model
    /// is taken from the class and model structure we have built up.
    /// </summary>
    /// <param name="cm"></param>
    /// <param name="ce"></param>
    private void InstallInnerClassReferences(ClassModel cm, ClassEditor ce)
    {
        // Holds our table entries
        InnerClassEntry[] table = null;
        // Attribute entry we will install
        InnerClassesAttributeInfo ica = null;

        // A null or empty inner class list writes no InnerClasses attribute at all, rather than an
        // empty one.
        if (cm.InnerClasses == null || cm.InnerClasses.Count == 0)
        {
            // Nothing to do
            return;
        }

        // Allocate an entry array for the attributes
        table = new InnerClassEntry[cm.InnerClasses.Count];

        // Install each model item into the class editing
        // model table
        for (int x = 0; x < table.Length; x++)
        {
            // fetch a reference to the inner class model
            var icm = cm.InnerClasses[x];

            // allocate a new reference entry
            InnerClassEntry ice = new InnerClassEntry();

            // holds a class id for a resolved (JVM safe) model name.
            JVMClassId cid = null;

            // inner class configuration is mandatory
            if (String.IsNullOrWhiteSpace(icm.InnerClassInternalName))
            {
                throw new InvalidOperationException("The inner class internal name must be defined for a inner class table entry.");
            }
            ConstantAttributeInfo classRef = null;

            // inner class
            cid = new JVMClassId(icm.InnerClassInternalName);
            classRef = ce.CreateConstantAttribute(cid);
            ice.InnerClassInfoIndex = classRef.ValueIndex;

            // outer class
            if (String.IsNullOrWhiteSpace(icm.OuterClassInternalName))
            {
                ice.OuterClassInfoIndex = 0;

            }
            else
            {
                ConstantAttributeInfo ciir = null;
                cid = new JVMClassId(icm.OuterClassInternalName);
                ciir = ce.CreateConstantAttribute(cid);
                ice.OuterClassInfoIndex = ciir.ValueIndex;
            }

            // inner class name (may not be specified)
            if (String.IsNullOrWhiteSpace(icm.InnerClassName))
            {
                ice.InnerNameIndex = 0;
            }
            else
            {
                UTF8PoolEntry up = new UTF8PoolEntry();
                up.Data = icm.InnerClassName;
                ice.InnerNameIndex = (ushort)ce.AddConstant(up);
            }

            // The model's modifiers are narrowed to 16 bits. Any higher bits are dropped.
            ice.InnerClassAccessFlags = (ushort)icm.Modifiers;
            table[x] = ice;

        }

        // Create the reference attribute.
        ica = ce.CreateInnerClassesAttribute(table);

        // Install the reference attribute into the output file.
        ce.AddAttribute(ica);

    }

    /// <summary>
    /// Installs annotations on a class.
    /// </summary>
    /// <param name="cm"></param>
    /// <param name="ce"></param>
    private void InstallClassAnnotations(ClassModel cm, ClassEditor ce)
    {
        System.Collections.Generic.List<BCEAnnotationEntry> runtimeVisibleAnnotations = new();
        System.Collections.Generic.List<BCEAnnotationEntry> runtimeInvisibleAnnotations = new();

        foreach (var ae in cm.Annotations)
        {
            if (ae.Visible)
            {
                runtimeVisibleAnnotations.Add(M2LAnnotationEntry(ae));
                continue;
            }
            runtimeInvisibleAnnotations.Add(M2LAnnotationEntry(ae));
        }

        if (runtimeVisibleAnnotations.Count > 0)
        {
            var visibleAttribute = ce.CreateRuntimeVisibleAnnotationsAttribute(runtimeVisibleAnnotations);
            ce.AddAttribute(visibleAttribute);
        }

        if (runtimeInvisibleAnnotations.Count > 0)
        {
            var invisibleAttribute = ce.CreateRuntimeInvisibleAnnotationsAttribute(runtimeInvisibleAnnotations);
            ce.AddAttribute(invisibleAttribute);
        }

    }

    /// <summary>
    /// Installs an AnnotationDefault attribute on a method.
    /// This is used for @interface element default values.
    /// </summary>
    /// <param name="mm">Method model</param>
    /// <param name="ce">Class editor</param>
    /// <param name="me">Method editor</param>
    private void InstallAnnotationDefault(MethodModel mm, ClassEditor ce, MethodEditor me)
    {
        // Convert to BCE value
        BCEAnnotationValue value = M2LAnnotationValue(mm.AnnotationDefault);

        // Create the attribute
        var attr = ce.CreateAnnotationDefaultAttribute(value);
        me.AddAttribute(attr);
    }

    /// <summary>
    /// Installs visible and invisible annotations on a method.
    /// </summary>
    /// <param name="mm">Method model</param>
    /// <param name="ce">Class editor</param>
    /// <param name="me">Method editor</param>
    private void InstallMethodAnnotations(MethodModel mm, ClassEditor ce, MethodEditor me)
    {
        System.Collections.Generic.List<BCEAnnotationEntry> runtimeVisibleAnnotations = new();
        System.Collections.Generic.List<BCEAnnotationEntry> runtimeInvisibleAnnotations = new();

        // Separate visible and invisible annotations
        foreach (var ae in mm.Annotations)
        {
            if (ae.Visible)
            {
                runtimeVisibleAnnotations.Add(M2LAnnotationEntry(ae));
                continue;
            }
            runtimeInvisibleAnnotations.Add(M2LAnnotationEntry(ae));
        }

        // Install visible annotations if any
        if (runtimeVisibleAnnotations.Count > 0)
        {
            var visibleAttribute = ce.CreateRuntimeVisibleAnnotationsAttribute(runtimeVisibleAnnotations);
            me.AddAttribute(visibleAttribute);
        }

        // Install invisible annotations if any
        if (runtimeInvisibleAnnotations.Count > 0)
        {
            var invisibleAttribute = ce.CreateRuntimeInvisibleAnnotationsAttribute(runtimeInvisibleAnnotations);
            me.AddAttribute(invisibleAttribute);
        }
    }

    /// <summary>
    /// Installs parameter annotations on a method.
    /// </summary>
    /// <param name="mm">Method model</param>
    /// <param name="ce">Class editor</param>
    /// <param name="me">Method editor</param>
    private void InstallParameterAnnotations(MethodModel mm, ClassEditor ce, MethodEditor me)
    {
        System.Collections.Generic.List<BCEAnnotationEntry> runtimeVisibleParamAnnotations = new();
        System.Collections.Generic.List<BCEAnnotationEntry> runtimeInvisibleParamAnnotations = new();

        // The implicit leading parameters come before position 0 and out of the count.
        int paramCount = -mm.ImplicitLeadingParameters;

        // Collect parameter annotations from variable models
        foreach (var variable in mm.Variables)
        {
            if (variable.VariableType == VariableType.Parameter)
            {
                foreach (var ae in variable.Annotations)
                {
                    // Set the parameter index
                    ae.Position = (ushort)(paramCount);

                    if (ae.Visible)
                    {
                        runtimeVisibleParamAnnotations.Add(M2LAnnotationEntry(ae));
                    }
                    else
                    {
                        runtimeInvisibleParamAnnotations.Add(M2LAnnotationEntry(ae));
                    }
                }
                // The count advances for every parameter, annotated or not. A method with three
                // parameters where only the third is annotated reports ParamCount 3 and position
                // 2.
                paramCount++;
            }
        }

        // Install visible parameter annotations if any
        if (runtimeVisibleParamAnnotations.Count > 0)
        {
            var visibleParamAttribute = ce.CreateRuntimeVisibleParameterAnnotationsAttribute(runtimeVisibleParamAnnotations);
            // The attribute needs the total parameter count, not the number of annotations. The
            // count is overwritten here after the attribute has been created.
            visibleParamAttribute.ParamCount = paramCount;
            me.AddAttribute(visibleParamAttribute);
        }

        // Install invisible parameter annotations if any
        if (runtimeInvisibleParamAnnotations.Count > 0)
        {
            var invisibleParamAttribute = ce.CreateRuntimeInvisibleParameterAnnotationsAttribute(runtimeInvisibleParamAnnotations);
            invisibleParamAttribute.ParamCount = paramCount;
            me.AddAttribute(invisibleParamAttribute);
        }
    }

    /// <summary>
    /// Installs method parameter metadata information on a method.
    /// </summary>
    /// <param name="mm">Method model</param>
    /// <param name="ce">Class editor</param>
    /// <param name="me">Method editor</param>
    private void InstallMethodParameters(MethodModel mm, ClassEditor ce, MethodEditor me)
    {
        // Collect all parameter metadata
        List<VariableModel> parameters = new List<VariableModel>();

        // Check if any parameter has metadata attributes or flags
        Boolean hasMetadataOrFlags = false;

        foreach (var variable in mm.Variables)
        {
            if (variable.VariableType == VariableType.Parameter)
            {
                parameters.Add(variable);

                // Check if this parameter has any metadata to record
                if (!String.IsNullOrEmpty(variable.Name) ||
                    variable.Final ||
                    variable.Synthetic ||
                    variable.Mandated)
                {
                    hasMetadataOrFlags = true;
                }
            }
        }

        // Only install MethodParameters attribute if the method keeps one and there's metadata to record
        if (mm.ParameterMetadata && hasMetadataOrFlags && parameters.Count > 0)
        {
            MethodParametersAttributeInfo methodParams = new MethodParametersAttributeInfo();

            // Set attribute name
            UTF8PoolEntry attributeNameEntry = new UTF8PoolEntry();
            // The attribute name is taken from the attribute object itself, so the pool entry
            // always matches the name it serialises under.
            attributeNameEntry.Data = methodParams.Name;
            methodParams.NameIndex = (ushort)ce.AddConstant(attributeNameEntry);

            // Add each parameter entry
            foreach (var param in parameters)
            {
                ParameterEntry paramEntry = new ParameterEntry();

                // Set parameter name if available
                if (!String.IsNullOrEmpty(param.Name))
                {
                    UTF8PoolEntry nameEntry = new UTF8PoolEntry();
                    nameEntry.Data = param.Name;
                    paramEntry.NameIndex = (ushort)ce.AddConstant(nameEntry);
                }

                // Set access flags
                ushort flags = 0;
                if (param.Final)
                    flags |= 0x0010; // ACC_FINAL
                if (param.Synthetic)
                    flags |= 0x1000; // ACC_SYNTHETIC
                if (param.Mandated)
                    flags |= 0x8000; // ACC_MANDATED
                paramEntry.AccessFlags = flags;

                methodParams.Parameters.Add(paramEntry);
            }

            me.AddAttribute(methodParams);
        }
    }

    /// <summary>
    /// Installs visible and invisible annotations on a field.
    /// </summary>
    /// <param name="fm">Field model</param>
    /// <param name="ce">Class editor</param>
    /// <param name="fe">Field editor</param>
    private void InstallFieldAnnotations(FieldModel fm, ClassEditor ce, FieldEditor fe)
    {
        System.Collections.Generic.List<BCEAnnotationEntry> runtimeVisibleAnnotations = new();
        System.Collections.Generic.List<BCEAnnotationEntry> runtimeInvisibleAnnotations = new();

        // Separate visible and invisible annotations
        foreach (var ae in fm.Annotations)
        {
            if (ae.Visible)
            {
                runtimeVisibleAnnotations.Add(M2LAnnotationEntry(ae));
                continue;
            }
            runtimeInvisibleAnnotations.Add(M2LAnnotationEntry(ae));
        }

        // Install visible annotations if any
        if (runtimeVisibleAnnotations.Count > 0)
        {
            var visibleAttribute = ce.CreateRuntimeVisibleAnnotationsAttribute(runtimeVisibleAnnotations);
            fe.AddAttribute(visibleAttribute);
        }

        // Install invisible annotations if any
        if (runtimeInvisibleAnnotations.Count > 0)
        {
            var invisibleAttribute = ce.CreateRuntimeInvisibleAnnotationsAttribute(runtimeInvisibleAnnotations);
            fe.AddAttribute(invisibleAttribute);
        }
    }

    /// <summary>
    /// Installs type annotations on a class.
    /// </summary>
    /// <param name="cm">Class model</param>
    /// <param name="ce">Class editor</param>
    private void InstallClassTypeAnnotations(ClassModel cm, ClassEditor ce)
    {
        System.Collections.Generic.List<BCETypeAnnotationEntry> runtimeVisibleTypeAnnotations = new();
        System.Collections.Generic.List<BCETypeAnnotationEntry> runtimeInvisibleTypeAnnotations = new();

        // Separate visible and invisible type annotations
        foreach (var tae in cm.TypeAnnotations)
        {
            if (tae.Visible)
            {
                runtimeVisibleTypeAnnotations.Add(M2LTypeAnnotationEntry(tae, null, cm));
                continue;
            }
            runtimeInvisibleTypeAnnotations.Add(M2LTypeAnnotationEntry(tae, null, cm));
        }

        // Install visible type annotations if any
        if (runtimeVisibleTypeAnnotations.Count > 0)
        {
            var visibleAttribute = ce.CreateRuntimeVisibleTypeAnnotationsAttribute(runtimeVisibleTypeAnnotations);
            ce.AddAttribute(visibleAttribute);
        }

        // Install invisible type annotations if any
        if (runtimeInvisibleTypeAnnotations.Count > 0)
        {
            var invisibleAttribute = ce.CreateRuntimeInvisibleTypeAnnotationsAttribute(runtimeInvisibleTypeAnnotations);
            ce.AddAttribute(invisibleAttribute);
        }
    }

    /// <summary>
    /// Installs type annotations on a method.
    /// </summary>
    /// <param name="mm">Method model</param>
    /// <param name="ce">Class editor</param>
    /// <param name="me">Method editor</param>
    private void InstallMethodTypeAnnotations(MethodModel mm, ClassEditor ce, MethodEditor me)
    {
        // Those inside the code go on the Code attribute, see InstallCodeTypeAnnotations
        AddTypeAnnotations(ce, me, mm.TypeAnnotations.Where(t => t.Target < TypeUseTarget.LocalVariable).Select(t => M2LTypeAnnotationEntry(t, mm, null)));
    }

    /// <summary>
    /// Installs type annotations on a field.
    /// </summary>
    /// <param name="fm">Field model</param>
    /// <param name="ce">Class editor</param>
    /// <param name="fe">Field editor</param>
    private void InstallFieldTypeAnnotations(FieldModel fm, ClassEditor ce, FieldEditor fe)
    {
        AddTypeAnnotations(ce, fe, fm.TypeAnnotations.Select(t => M2LTypeAnnotationEntry(t, null, null)));
    }

    /// <summary>
    /// Adds the visible and the invisible type annotations to the holder, each attribute only when
    /// it has entries.
    /// </summary>
    private static void AddTypeAnnotations(ClassEditor ce, AttributeHolder holder, System.Collections.Generic.IEnumerable<BCETypeAnnotationEntry> entries)
    {
        var all = entries.ToList();
        var visible = all.Where(e => e.Visible).ToList();
        var invisible = all.Where(e => !e.Visible).ToList();

        if (visible.Count > 0)
        {
            holder.AddAttribute(ce.CreateRuntimeVisibleTypeAnnotationsAttribute(visible));
        }
        if (invisible.Count > 0)
        {
            holder.AddAttribute(ce.CreateRuntimeInvisibleTypeAnnotationsAttribute(invisible));
        }
    }

    private void InstallLocalVariableDebug(
        MethodModel mm,
        ClassEditor ce,
        MethodEditor me
    )
    {

        CodeAttributeInfo cda = me.CodeAttribute;
        LocalVariableTableEntry entry = null;

        // If we have a code attribute we can start with
        // installing variable information. We clear out
        // what is there first.

        if (cda != null)
        {
            // Any locals already present are cleared, and both table attributes are removed. The
            // entries are then rebuilt from the model, so repeated builds do not produce
            // duplicates.
            cda.Locals.Clear();

            // We remove the 'other' attribute as we do not need
            // to transmit both.
            cda.RemoveAttributeByName("LocalVariableTable");
            cda.RemoveAttributeByName("LocalVariableTypeTable");

            // Install each variable in turn into the method
            // code attribute. A method read from a class file keeps the order of the table it
            // had, and 'this' and the parameters that table did not name stay out of it.

            IEnumerable<VariableModel> variables = mm.Variables;
            if (mm.Variables.Any(v => v.TableIndex >= 0))
            {
                variables = mm.Variables.Where(v => v.TableIndex >= 0 || v.VariableType == VariableType.Local)
                    .OrderBy(v => v.TableIndex < 0 ? int.MaxValue : v.TableIndex);
            }

            foreach (var vm in variables)
            {
                entry = VariableModelToTableEntry(vm, me);
                if (entry != null)
                {
                    cda.Locals.Add(entry);
                }
            }

        }

    }

    /// <summary>The pc the instruction with this label is written at, or -1 when no instruction has it.</summary>
    private static int LabelPC(MethodEditor me, string label) => me.CodeAttribute.Opcodes.FirstOrDefault(o => o.Labels.Contains(label))?.PC ?? -1;

    /// <summary>
    /// Installs the type annotations on uses of types inside the code on the Code attribute, their
    /// instruction labels turned into the pcs the instructions are written at.
    /// </summary>
    private void InstallCodeTypeAnnotations(MethodModel mm, ClassEditor ce, MethodEditor me)
    {
        var entries = new System.Collections.Generic.List<BCETypeAnnotationEntry>();
        Opcode last = me.CodeAttribute.Opcodes.LastOrDefault();
        int codeLength = (last == null) ? 0 : last.PC + last.Size;

        foreach (var tae in mm.TypeAnnotations.Where(t => t.Target >= TypeUseTarget.LocalVariable))
        {
            BCETypeAnnotationEntry entry = M2LTypeAnnotationEntry(tae, mm, null);
            entry.Offset = (ushort)((tae.Target == TypeUseTarget.ExceptionParameter) ? tae.TypeParameterIndex : System.Math.Max(0, LabelPC(me, tae.InstructionLabel)));
            entry.TypeArgumentIndex = (byte)tae.TypeArgumentIndex;
            foreach (TypeAnnotationLocalRange range in tae.LocalRanges)
            {
                int start = LabelPC(me, range.StartLabel);
                int end = LabelPC(me, range.EndLabel);
                entry.LocalVariableTargets.Add(new ushort[] { (ushort)start, (ushort)((end >= 0 ? end : codeLength) - start), (ushort)range.Index });
            }
            entries.Add(entry);
        }

        AddTypeAnnotations(ce, me.CodeAttribute, entries);
    }

    private LocalVariableTableEntry
        VariableModelToTableEntry(VariableModel vm, MethodEditor me)
    {

        LocalVariableTableEntry entry = new LocalVariableTableEntry();

        entry.Name = vm.Name;
        entry.Descriptor = vm.Descripter.ToString();
        // The length, start pc and slot are narrowed to 16 bits, the field size in the class file.
        entry.Length = (ushort)vm.Length;
        entry.StartPC = (ushort)vm.StartPC;
        entry.VariableNumber = (ushort)vm.Id;

        // A variable read from a class file starts and ends at instructions labelled with their
        // original pc; its range follows them to where they are written now. An end past the
        // last instruction has no label, and a length of 0 runs to the end of the code. When no
        // instruction has its start, the body was replaced: a parameter spans the new code and a
        // local of the old body is not written.
        int start = LabelPC(me, ClassDeconstructor.LABEL_PREFIX + vm.StartPC);
        if (start >= 0)
        {
            int end = LabelPC(me, ClassDeconstructor.LABEL_PREFIX + vm.LastPC);
            entry.StartPC = (ushort)start;
            entry.Length = (ushort)(end >= 0 ? end - start : 0);
        }
        else if (vm.TableIndex >= 0)
        {
            if (vm.VariableType == VariableType.Local)
            {
                return null;
            }
            entry.StartPC = 0;
            entry.Length = 0;
        }

        // Only install this if it is a generic type
        if (vm.GenericType)
        {
            entry.Signature = vm.Signature.ToString();
        }
        return entry;

    }

    private string FindJVMMethodName(string className, string methodName)
    {
        // Default to just being the method name
        string tmp = methodName;

        // Default the constructor code if we suspect the method name
        // is a match for the constructor.
        string ctmp = BCEUtils.FindSimpleClassName(className);
        // Only the simple class name is compared, so a method named like the class, in any
        // package, maps to <init>.
        if (tmp.Equals(ctmp))
        {
            tmp = "<init>";
        }

        return tmp;
    }


    /// <summary>
    /// Installs a field on the class from a supplied field model.
    /// We have the option of communicating the described type as
    /// an explicit class notation, usually, when we are compiling
    /// source code, because we should be able to verify that the
    /// class is available at the time we are compiling.
    /// </summary>
    /// <param name="ce"></param>
    /// <param name="fm"></param>
    private void EmitField(ClassEditor ce, FieldModel fm)
    {
        // VerifyClassExists chooses the path. One path resolves field types through class lookups,
        // and the other copies the descriptor text as given.
        if (verifyClassExists)
        {
            EmitFieldUsingClass(ce, fm);
            return;
        }
        //  If verify class exists is false then we
        // will take the descriptor given by the user
        // and use it. This is mostly used by the debug
        // engine to build classes with unknown features.
        EmitFieldUsingDescriptor(ce, fm);

    }

    /// <summary>
    ///  Install the field into the class model
    /// as the objects described class. If the
    /// class does not exist we will error out.
    /// </summary>
    /// <param name="ce"></param>
    /// <param name="fm"></param>
    private void EmitFieldUsingClass(ClassEditor ce, FieldModel fm)
    {
        object assignment = null;

        FieldEditor fe = null;

        FieldConst cv = fm.ConstantValue;

        // If the field has an assignment then we can just install
        // that value into the model. A constant value is written for
        // an instance field too, as javac writes one for a final field.

        if (fm.Assigned && (fm.Static || cv != null))
        {
            // Is the constant value defined for this field. If so we can
            // emit the const value that matches the fields description.

            if (cv != null)
            {
                fe = ce.AddFieldUsingConstant(
                    fm.Modifiers,
                    fm.Name,
                    fm.Descriptor,
                    fm.Signature,
                    ConvertFieldConst(fm.ConstantValue)
                );
            }
            else
            {
                // Each cast below must match the boxed type exactly. For example, an int boxed for
                // a byte field throws InvalidCastException.
                assignment = fm.GetAssignment();

                if (fm.Class == Class.ByteType)
                {
                    fe = ce.AddField(fm.Modifiers, fm.Name, assignment is sbyte sb ? (byte)sb : (byte)assignment);
                }
                else if (fm.Class == Class.CharacterType)
                {
                    fe = ce.AddField(fm.Modifiers, fm.Name, (char)assignment);
                }
                else if (fm.Class == Class.DoubleType)
                {
                    fe = ce.AddField(fm.Modifiers, fm.Name, (double)assignment);
                }
                else if (fm.Class == Class.FloatType)
                {
                    fe = ce.AddField(fm.Modifiers, fm.Name, (float)assignment);
                }
                else if (fm.Class == Class.IntegerType)
                {
                    fe = ce.AddField(fm.Modifiers, fm.Name, assignment is uint ui ? (int)ui : (int)assignment);
                }
                else if (fm.Class == Class.LongType)
                {
                    fe = ce.AddField(fm.Modifiers, fm.Name, assignment is ulong ul ? (long)ul : (long)assignment);
                }
                else if (fm.Class == Class.ShortType)
                {
                    fe = ce.AddField(fm.Modifiers, fm.Name, assignment is short s ? (ushort)s : (ushort)assignment);
                }
                else if (fm.Class == Class.BooleanType)
                {
                    fe = ce.AddField(fm.Modifiers, fm.Name, (bool)assignment);
                }
                else if (fm.Class.Equals(Class.ForName("java.lang.String")))
                {
                    fe = ce.AddField(fm.Modifiers, fm.Name, (string)assignment);
                }
                else
                {
                    fe = ce.AddFieldAsType(fm.Modifiers, fm.Name, M2LClass(fm.Class));
                }
            }
        }
        else
        {
            // If the field is unasigned we can pass it off to the
            // class editor. It will take care of describing the
            // class correctly.

            fe = ce.AddFieldAsType(fm.Modifiers, fm.Name, M2LClass(fm.Class), fm.Signature);
        }

        //
        // At this point we have a field editor. We can
        // use this now to install annotations or assign
        // any other attributes to the serialized field.
        //

        if (fe != null)
        {
            // Check if this is deprecated. If so we can install
            // the attribute now.
            if (fm.Deprecated)
            {
                DeprecatedAttributeInfo da = ce.CreateDeprecatedAttribute();
                fe.AddAttribute(da);
            }

            // Install annotations on the field
            InstallFieldAnnotations(fm, ce, fe);

            // Install type annotations on the field
            InstallFieldTypeAnnotations(fm, ce, fe);
        }
    }

    /// <summary>
    /// Install a field onto the class using the
    /// supplied descriptor. The late verification may
    /// reject the class we are writing due to the
    /// described class not existing. This method is
    /// usually called when we are building out of
    /// existing class encodings that have been
    /// generally verified or if we explicitly
    /// don't need the class to exist for the file.
    /// </summary>
    /// <param name="ce"></param>
    /// <param name="fm"></param>
    private void EmitFieldUsingDescriptor(ClassEditor ce, FieldModel fm)
    {
        object assignment = null;

        FieldEditor fe = null;

        // If the field has an assignment then we can just install
        // that value into the model.

        if (fm.Assigned && fm.Static)
        {
            assignment = fm.GetAssignment();

            if (fm.Class.Equals(BCEClass.ByteType))
            {
                fe = ce.AddField(fm.Modifiers, fm.Name, (byte)assignment);
            }
            else if (fm.Class.Equals(BCEClass.CharacterType))
            {
                fe = ce.AddField(fm.Modifiers, fm.Name, (char)assignment);
            }
            else if (fm.Class.Equals(BCEClass.DoubleType))
            {
                fe = ce.AddField(fm.Modifiers, fm.Name, (Double)assignment);
            }
            else if (fm.Class.Equals(BCEClass.FloatType))
            {
                fe = ce.AddField(fm.Modifiers, fm.Name, (Single)assignment);
            }
            else if (fm.Class.Equals(BCEClass.IntegerType))
            {
                fe = ce.AddField(fm.Modifiers, fm.Name, (Int32)assignment);
            }
            else if (fm.Class.Equals(BCEClass.LongType))
            {
                fe = ce.AddField(fm.Modifiers, fm.Name, (Int64)assignment);
            }
            else if (fm.Class.Equals(BCEClass.ShortType))
            {
                fe = ce.AddField(fm.Modifiers, fm.Name, (ushort)assignment);
            }
            else if (fm.Class.Equals(BCEClass.BooleanType))
            {
                fe = ce.AddField(fm.Modifiers, fm.Name, (bool)assignment);
            }
            else if (fm.Class.Name.Equals("java.lang.String"))
            {
                fe = ce.AddField(fm.Modifiers, fm.Name, (String)assignment);
            }
            else
            {
                // Any other type is described by its descriptor
                // and signature.
                fe = ce.AddFieldAsType(fm.Modifiers,
                                       fm.Name,
                                       fm.Descriptor,
                                       fm.Signature);
            }
        }
        else
        {
            // If the field is unasigned we can pass it off to the
            // class editor. It will take care of describing the
            // class correctly.

            fe = ce.AddFieldAsType(fm.Modifiers, fm.Name, fm.Descriptor, fm.Signature);
        }

        //
        // At this point we have a field editor. We can
        // use this now to install annotations or assign
        // any other attributes to the serialized field.
        //

        if (fe != null)
        {
            // Check if this is deprecated. If so we can install
            // the attribute now.
            if (fm.Deprecated)
            {
                DeprecatedAttributeInfo da = ce.CreateDeprecatedAttribute();
                fe.AddAttribute(da);
            }

            // Install annotations on the field
            InstallFieldAnnotations(fm, ce, fe);

            // Install type annotations on the field
            InstallFieldTypeAnnotations(fm, ce, fe);
        }
    }

    // makes sure the root location exists
    private void EnsureRootValid()
    {
        if (!root.Exists)
            root.Create();
    }

    // Makes sure the package directory
    // is created for the supplied filepath.
    private void EnsurePackageDirectoryValid(FileInfo dest)
    {
        // Query the path name to find out the current package
        // name
        if (!dest.Directory.Exists)
            dest.Directory.Create();
    }

    /// <summary>
    /// Place instructions into the supplied method body based
    /// on the values inside the instruction.
    /// </summary>
    /// <param name="at"></param>
    /// <param name="instr"></param>
    protected void EmitInstruction(AssemblyTool at,
                                      Instruction instr)
    {
        string fieldName = null;

        string fieldDescriptorTmp = null;

        string methodName = null;

        string methodDescriptorTmp = null;

        string className = null;

        string methodInvokeName = null;

        string methodInvokeDesc = null;

        BCEMethodHandleKind methodHandleKind = BCEMethodHandleKind.REF_invokeStatic;

        // This counter is used for loop operations.
        int index = 0;

        // This also counts allocated arguments in some
        // cases.
        int count = 0;

        // Holds the opcode for the current instruction we are
        // working on.
        OpcodeByteValue opcode = OpcodeByteValue.NOP;

        // Holds the arguments installed for the instruction.
        IEmissionArgument[] arguments = instr.Arguments;

        //
        //
        // These variables statically created should be
        // available for specific switch statement blocks.
        //
        //

        // Holds a temporary argument
        IEmissionArgument argument = null;
        IEmissionArgument argument0 = null;
        IEmissionArgument argument1 = null;

        string label = null;

        // Holds switch statement result/input labels
        int[] keys = null;
        string[] values = null;

        // Holds switch statement target index.
        int lowCase = 0;
        int highCase = 0;

        // A resolved opcode detail has precedence. The opcode name is looked up only when no
        // detail is present.
        if (instr.OpcodeDetail == null)
        {
            // Locate the target opcode value
            opcode = OpcodeByteValueHelper.Lookup(instr.OpcodeName);
        }
        else
        {
            opcode = (OpcodeByteValue)instr.OpcodeDetail.Value;
        }

        // Arguments are read ahead of the switch. Opcodes without operands leave them null and
        // never touch them.
        if (arguments != null && arguments.Length >= 1)
            argument0 = arguments[0];

        if (arguments != null && arguments.Length >= 2)
            argument1 = arguments[1];

        // Install any localized labels we have. We have to
        // install at least one from this instruction at this time.

        at.PrepareLabels(instr.Labels);


        switch (opcode)
        {
            case OpcodeByteValue.NOP: at.Nop(); break;
            case OpcodeByteValue.ACONST_NULL: at.Push(); break;
            case OpcodeByteValue.ICONST_M1: at.Push(-1); break;
            case OpcodeByteValue.ICONST_0: at.Push(0); break;
            case OpcodeByteValue.ICONST_1: at.Push(1); break;
            case OpcodeByteValue.ICONST_2: at.Push(2); break;
            case OpcodeByteValue.ICONST_3: at.Push(3); break;
            case OpcodeByteValue.ICONST_4: at.Push(4); break;
            case OpcodeByteValue.ICONST_5: at.Push(5); break;
            case OpcodeByteValue.LCONST_0: at.Push(0L); break;
            case OpcodeByteValue.LCONST_1: at.Push(1L); break;
            case OpcodeByteValue.FCONST_0: at.Push(0f); break;
            case OpcodeByteValue.FCONST_1: at.Push(1f); break;
            case OpcodeByteValue.FCONST_2: at.Push(2f); break;
            case OpcodeByteValue.DCONST_0: at.Push(0d); break;
            case OpcodeByteValue.DCONST_1: at.Push(1d); break;
            case OpcodeByteValue.ILOAD_0: at.Iload(0); break;
            case OpcodeByteValue.ILOAD_1: at.Iload(1); break;
            case OpcodeByteValue.ILOAD_2: at.Iload(2); break;
            case OpcodeByteValue.ILOAD_3: at.Iload(3); break;
            case OpcodeByteValue.LLOAD_0: at.Lload(0); break;
            case OpcodeByteValue.LLOAD_1: at.Lload(1); break;
            case OpcodeByteValue.LLOAD_2: at.Lload(2); break;
            case OpcodeByteValue.LLOAD_3: at.Lload(3); break;
            case OpcodeByteValue.FLOAD_0: at.Fload(0); break;
            case OpcodeByteValue.FLOAD_1: at.Fload(1); break;
            case OpcodeByteValue.FLOAD_2: at.Fload(2); break;
            case OpcodeByteValue.FLOAD_3: at.Fload(3); break;
            case OpcodeByteValue.DLOAD_0: at.Dload(0); break;
            case OpcodeByteValue.DLOAD_1: at.Dload(1); break;
            case OpcodeByteValue.DLOAD_2: at.Dload(2); break;
            case OpcodeByteValue.DLOAD_3: at.Dload(3); break;
            case OpcodeByteValue.ALOAD_0: at.Aload(0); break;
            case OpcodeByteValue.ALOAD_1: at.Aload(1); break;
            case OpcodeByteValue.ALOAD_2: at.Aload(2); break;
            case OpcodeByteValue.ALOAD_3: at.Aload(3); break;
            case OpcodeByteValue.IALOAD: at.Arrayload("int"); break;
            case OpcodeByteValue.LALOAD: at.Arrayload("long"); break;
            case OpcodeByteValue.FALOAD: at.Arrayload("float"); break;
            case OpcodeByteValue.DALOAD: at.Arrayload("double"); break;
            case OpcodeByteValue.AALOAD: at.Arrayload("Object"); break;
            case OpcodeByteValue.BALOAD: at.Arrayload("byte"); break;
            case OpcodeByteValue.CALOAD: at.Arrayload("char"); break;
            case OpcodeByteValue.SALOAD: at.Arrayload("short"); break;
            case OpcodeByteValue.ISTORE_0: at.Istore(0); break;
            case OpcodeByteValue.ISTORE_1: at.Istore(1); break;
            case OpcodeByteValue.ISTORE_2: at.Istore(2); break;
            case OpcodeByteValue.ISTORE_3: at.Istore(3); break;
            case OpcodeByteValue.LSTORE_0: at.Lstore(0); break;
            case OpcodeByteValue.LSTORE_1: at.Lstore(1); break;
            case OpcodeByteValue.LSTORE_2: at.Lstore(2); break;
            case OpcodeByteValue.LSTORE_3: at.Lstore(3); break;
            case OpcodeByteValue.FSTORE_0: at.Fstore(0); break;
            case OpcodeByteValue.FSTORE_1: at.Fstore(1); break;
            case OpcodeByteValue.FSTORE_2: at.Fstore(2); break;
            case OpcodeByteValue.FSTORE_3: at.Fstore(3); break;
            case OpcodeByteValue.DSTORE_0: at.Dstore(0); break;
            case OpcodeByteValue.DSTORE_1: at.Dstore(1); break;
            case OpcodeByteValue.DSTORE_2: at.Dstore(2); break;
            case OpcodeByteValue.DSTORE_3: at.Dstore(3); break;
            case OpcodeByteValue.ASTORE_0: at.Astore(0); break;
            case OpcodeByteValue.ASTORE_1: at.Astore(1); break;
            case OpcodeByteValue.ASTORE_2: at.Astore(2); break;
            case OpcodeByteValue.ASTORE_3: at.Astore(3); break;
            case OpcodeByteValue.IASTORE: at.Arraystore("int"); break;
            case OpcodeByteValue.LASTORE: at.Arraystore("long"); break;
            case OpcodeByteValue.FASTORE: at.Arraystore("float"); break;
            case OpcodeByteValue.DASTORE: at.Arraystore("double"); break;
            case OpcodeByteValue.AASTORE: at.Arraystore("Object"); break;
            case OpcodeByteValue.BASTORE: at.Arraystore("byte"); break;
            case OpcodeByteValue.CASTORE: at.Arraystore("char"); break;
            case OpcodeByteValue.SASTORE: at.Arraystore("short"); break;
            case OpcodeByteValue.POP: at.Pop(); break;
            case OpcodeByteValue.POP2: at.Pop2(); break;
            case OpcodeByteValue.DUP: at.Dup(); break;
            case OpcodeByteValue.DUP_X1: at.Dup_x1(); break;
            case OpcodeByteValue.DUP_X2: at.Dup_x2(); break;
            case OpcodeByteValue.DUP2: at.Dup2(); break;
            case OpcodeByteValue.DUP2_X1: at.Dup2_x1(); break;
            case OpcodeByteValue.DUP2_X2: at.Dup2_x2(); break;
            case OpcodeByteValue.SWAP: at.Swap(); break;
            case OpcodeByteValue.IADD: at.Iadd(); break;
            case OpcodeByteValue.LADD: at.Ladd(); break;
            case OpcodeByteValue.FADD: at.Fadd(); break;
            case OpcodeByteValue.DADD: at.Dadd(); break;
            case OpcodeByteValue.ISUB: at.Isub(); break;
            case OpcodeByteValue.LSUB: at.Lsub(); break;
            case OpcodeByteValue.FSUB: at.Fsub(); break;
            case OpcodeByteValue.DSUB: at.Dsub(); break;
            case OpcodeByteValue.IMUL: at.Imul(); break;
            case OpcodeByteValue.LMUL: at.Lmul(); break;
            case OpcodeByteValue.FMUL: at.Fmul(); break;
            case OpcodeByteValue.DMUL: at.Dmul(); break;
            case OpcodeByteValue.IDIV: at.Idiv(); break;
            case OpcodeByteValue.LDIV: at.Ldiv(); break;
            case OpcodeByteValue.FDIV: at.Fdiv(); break;
            case OpcodeByteValue.DDIV: at.Ddiv(); break;
            case OpcodeByteValue.IREM: at.Irem(); break;
            case OpcodeByteValue.LREM: at.Lrem(); break;
            case OpcodeByteValue.FREM: at.Frem(); break;
            case OpcodeByteValue.DREM: at.Drem(); break;
            case OpcodeByteValue.INEG: at.Ineg(); break;
            case OpcodeByteValue.LNEG: at.Lneg(); break;
            case OpcodeByteValue.FNEG: at.Fneg(); break;
            case OpcodeByteValue.DNEG: at.Dneg(); break;
            case OpcodeByteValue.ISHL: at.Ishl(); break;
            case OpcodeByteValue.LSHL: at.Lshl(); break;
            case OpcodeByteValue.ISHR: at.Ishr(); break;
            case OpcodeByteValue.LSHR: at.Lshr(); break;
            case OpcodeByteValue.IUSHR: at.Iushr(); break;
            case OpcodeByteValue.LUSHR: at.Lushr(); break;
            case OpcodeByteValue.IAND: at.Iand(); break;
            case OpcodeByteValue.LAND: at.Land(); break;
            case OpcodeByteValue.IOR: at.Ior(); break;
            case OpcodeByteValue.LOR: at.Lor(); break;
            case OpcodeByteValue.IXOR: at.Ixor(); break;
            case OpcodeByteValue.LXOR: at.Lxor(); break;
            case OpcodeByteValue.I2L: at.I2l(); break;
            case OpcodeByteValue.I2F: at.I2f(); break;
            case OpcodeByteValue.I2D: at.I2d(); break;
            case OpcodeByteValue.L2I: at.L2i(); break;
            case OpcodeByteValue.L2F: at.L2f(); break;
            case OpcodeByteValue.L2D: at.L2d(); break;
            case OpcodeByteValue.F2I: at.F2i(); break;
            case OpcodeByteValue.F2L: at.F2l(); break;
            case OpcodeByteValue.F2D: at.F2d(); break;
            case OpcodeByteValue.D2I: at.D2i(); break;
            case OpcodeByteValue.D2L: at.D2l(); break;
            case OpcodeByteValue.D2F: at.D2f(); break;
            case OpcodeByteValue.I2B: at.I2b(); break;
            case OpcodeByteValue.I2C: at.I2c(); break;
            case OpcodeByteValue.I2S: at.I2s(); break;
            case OpcodeByteValue.LCMP: at.Lcmp(); break;
            case OpcodeByteValue.FCMPL: at.Fcmpl(); break;
            case OpcodeByteValue.FCMPG: at.Fcmpg(); break;
            case OpcodeByteValue.DCMPL: at.Dcmpl(); break;
            case OpcodeByteValue.DCMPG: at.Dcmpg(); break;
            // All return variants go through the same call. The tool chooses the concrete return
            // opcode.
            case OpcodeByteValue.IRETURN: at.Return(); break;
            case OpcodeByteValue.LRETURN: at.Return(); break;
            case OpcodeByteValue.FRETURN: at.Return(); break;
            case OpcodeByteValue.DRETURN: at.Return(); break;
            case OpcodeByteValue.ARETURN: at.Return(); break;
            case OpcodeByteValue.RETURN: at.Return(); break;
            case OpcodeByteValue.ARRAYLENGTH: at.Arraylength(); break;
            case OpcodeByteValue.ATHROW: at.Athrow(); break;
            case OpcodeByteValue.MONITORENTER: at.Monitorenter(); break;
            case OpcodeByteValue.MONITOREXIT: at.Monitorexit(); break;
            case OpcodeByteValue.BREAKPOINT: at.Breakpoint(); break;
            case OpcodeByteValue.INVOKESPECIAL:
                className = argument0.ClassName;
                methodName = argument0.MethodNamePart;
                methodDescriptorTmp = argument0.MethodDescriptorPart;
                at.Invokespecial(className, methodName, methodDescriptorTmp, argument0.KeyValue == ClassDeconstructor.INTERFACE_METHOD_KEY); break;
            case OpcodeByteValue.INVOKESTATIC:
                className = argument0.ClassName;
                methodName = argument0.MethodNamePart;
                methodDescriptorTmp = argument0.MethodDescriptorPart;
                at.Invokestatic(className, methodName, methodDescriptorTmp, argument0.KeyValue == ClassDeconstructor.INTERFACE_METHOD_KEY); break;
            case OpcodeByteValue.INVOKEVIRTUAL:
                className = argument0.ClassName;
                methodName = argument0.MethodNamePart;
                methodDescriptorTmp = argument0.MethodDescriptorPart;
                at.Invokevirtual(className, methodName, methodDescriptorTmp); break;
            case OpcodeByteValue.INVOKEINTERFACE:
                className = argument0.ClassName;
                methodName = argument0.MethodNamePart;
                methodDescriptorTmp = argument0.MethodDescriptorPart;
                at.Invokeinterface(className, methodName, methodDescriptorTmp); break;
            case OpcodeByteValue.INVOKEDYNAMIC:
                // Get dynamic invocation info and the bootstrap method
                // info from the first argument
                methodInvokeName = argument0.DynamicName;
                methodInvokeDesc = argument0.DynamicDescriptor;
                className = argument0.ClassName;
                methodName = argument0.MethodNamePart;
                methodDescriptorTmp = argument0.MethodDescriptorPart;
                methodHandleKind = (BCEMethodHandleKind)argument0.MethodHandleKind;
                at.Invokedynamic(methodInvokeName, methodInvokeDesc, methodHandleKind, className, methodName, methodDescriptorTmp, arguments[1..], argument0.KeyValue == ClassDeconstructor.INTERFACE_METHOD_KEY);
                break;
            case OpcodeByteValue.LOOKUPSWITCH:
                // The arguments are laid out as key, label pairs followed by a single default
                // label, so the count must be odd. For example, 5 arguments give 2 cases, with
                // keys at positions 0 and 2, labels at 1 and 3, and the default at 4. An even
                // count means a key without a label or a missing default, and it is rejected
                // before any array is sized.
                count = arguments.Length;
                // Last argument is the default label. The arguments
                // to the opcode minus this default argument must be
                // even values only.
                if ((count % 2) != 1)
                {
                    throw new ArgumentException("Invalid number of arguments to Lookupswitch.");
                }
                label = arguments[count - 1].LabelValue;

                // Allocate target arrays to hold the number of cases
                // and resultant labels.
                keys = new int[(count - 1) / 2];
                values = new string[(count - 1) / 2];

                // Extract cases
                index = 0;
                // The index steps by 2 over the pairs, so index / 2 is the case slot. Pair
                // (arguments[4], arguments[5]) lands in keys[2] and values[2]. The default at
                // count - 1 is never read as a key.
                for (; index < count - 1; index += 2)
                {
                    // Fetch the key value
                    argument = arguments[index];
                    keys[index / 2] = argument.KeyValue;

                    // Fetch the result label
                    argument = arguments[index + 1];
                    values[index / 2] = argument.LabelValue;
                }

                // Generate the case block.
                at.Lookupswitch(label, keys, values); break;
            case OpcodeByteValue.TABLESWITCH:
                // The layout is low, high, one label per case, then the default label. The
                // smallest accepted shape is 4 arguments: low, high, one case label and the
                // default. The label array therefore has count - 3 entries. For example, low 0,
                // high 2, three labels and a default make 6 arguments and 3 labels.
                count = arguments.Length;

                // must have at least 4 arguments for the table switch
                if (count < 4)
                {
                    throw new ArgumentException("Invalid number of arguments to Lookupswitch.");
                }

                // Extract lo and high bounds
                lowCase = arguments[0].IntegerValue;
                highCase = arguments[1].IntegerValue;

                // Last argument is the default label.
                label = arguments[count - 1].LabelValue;

                // Allocate targets to hold the resulting labels for each
                // switch operation.
                values = new string[count - 3];

                // Extract labels
                for (index = 2; index < count - 1; index++)
                {
                    // Fetch the result label
                    argument = arguments[index];
                    values[index - 2] = argument.LabelValue;
                }

                // Generate the case block.
                at.Tableswitch(label, lowCase, highCase, values);
                break;
            case OpcodeByteValue.ALOAD: at.Aload(argument0.VariableNumber); break;
            case OpcodeByteValue.ANEWARRAY: at.Anewarray(argument0.ClassName); break;
            case OpcodeByteValue.ASTORE: at.Astore(argument0.VariableNumber); break;
            // BIPUSH and SIPUSH go through the general Push as well, so the tool chooses the
            // smallest encoding.
            case OpcodeByteValue.BIPUSH: at.Push(argument0.IntegerValue); break;
            case OpcodeByteValue.CHECKCAST: at.Checkcast(argument0.ClassName); break;
            case OpcodeByteValue.DLOAD: at.Dload(argument0.VariableNumber); break;
            case OpcodeByteValue.DSTORE: at.Dstore(argument0.VariableNumber); break;
            case OpcodeByteValue.FLOAD: at.Fload(argument0.VariableNumber); break;
            case OpcodeByteValue.FSTORE: at.Fstore(argument0.VariableNumber); break;
            case OpcodeByteValue.GETFIELD:
                className = argument0.ClassName;
                fieldName = argument0.FieldNamePart;
                fieldDescriptorTmp = argument0.FieldDescriptorPart;
                at.Getfield(className, fieldName, fieldDescriptorTmp); break;
            case OpcodeByteValue.GETSTATIC:
                className = argument0.ClassName;
                fieldName = argument0.FieldNamePart;
                fieldDescriptorTmp = argument0.FieldDescriptorPart;
                at.Getstatic(className, fieldName, fieldDescriptorTmp); break;
            case OpcodeByteValue.GOTO: at.Goto(argument0.LabelValue); break;
            // The wide jump forms share the regular call, and the width is decided at assembly
            // time.
            case OpcodeByteValue.GOTO_W: at.Goto(argument0.LabelValue); break;
            case OpcodeByteValue.IFEQ: at.Ifeq(argument0.LabelValue); break;
            case OpcodeByteValue.IFGE: at.Ifge(argument0.LabelValue); break;
            case OpcodeByteValue.IFGT: at.Ifgt(argument0.LabelValue); break;
            case OpcodeByteValue.IFLE: at.Ifle(argument0.LabelValue); break;
            case OpcodeByteValue.IFLT: at.Iflt(argument0.LabelValue); break;
            case OpcodeByteValue.IFNE: at.Ifne(argument0.LabelValue); break;
            case OpcodeByteValue.IFNONNULL: at.Ifnonnull(argument0.LabelValue); break;
            case OpcodeByteValue.IFNULL: at.Ifnull(argument0.LabelValue); break;
            case OpcodeByteValue.IF_ACMPEQ: at.If_acmpeq(argument0.LabelValue); break;
            case OpcodeByteValue.IF_ACMPNE: at.If_acmpne(argument0.LabelValue); break;
            case OpcodeByteValue.IF_ICMPEQ: at.If_icmpeq(argument0.LabelValue); break;
            case OpcodeByteValue.IF_ICMPGE: at.If_icmpge(argument0.LabelValue); break;
            case OpcodeByteValue.IF_ICMPGT: at.If_icmpgt(argument0.LabelValue); break;
            case OpcodeByteValue.IF_ICMPLE: at.If_icmple(argument0.LabelValue); break;
            case OpcodeByteValue.IF_ICMPLT: at.If_icmplt(argument0.LabelValue); break;
            case OpcodeByteValue.IF_ICMPNE: at.If_icmpne(argument0.LabelValue); break;
            case OpcodeByteValue.IINC: at.Iinc(argument0.VariableNumber, argument1.IntegerValue); break;
            case OpcodeByteValue.ILOAD: at.Iload(argument0.VariableNumber); break;
            case OpcodeByteValue.INSTANCEOF: at.Instanceof(argument0.ClassName); break;
            case OpcodeByteValue.ISTORE: at.Istore(argument0.VariableNumber); break;
            case OpcodeByteValue.JSR: at.Jsr(argument0.LabelValue); break;
            case OpcodeByteValue.JSR_W: at.Jsr(argument0.LabelValue); break;
            // All three LDC forms share LoadConstant. The choice between narrow, wide and two-slot
            // loading happens there, based on the value's type.
            case OpcodeByteValue.LDC: LoadConstant(at, argument0); break;
            case OpcodeByteValue.LDC2_W: LoadConstant(at, argument0); break;
            case OpcodeByteValue.LDC_W: LoadConstant(at, argument0); break;
            case OpcodeByteValue.LLOAD:at.Lload(argument0.VariableNumber); break;
            case OpcodeByteValue.LSTORE: at.Lstore(argument0.VariableNumber); break;
            case OpcodeByteValue.MULTIANEWARRAY: at.Multianewarray(argument0.ClassName, argument1.IntegerValue); break;
            case OpcodeByteValue.NEW: at.New(argument0.ClassName); break;
            case OpcodeByteValue.NEWARRAY:
                // A class name picks the named element type. Otherwise the integer is used as the
                // raw array type code.
                if (argument0.ClassName != null)
                {
                    at.Newarray(argument0.ClassName);
                }
                else
                {
                    at.Newarray((byte)argument0.IntegerValue);
                }
                break;
            case OpcodeByteValue.PUTFIELD:
                className = argument0.ClassName;
                fieldName = argument0.FieldNamePart;
                fieldDescriptorTmp = argument0.FieldDescriptorPart;
                at.Putfield(className, fieldName, fieldDescriptorTmp); break;
            case OpcodeByteValue.PUTSTATIC:
                className = argument0.ClassName;
                fieldName = argument0.FieldNamePart;
                fieldDescriptorTmp = argument0.FieldDescriptorPart;
                at.Putstatic(className, fieldName, fieldDescriptorTmp); break;
            case OpcodeByteValue.RET: at.Ret(argument0.VariableNumber); break;
            case OpcodeByteValue.SIPUSH: at.Push(argument0.IntegerValue); break;
            // These opcodes are reserved or implementation-defined and emit nothing, so an
            // instruction with one of them adds no bytes.
            case OpcodeByteValue.OPCODE_203: break;
            case OpcodeByteValue.OPCODE_204: break;
            case OpcodeByteValue.OPCODE_205: break;
            case OpcodeByteValue.OPCODE_206: break;
            case OpcodeByteValue.OPCODE_207: break;
            case OpcodeByteValue.OPCODE_208: break;
            case OpcodeByteValue.OPCODE_209: break;
            case OpcodeByteValue.OPCODE_210: break;
            case OpcodeByteValue.OPCODE_211: break;
            case OpcodeByteValue.OPCODE_212: break;
            case OpcodeByteValue.OPCODE_213: break;
            case OpcodeByteValue.OPCODE_214: break;
            case OpcodeByteValue.OPCODE_215: break;
            case OpcodeByteValue.OPCODE_216: break;
            case OpcodeByteValue.OPCODE_217: break;
            case OpcodeByteValue.OPCODE_218: break;
            case OpcodeByteValue.OPCODE_219: break;
            case OpcodeByteValue.OPCODE_220: break;
            case OpcodeByteValue.OPCODE_221: break;
            case OpcodeByteValue.OPCODE_222: break;
            case OpcodeByteValue.OPCODE_223: break;
            case OpcodeByteValue.OPCODE_224: break;
            case OpcodeByteValue.OPCODE_225: break;
            case OpcodeByteValue.OPCODE_226: break;
            case OpcodeByteValue.OPCODE_227: break;
            case OpcodeByteValue.OPCODE_228: break;
            case OpcodeByteValue.OPCODE_229: break;
            case OpcodeByteValue.OPCODE_230: break;
            case OpcodeByteValue.OPCODE_231: break;
            case OpcodeByteValue.OPCODE_232: break;
            case OpcodeByteValue.OPCODE_233: break;
            case OpcodeByteValue.OPCODE_234: break;
            case OpcodeByteValue.OPCODE_235: break;
            case OpcodeByteValue.OPCODE_236: break;
            case OpcodeByteValue.OPCODE_237: break;
            case OpcodeByteValue.OPCODE_238: break;
            case OpcodeByteValue.OPCODE_239: break;
            case OpcodeByteValue.OPCODE_240: break;
            case OpcodeByteValue.OPCODE_241: break;
            case OpcodeByteValue.OPCODE_242: break;
            case OpcodeByteValue.OPCODE_243: break;
            case OpcodeByteValue.OPCODE_244: break;
            case OpcodeByteValue.OPCODE_245: break;
            case OpcodeByteValue.OPCODE_246: break;
            case OpcodeByteValue.OPCODE_247: break;
            case OpcodeByteValue.OPCODE_248: break;
            case OpcodeByteValue.OPCODE_249: break;
            case OpcodeByteValue.OPCODE_250: break;
            case OpcodeByteValue.OPCODE_251: break;
            case OpcodeByteValue.OPCODE_252: break;
            case OpcodeByteValue.OPCODE_253: break;
            case OpcodeByteValue.IMPDEP1: break;
            case OpcodeByteValue.IMPDEP2: break;
        }

        // Set the program counter location.
        if ((Debug) && (at.LastAdded != null) && (instr.HasLine))
        {
            at.LastAdded.LineNumber = (ushort)instr.Line;
        }
    }

    //
    /// <summary>
    /// Convert a runtime class model into a byte-code class
    /// </summary>
    /// <param name="mclass"></param>
    /// <returns></returns>
    private BCEClass M2LClass(Class mclass)
    {
        // A null class maps to null, so callers must accept a missing type.
        if (mclass == null)
        {
            return null;
        }

        BCEClass lclass = BCEClass.ForName(mclass.Name);

        lclass.NetType = mclass.NetType;
        lclass.RootType = mclass.RootType;
        lclass.Dimensions = mclass.Dimensions;

        return lclass;
    }

    /// <summary>
    /// Converts a list of AnnotationEntry from mutable to runtime form
    /// </summary>
    /// <param name="mentryList"></param>
    /// <returns></returns>
    private System.Collections.Generic.List<BCEAnnotationEntry> M2LAnnotationEntryList(System.Collections.Generic.List<AnnotationEntry> mentryList)
    {
        var result = new System.Collections.Generic.List<BCEAnnotationEntry>();

        if (mentryList != null && mentryList.Count > 0)
        {
            foreach (var ae in mentryList)
            {
                result.Add(M2LAnnotationEntry(ae));
            }
        }

        return result;
    }

    /// <summary>
    /// Converts a model AnnotationEntry into a editor AnnotationEntry.
    /// </summary>
    /// <param name="mentry"></param>
    /// <returns></returns>
    private BCEAnnotationEntry M2LAnnotationEntry(AnnotationEntry mentry)
    {
        BCEAnnotationEntry result = new BCEAnnotationEntry();

        // Specifies sanity of method
        if (mentry == null)
        {
            return null;
        }

        result.Position = mentry.Position;
        result.TypeDescriptor = mentry.TypeDescriptor;
        result.TypeIndex = mentry.TypeIndex;
        result.Visible = mentry.Visible;

        // Convert all the Name/Value pairs
        var pairs = new System.Collections.Generic.List<BCEAnnotationEntryElementValuePair>();

        foreach (AnnotationEntryElementValuePair av in mentry.Pairs)
        {
            pairs.Add(M2LPair(av));
        }

        result.Pairs = pairs;

        return result;
    }

    /// <summary>
    /// Converts a model TypeAnnotationEntry into a editor TypeAnnotationEntry.
    /// </summary>
    /// <param name="mentry">The mutable type annotation entry</param>
    /// <param name="mm">The method model (if the annotation is on a method), used to resolve target references</param>
    /// <param name="cm">The class model (if the annotation is on a class), used to resolve target references</param>
    /// <returns></returns>
    private BCETypeAnnotationEntry M2LTypeAnnotationEntry(TypeAnnotationEntry mentry, MethodModel mm, ClassModel cm)
    {
        BCETypeAnnotationEntry result = new BCETypeAnnotationEntry();

        // Specifies sanity of method
        if (mentry == null)
        {
            return null;
        }

        result.Position = mentry.Position;
        result.TypeDescriptor = mentry.TypeDescriptor;
        result.TypeIndex = mentry.TypeIndex;
        result.Visible = mentry.Visible;

        // Convert all the Name/Value pairs
        var pairs = new System.Collections.Generic.List<BCEAnnotationEntryElementValuePair>();

        foreach (AnnotationEntryElementValuePair av in mentry.Pairs)
        {
            pairs.Add(M2LPair(av));
        }

        result.Pairs = pairs;

        // Set target-specific fields based on target type
        result.TargetType = (byte)mentry.Target;

        switch (mentry.Target)
        {
            case TypeUseTarget.ClassTypeParameter:
            case TypeUseTarget.MethodTypeParameter:
                // type_parameter_target: just the type parameter index
                result.TypeParameterIndex = (byte)mentry.TypeParameterIndex;
                break;

            // In a type annotation's supertype target, 65535 stands for the superclass. Any other
            // value is a position in the class's interface list.
            case TypeUseTarget.ClassExtends:
                // type_supertype_target: supertype_index points to interface in class's interfaces array
                // Special value 65535 means superclass in the type annotation structure.
                if (mentry.SupertypeIndex == 65535)
                {
                    result.SupertypeIndex = 65535;
                }
                else if (cm != null && mentry.TargetReferenceHint != null)
                {
                    var matched = false;

                    // We have both the model and type information, resolve to actual index by matching type names
                    for (int i = 0; i < cm.InterfaceList.Count; i++)
                    {
                        if (cm.InterfaceList[i] == mentry.TargetReferenceHint)
                        {
                            result.SupertypeIndex = (ushort)i;
                            matched = true;
                            break;
                        }
                    }
                    // If not found, refer to the superclass
                    if (!matched)
                    {
                        result.SupertypeIndex = 65535;
                    }
                }
                else
                {
                    // Fall back to using the supertype index directly as provided
                    result.SupertypeIndex = (ushort)mentry.SupertypeIndex;
                }
                break;

            case TypeUseTarget.ClassTypeParameterBound:
            case TypeUseTarget.MethodTypeParameterBound:
                // type_parameter_bound_target: type parameter index and bound index
                result.TypeParameterIndex = (byte)mentry.TypeParameterIndex;
                result.BoundIndex = (byte)mentry.BoundIndex;
                break;

            // The formal parameter index is taken from TypeParameterIndex on the model entry. The
            // model reuses that one field for both kinds of index.
            case TypeUseTarget.MethodFormalParameter:
                // formal_parameter_target: formal parameter index
                result.FormalParameterIndex = (byte)mentry.TypeParameterIndex;
                break;

            // Throws targets are resolved only when a method model and a hint are both given. The
            // hint is matched by exact string against the method's throws list. When nothing
            // matches, index 0 is written, which refers to the first declared exception. When
            // there is no hint, ThrowsTypeIndex keeps its default value.
            case TypeUseTarget.ThrowsType:
                // throws_target: index into throws_type array
                // Find the index of the exception type in the method's throws list by type name
                if (mm != null && mentry.TargetReferenceHint != null)
                {
                    var throwsIndex = 0;
                    var found = false;
                    for (int i = 0; i < mm.Throwns.Count; i++)
                    {
                        if (mm.Throwns[i] == mentry.TargetReferenceHint)
                        {
                            throwsIndex = i;
                            found = true;
                            break;
                        }
                    }
                    result.ThrowsTypeIndex = found ? (byte)throwsIndex : (byte)0;
                }
                break;
        }

        // Convert type path steps if present
        foreach (TypePathStep step in mentry.TypePath)
        {
            var bceStep = new BCETypePathStep();
            bceStep.Kind = (byte)step.Kind;
            bceStep.ArgumentIndex = step.ArgumentIndex;
            result.TypePath.Add(bceStep);
        }


        return result;
    }


    /// <summary>
    /// Converts a model pair into a runtime pair.
    /// </summary>
    /// <param name="mpair"></param>
    /// <returns></returns>
    private BCEAnnotationEntryElementValuePair M2LPair(AnnotationEntryElementValuePair mpair)
    {
        BCEAnnotationEntryElementValuePair result = new BCEAnnotationEntryElementValuePair();

        // Specifies sanity of method
        if (mpair == null)
        {
            return null;
        }

        // Copy name values
        result.Name = mpair.Name;
        result.NameIndex = mpair.NameIndex;
        result.Value = M2LAnnotationValue(mpair.Value);

        return result;
    }

    /// <summary>
    /// Converts a model annotation value into a runtime annotation value.
    /// </summary>
    /// <param name="mvalue"></param>
    /// <returns></returns>
    private BCEAnnotationValue M2LAnnotationValue(AnnotationValue mvalue)
    {
        BCEAnnotationValue result = new BCEAnnotationValue();

        // Specifies sanity of method
        if (mvalue == null)
        {
            return null;
        }

        // Copy the value data and indexes
        result.ConstValueIndex = mvalue.ConstValueIndex;
        result.TypeNameIndex = mvalue.TypeNameIndex;

        // Convert annotation if present
        result.Annotation = M2LAnnotationEntry(mvalue.Annotation);

        // The model's ClassId and EnumId go back to the ids the class editor writes. The value
        // is copied before the tag char, which setting the value overwrites.
        result.Value = mvalue.Value is ClassId cid ? new JVMClassId(cid.FullClassName)
            : mvalue.Value is EnumId eid ? new BCEEnumId() { ClassId = new JVMClassId(eid.ClassId.FullClassName), Name = eid.Name }
            : mvalue.Value;
        result.TagChar = mvalue.TagChar;

        // Convert array list
        var arrayList = new System.Collections.Generic.List<BCEAnnotationValue>();

        foreach (AnnotationValue av in mvalue.AnnotationValueArray)
        {
            BCEAnnotationValue value = M2LAnnotationValue(av);
            arrayList.Add(value);
        }

        // An empty nested array is left unset rather than assigned as an empty list.
        if (arrayList.Count > 0)
        {
            result.AnnotationValueArray = arrayList;
        }

        return result;
    }

}
