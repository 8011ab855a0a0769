using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation;


public class Frame
{
    /// <summary>
    /// Gets or sets a list of abstract types.  This list must be synchronized with the output
    /// list.  Must include an entry for every stack position.
    /// </summary>
    public List<AbstractType> InputLocals { get; set; } = new();

    /// <summary>
    /// Gets or sets a list of abstract types.  This list must be synchronized with the input
    /// list.  This list is dynamic in size and must only include non-TOP/undetermined types.
    /// </summary>
    public List<AbstractType> OutputLocals { get; set; } = new();

    /// <summary>
    /// Gets or sets a list of abstract types.  Must include an entry for every stack position.
    /// </summary>
    public List<AbstractType> InputStack { get; set; } = new();

    /// <summary>
    /// Gets or sets a list of abstract types.  This list is dynamic in size and must only include
    /// non-TOP/undefined types.
    /// </summary>
    public List<AbstractType> OutputStack { get; set; } = new();

    /// <summary>
    /// Gets or sets a list of uninitialized object abstract types that are being
    /// initialized by this stack/local frame.
    /// </summary>
    public List<AbstractType> Initializations { get; set; } = new();


    /// <summary>
    /// Class constructor.
    /// </summary>
    public Frame() {}


    /// <summary>
    /// Gets the abstract type description for a given local variable in the local stack.
    /// </summary>
    /// <param name="index">The index of the local variable entry to retrieve.</param>
    public AbstractType GetLocal(int index) {
        // Reading past the current end grows OutputLocals as a side effect, so a plain read can
        // change the list's Count.
        EnsureOutputLocalsIndexExists(index);
        return OutputLocals[index];
    }


    /// <summary>
    /// Sets the abstract type to a given local variable in the output local stack.
    /// </summary>
    /// <param name="index">The index of the local variable entry to retrieve.</param>
    /// <param name="at">The abstract type to set to the local variable.</param>
    public void SetLocal(int index, AbstractType at) {
        EnsureOutputLocalsIndexExists(index);
        OutputLocals[index] = at;
    }


    /// <summary>
    /// Pushes the provided abstract type onto the output stack.
    /// </summary>
    public void Push(AbstractType at) {
        OutputStack.Add(at);
    }


    /// <summary>
    /// Pops the top function returns one abstract type from the output stack.
    /// </summary>
    public AbstractType Pop() {
        // An empty output stack yields an index of -1, so the check here turns an underflow into a
        // LookingGlassFoundationException instead of an ArgumentOutOfRangeException from the list.
        int idx = OutputStack.Count - 1;
        if(idx < 0)
        {
            throw new LookingGlassFoundationException("The Pop operation was not successful " +
                    "because the output stack for the frame is empty.");
        }
        // The top of the stack is the last list element; removing from the end keeps the pop cheap
        // and leaves lower entries at their indices.
        AbstractType at = OutputStack[idx];
        OutputStack.RemoveAt(idx);
        return at;
    }


    /// <summary>
    /// Pushes a descriptor onto the stack.
    /// </summary>
    public void Push(ClassFileBaseDescriptor bdesc)
    {
        AbstractType at = AbstractType.Define(bdesc);
        Push(at);
    }


    /// <summary>
    /// Pushes a method descripor return type onto the stack.
    /// </summary>
    public void Push(ClassFileMethodDescriptor mdesc)
    {
        // A void method pushes nothing.
        if (mdesc.GetReturns().TypeCode != 'V')
        {
            Push(mdesc.GetReturns());
        }
    }


    /// <summary>
    /// Pops the given number of values off the stack.
    /// </summary>
    public void Pop(int count)
    {
        // Each Pop call throws on an empty stack, so a count larger than the stack depth fails
        // partway after some entries are already removed. A count of zero or less pops nothing.
        for(int i = 0; i < count; i++)
        {
            Pop();
        }
    }


    /// <summary>
    /// Pops a value off the stack based on the provided base descriptors size.
    /// </summary>
    public void Pop(ClassFileBaseDescriptor bdesc)
    {
        // AllocationCount is the number of stack slots the descriptor occupies, so a wide value
        // pops more than one entry.
        Pop(bdesc.AllocationCount);
    }


    /// <summary>
    /// Pops method descriptor parameters from the stack based on the descriptor provided.
    /// </summary>
    public void Pop(ClassFileMethodDescriptor mdesc)
    {
        List<ClassFileMethodArgument> plist = mdesc.GetParameters();
        // Parameters are popped in declaration order, one descriptor at a time; since every entry
        // is removed the same way, the final stack depth does not depend on that order.
        foreach(ClassFileBaseDescriptor bdesc in plist)
        {
            Pop(bdesc);
        }       
    }


    /// <summary>
    /// Merges the current frame into the destination frame.
    /// </summary>
    public bool Merge(StackMapFrameProcesser processor, Frame destination, ClassFileBaseDescriptor catchType)
    {
        // The result is true when the destination frame's state changed, which tells the caller
        // that the destination block must be evaluated again.
        bool flagReevaluation = false;

        int localsCount = InputLocals.Count;

        // A destination with no input locals has never been visited, so it always needs evaluation
        // even if no per-slot merge reports a change.
        if (destination.InputLocals.Count == 0)
            flagReevaluation = true;

        for (int i = 0; i < localsCount; i++)
        {
            AbstractType at;

            if (i < OutputLocals.Count)
            {
                // A local that this frame did not assign passes through unchanged, so its input
                // type is what flows to the successor.
                if (!OutputLocals[i].Assigned)
                {
                    at = InputLocals[i];
                }
                else
                {
                    // A slot that this frame did assign merges its output type.
                    at = OutputLocals[i];
                }
            }
            else
            {
                // Locals beyond the end of OutputLocals were never touched by this frame, so the
                // input type is carried through.
                at = InputLocals[i];
            }

            // Uses |= rather than || so that the merge runs for every local even after a change
            // has already been found.
            flagReevaluation |= Merge(processor, at, destination.InputLocals, i);
        }

        // For an exception edge the handler may start before any instruction of this block has
        // run, so the input locals are merged in as well as the output ones.
        if (catchType != null)
        {
            for(int i = 0; i < localsCount; i++)
            { 
                flagReevaluation |= Merge(processor, this.InputLocals[i], destination.InputLocals, i);
            }
            // An exception handler always begins with exactly the caught exception on the stack,
            // so that type is merged into slot 0 of the destination input stack.
            flagReevaluation |= Merge(processor, AbstractType.Define(catchType), destination.InputStack, 0);
        }
        else
        {
            // A normal edge hands the output stack on to the destination's input stack.
            for (int i = 0; i < OutputStack.Count; i++)
            {
                flagReevaluation |= Merge(processor, OutputStack[i], destination.InputStack, i);
            }
        }

        return flagReevaluation;
    }



    /// <summary>
    /// Resolves any uninitialized types against a provided list of initializations performed by this
    /// stack frame information.
    /// </summary>
    public AbstractType GetInitializedType(StackMapFrameProcesser processor, AbstractType uninitializedType)
    {
        return uninitializedType;
    }


    /// <summary>
    /// Merges the source abstract type in to the destination list of types used to match the index in the
    /// destination list.
    /// </summary>
    public bool Merge(StackMapFrameProcesser processor, AbstractType sourceType, 
            List<AbstractType> destinationTypes, int destinationIndex)
    {
        return false;
    }


    /// <summary>
    /// Ensures the local variable output stack has enough allocated space to accept
    /// the new value into the provided index.
    /// </summary>
    private void EnsureOutputLocalsIndexExists(int index)
    {
        if (OutputLocals.Count <= index)
        {
            // Grows the list just far enough for the index to be valid. With 2 entries and index
            // 5, count is (5 + 1) - 2 = 4, giving 6 entries with indices 0 to 5.
            int count = (index + 1) - OutputLocals.Count;

            for (int i = 0; i < count; i++)
            {
                // New slots are default AbstractType values, so a read of a never-written local
                // returns an entry with Assigned false and no class name rather than throwing.
                OutputLocals.Add(new AbstractType());
            }
        }
    }

}


public class BasicBlock
{
    public string Label { get; set; }


    public Frame Frame { get; set; }

}



public class Edge
{
    /// <summary>
    /// Class constructor.
    /// </summary>
    public Edge(BasicBlock successor, Edge nextEdge) {
        Successor = successor;
        NextEdge = nextEdge;
    }


    public BasicBlock Successor { get; set; }


    public Edge NextEdge { get; set; }

}




/// <summary>
/// AbstractType is a derivative of data storage that resembles a variant (tagged union) of an abstract type along
/// with additional details that support the wrapping of byte code engine types for use in bytecode synthesis and 
/// verification - especially verification of stack-map frames and splitting code flow analysis.
/// 
/// The AbstractType is a layer above and wrapper around the VerificationType which is a more closely friendly
/// version of the variant that more closely resembles the verification types as defined within the JAVA format
/// specification ((Ref #1))  This class and the VerificationType instance it exposes allows for synchronization between
/// the engines different layers of abstraction and isolation.
/// 
/// (Ref #1) - http://docs.oracle.com/javase/specs/jvms/se8/html/jvms-4.html#jvms-4.7.4
/// </summary>
public struct AbstractType
{
    /// <summary>
    /// Category of the type for snychronization purposes against the VerificationType.
    /// </summary>
    public ByteCodeVerificationCategory Category;

    /// <summary>
    /// Index within the constant pool for the type.
    /// </summary>
    public ushort Index;

    /// <summary>
    /// Offset of the type.
    /// </summary>
    public ushort Offset;

    /// <summary>
    /// Name of the class type if the category is a class or interface.
    /// </summary>
    public string ClassName;

    /// <summary>
    /// Provides a way to specify if the name specified for a class or interface is a fully qualified
    /// name meaning the dimensional information already exists in the given string.
    /// </summary>
    public bool Resolved;

    /// <summary>
    /// Flags the type as a constant type of ConstantStackType.  This information is carried through from the
    /// instruction operand set into the abstract state in order to add additional compliance checking, code
    /// synthesis testing, etc.
    /// </summary>
    public bool ConstantKind;

    /// <summary>
    /// Used to indicate that the current abstract type is an array.  When this flag is set along with the
    /// resolved flag, the type name specified in the className name should contain the full array designator of
    /// the variable (as well as being assignable to java.lang.Object)
    /// </summary>
    public bool ArrayKind;

    /// <summary>
    /// When this flag is enabled, this stack-frame type has been flagged as the only instance of an object
    /// of this type.  This is used by the AbstractLocalVariablesProcessor to ensure that local variables
    /// are prepared to track initialization of objects.
    /// 
    /// This is ignored and unused in the AbstractStackProcessor-related classes.
    /// </summary>
    public bool IninitializedKind;

    /// <summary>
    /// When this flag is enabled, the category indicates a stack-oriented abstract type - and can be used
    /// against evaluation to determine that a given type as correctly a STACK type.
    /// 
    /// This is ignored and unused in the AbstractLocalVariablesProcessor-related classes.
    /// </summary>
    public bool StackKind;

    /// <summary>
    /// When this flag is enabled, the category indicates a local variable-oriented abstract type - and can be used
    /// against evaluation to determine that a given type is correctly a LOCAL type.
    /// 
    /// This is ignored and unused in the AbstractStackProcessor-related classes.
    /// </summary>
    public bool LocalKind;

    /// <summary>
    /// Specifically defines the type of integral a given abstract type should take.  Encountering such stack types
    /// as CONSTANT, and mixing with integrals as longs, floats, etc. must be evaluated carefully.
    /// </summary>
    public IntegerType SpecificInteger;

    /// <summary>
    /// Used for evaluation to determine if of this is signatures to the conversion and mergine rules. 
    /// </summary>
    public bool Assigned;


    /// <summary>
    /// Boxed values of another type or null compare unequal; matching values are handed to the
    /// typed overload.
    /// </summary>
    public override bool Equals(object obj)
    {
        return ((obj != null)
                && (obj is AbstractType)
                && this.Equals((AbstractType)obj));
    }


    public bool Equals(AbstractType other)
    {
        bool ret = false;

        var sameArrayKind = (this.ArrayKind == other.ArrayKind);
        var sameAssigned = (this.Assigned == other.Assigned);
        var sameCategory = (this.Category == other.Category);
        // Dimensions is worked out from ClassName on every access, so this comparison parses the
        // name of both values.
        var sameDimensions = (this.Dimensions == other.Dimensions);
        var sameConstantKind = (this.ConstantKind == other.ConstantKind);
        var sameInitializedKind = (this.IninitializedKind == other.IninitializedKind);
        var sameIndex = (this.Index == other.Index);
        var sameLocalKind = (this.LocalKind == other.LocalKind);
        var sameOffset = (this.Offset == other.Offset);
        var sameResolved = (this.Resolved == other.Resolved);
        var sameSpecificInteger = (this.SpecificInteger == other.SpecificInteger);
        var sameStackKind = (this.StackKind == other.StackKind);

        // A null ClassName and an empty one are treated as equal, so a type built with null
        // matches one loaded with an empty name.
        var thisClassName = this.ClassName;
        var otherClassName = other.ClassName;
        otherClassName = (otherClassName == null) ? string.Empty : otherClassName;
        thisClassName = (thisClassName == null) ? string.Empty : thisClassName;
        var sameClassName = (thisClassName == otherClassName);

        // Non-short-circuit & is used, so every field comparison has already run and the result is
        // the same as with &&.
        ret = (
              sameArrayKind 
            & sameAssigned 
            & sameCategory 
            & sameClassName
            & sameConstantKind 
            & sameDimensions 
            & sameIndex 
            & sameInitializedKind 
            & sameLocalKind 
            & sameOffset 
            & sameResolved 
            & sameSpecificInteger 
            & sameStackKind);

        return ret;

    }


    public static bool operator == (AbstractType lhs, AbstractType rhs) 
    {       
        return lhs.Equals(rhs);   
    }
    

    public static bool operator != (AbstractType lhs, AbstractType rhs) 
    {       
        return !lhs.Equals(rhs);
    }


    public override int GetHashCode()
    {
        // Returns the value-type default hash for the struct rather than combining the fields that
        // Equals compares.
        return base.GetHashCode();
    }


    /// <summary>
    /// Converts a class file method descriptor to an abstract type taking only the return value
    /// in consideration for the return value.
    /// </summary>
    public static AbstractType Define(ClassFileMethodDescriptor mdesc)
    {
        return Define(mdesc.GetReturns());
    }

    /// <summary>
    /// Converts a class file base descriptor to an abstract type.
    /// </summary>
    public static AbstractType Define(ClassFileBaseDescriptor bdesc)
    {
        AbstractType ret = new();

        // Any array descriptor becomes an unresolved array type, a reference whose ClassName holds
        // the whole descriptor text, whatever its element type is.
        if (bdesc.Dimensions > 0)
        {
            ret.ArrayKind = true;
            ret.Resolved = false;
            ret.Category = ByteCodeVerificationCategory.Object;
            ret.ClassName = bdesc.ToString();
        }
        else
        {
            // A primitive has no class name; only the 'L' case below sets one.
            ret.ClassName = null;
            switch (bdesc.TypeCode) {

                case 'B':
                    ret.Category = ByteCodeVerificationCategory.Integer;
                    ret.SpecificInteger = IntegerType.Byte;
                    ret.Resolved = true;
                    break;

                case 'C':
                    ret.Category = ByteCodeVerificationCategory.Integer;
                    ret.SpecificInteger = IntegerType.Char;
                    ret.Resolved = true;
                    break;

                case 'D':
                    ret.Category = ByteCodeVerificationCategory.Double;
                    ret.Resolved = true;
                    break;

                case 'F':
                    ret.Category = ByteCodeVerificationCategory.Float;
                    ret.Resolved = true;
                    break;

                case 'I':
                    ret.Category = ByteCodeVerificationCategory.Integer;
                    ret.SpecificInteger = IntegerType.Integer;
                    ret.Resolved = true;
                    break;

                case 'J':
                    ret.Category = ByteCodeVerificationCategory.Long;
                    ret.Resolved = true;
                    break;

                case 'L':
                    ret.ClassName = bdesc.ClassName;
                    ret.Category = ByteCodeVerificationCategory.Object;
                    ret.Resolved = false;
                    break;

                case 'S':
                    ret.Category = ByteCodeVerificationCategory.Integer;
                    ret.SpecificInteger = IntegerType.Short;
                    ret.Resolved = true;
                    break;

                // A void return leaves the default value; Push of a method descriptor pushes
                // nothing for it.
                case 'V':
                    break;

                case 'Z':
                    ret.Category = ByteCodeVerificationCategory.Integer;
                    ret.SpecificInteger = IntegerType.Boolean;
                    ret.Resolved = true;
                    break;
            }
        }

        return ret;
    }


    /// <summary>
    /// Given a class editor and an argument, determines the proper abstract type for the 
    /// argument given the pool constant type and derives the abstract type that fits the
    /// constant information criteria.
    /// </summary>
    public static AbstractType Define(ClassEditor ce, Argument arg, bool staticFlag)
    {
        AbstractType ret = new();

        if (arg == null)
        {
            throw new LookingGlassFoundationException(
                    "Opcode argument processing for code flow analysis failed to determine output stack " +
                    "for current frame because no argument could be found on the opcode.");
        }

        // Only the pool entry tag decides the resulting type; the casts below assume each tag
        // belongs to the matching pool entry class.
        PoolEntry pe = ce.GetConstant(arg.Value);

        // NA marks "not determined"; any tag that leaves it in place is rejected after the switch.
        ret.Category = ByteCodeVerificationCategory.NA;

        switch (pe.Tag)
        {
            //Classes
            case PoolEntry.CONSTANT_Class: 
                ret = AbstractType.Define(((ClassPoolEntry)pe).InternalClassName);
                break;

            //Static Field Reference
            case PoolEntry.CONSTANT_Fieldref:
                ret = AbstractType.Define(new ClassFileBaseDescriptor(((FieldReferencePoolEntry)pe).Type));
                break;

            //Static Method Reference
            case PoolEntry.CONSTANT_Methodref: 
                // Method references give the method's return type, which is the value that a call
                // leaves on the stack.
                ret = AbstractType.Define(new ClassFileMethodDescriptor(((MethodReferencePoolEntry)pe).Type));
                break;
            
            //Interface Method Reference
            case PoolEntry.CONSTANT_InterfaceMethodref: 
                ret = AbstractType.Define(new ClassFileMethodDescriptor(
                        ((InterfaceMethodReferencePoolEntry)pe).Type));
                break;

            //Invoke Dynamic Method Reference
            case PoolEntry.CONSTANT_InvokeDynamic:
                ret = AbstractType.Define(new ClassFileMethodDescriptor(
                        ((InvokeDynamicPoolEntry)pe).NameAndType.Type));
                break;

            case PoolEntry.CONSTANT_Dynamic:
                ret = AbstractType.Define(new ClassFileBaseDescriptor(
                        ((DynamicPoolEntry)pe).NameAndType.Type));
                break;

            //Constants
            case PoolEntry.CONSTANT_String: 
                // A string constant loads as an object reference to java/lang/String.
                ret = AbstractType.Define("java/lang/String"); 
                break;
            case PoolEntry.CONSTANT_Integer: 
                ret = AbstractType.Integer; 
                break;
            case PoolEntry.CONSTANT_Float: 
                ret = AbstractType.Float;
                break;
            case PoolEntry.CONSTANT_Long: 
                ret = AbstractType.Long;
                break;
            case PoolEntry.CONSTANT_Double: 
                ret = AbstractType.Double;
                break;

            //MethodHandle 
            case PoolEntry.CONSTANT_MethodHandle: 
                ret = AbstractType.Define("java/lang/invoke/MethodHandle");
                break;
            
            //MethodType
            case PoolEntry.CONSTANT_MethodType: 
                ret = AbstractType.Define("java/lang/invoke/MethodType");
                break;

            // Tags 1 and 2 and any unknown tag leave NA, so the check below rejects them.
            case PoolEntry.CONSTANT_Utf8:
            case 2:
            default:
                break;
        }

        // Turns an unsupported constant into a clear exception instead of a frame that holds an
        // undetermined type.
        if (ret.Category == ByteCodeVerificationCategory.NA)
        {
            throw new LookingGlassFoundationException(
                    "Opcode argument processing for code flow analysis failed to determine output stack " +
                    "for current frame.");
        }

        return ret;
    }


    /// <summary>
    /// Defines an object abstract type for the given class name.
    /// </summary>
    /// <param name="className">The internal name of the class.</param>
    public static AbstractType Define(string className)
    {
        return AbstractType.Define(new ClassFileBaseDescriptor() {
            TypeCode = 'L',
            Dimensions = 0,
            ClassName = className
        });
    }


    /// <summary>
    /// Converts an AbstractType to a VerificationType - conforming to the JAVA convention
    /// and specification for code verification type instances.
    /// </summary>
    [XmlIgnore]
    public VerificationType VerificationType
    {
        get
        {
            // Only category, class name, index, offset and the resolved flag cross between the two
            // types; the Kind flags, SpecificInteger and Assigned keep their current values.
            VerificationType vt = RENSAREN.VALMELOR.LookingGlass.Foundation.VerificationType.Default;

            vt.Category = this.Category;
            vt.ClassName = this.ClassName;
            vt.Index = this.Index;
            vt.Offset = this.Offset;
            vt.Resolved = this.Resolved;

            return vt;
        }
        set 
        {
            this.Category = value.Category;
            this.ClassName = value.ClassName;
            this.Index = value.Index;
            this.Offset = value.Offset;
            this.Resolved = value.Resolved;
        }
    }


    /// <summary>
    /// Provides a way to determine the dimensions of the array abstract type.
    /// </summary>
    public int Dimensions
    {
        get
        {
            int ret = 0;

            // Only an array type with a name is parsed; any other value reports 0 dimensions.
            // Define gives an array its whole descriptor as name, resolved or not.
            if (this.ArrayKind && this.ClassName != null)
            {
                // Each read builds a new descriptor from the name, so frequent use in Equals has a
                // parsing cost.
                ClassFileBaseDescriptor cfbd = new ClassFileBaseDescriptor(this.ClassName);
                ret = cfbd.Dimensions;
            }
            return ret;
        }
    }


    /// <summary>
    /// Gets a null abstract type.
    /// </summary>
    public static AbstractType Null
    {
        get
        {
            return new AbstractType() { Category = ByteCodeVerificationCategory.Null, Resolved = true };
        }
    }


    /// <summary>
    /// Gets an Double type
    /// </summary>
    public static AbstractType Double
    {
        get { 
            return new AbstractType() { Category = ByteCodeVerificationCategory.Double, Resolved = true };
        }
    }


    /// <summary>
    /// Gets a float category type.
    /// </summary>
    public static AbstractType Float
    {
        get {
            return new AbstractType() { Category = ByteCodeVerificationCategory.Float, Resolved = true };
        }
    }


    /// <summary>
    /// Gets an int category type.
    /// </summary>
    public static AbstractType Integer
    {
        get {
            return new AbstractType() { Category = ByteCodeVerificationCategory.Integer, Resolved = true,
                    SpecificInteger = IntegerType.Integer };
        }
    }


    /// <summary>
    /// Gets an long category type.
    /// </summary>
    public static AbstractType Long
    {
        get {
            return new AbstractType() { Category = ByteCodeVerificationCategory.Long, Resolved = true };
        }
    }



    /// <summary>
    /// Gets a top category type.
    /// </summary>
    public static AbstractType Top
    {
        get {
            return new AbstractType() { Category = ByteCodeVerificationCategory.Top, Resolved = true };
        }
    }


    /// <summary>
    /// Gets a byte type, which is integer category with specific integer assignment.
    /// </summary>
    public static AbstractType Byte
    {
        get
        {
            return new AbstractType() { Category = ByteCodeVerificationCategory.Integer, Resolved = true,
                    SpecificInteger = IntegerType.Byte };
        }
    }


    /// <summary>
    /// Gets a Boolean type, which is integer category with specific integer assignment.
    /// </summary>
    public static AbstractType Boolean
    {
        get
        {
            return new AbstractType() {
                    Category = ByteCodeVerificationCategory.Integer, Resolved = true,
                    SpecificInteger = IntegerType.Boolean };
        }
    }


    /// <summary>
    /// Gets a char type, which is integer category with specific integer assignment.
    /// </summary>
    public static AbstractType Char
    {
        get
        {
            return new AbstractType() {
                Category = ByteCodeVerificationCategory.Integer, Resolved = true,
                SpecificInteger = IntegerType.Char };
        }
    }


    /// <summary>
    /// Gets a short type, which is integer category with specific integer assignment.
    /// </summary>
    public static AbstractType Short
    {
        get
        {
            return new AbstractType() {
                Category = ByteCodeVerificationCategory.Integer, Resolved = true,
                SpecificInteger = IntegerType.Short };
        }
    }

}
