/*
 * Defines the constant-pool entries that hold text directly or point at text entries, along with
 * the invoke-dynamic and method-handle entries. Each entry writes its tag and fields to a
 * PrimitiveBag in Output and reads the fields back, without the tag, in Input. Resolve turns
 * one-based indexes into array positions by subtracting one, copies the referenced text in and
 * sets resolved. The Commit methods run the other way and write edited names back into the shared
 * text entries, so every entry pointing at the same text entry sees the change.
 */
using RENSAREN.IO.DataBag;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{

    /// <summary>
    /// Holds the pool's raw text; the entries in this file that carry names or descriptors read it
    /// through Data.
    /// </summary>
    public class UTF8PoolEntry : PoolEntry
    {
        private string data = "";
        
        public UTF8PoolEntry() : base()
        {
            Tag = CONSTANT_Utf8;
        }

        public override void Output( PrimitiveBag pb)
        {
            pb.Put(Tag);
            pb.PutUTF(data);   
        }

        public void Input(PrimitiveBag pb)
        {
            data = pb.GetUTF();
        }

        public override string ToString()
        {
            return TypeDescription + " : Data = " + data;
        }

        public override void Resolve(PoolEntry[] pool)
        {
            //No op
            resolved = true;
        }

        public string Data { get => data; set => data = value; }
    }

    /// <summary>
    /// Literal string entry whose index points at a text entry; value starts as an empty string, so
    /// ToString shows "" until Resolve copies the text in.
    /// </summary>
    public class StringPoolEntry : PoolEntry
    {
        private ushort index; //constant_utf8
        private string value = "";

        public StringPoolEntry() : base()
        {
            Tag = CONSTANT_String;
        }

        public override void Output(PrimitiveBag pb)
        {
            pb.Put(Tag);
            pb.PutUnsignedShort(index);
        }

        public override string ToString()
        {
            return TypeDescription + " : Index = " + index + " (\"" + value + "\")";
        }

        public void Input(PrimitiveBag pb)
        {
            index = pb.GetUnsignedShort();
        }

        public override void Resolve(PoolEntry[] pool)
        {
            if (resolved)
                return;
            if (index == 0)
                return;
            UTF8PoolEntry utf = ((UTF8PoolEntry)pool[index-1]);
            value = utf.Data;
            resolved = true;
        }

        public ushort Index { get => index; set => index = value; }
        public string Value { get => value; set => this.value = value; }
    }

    /// <summary>
    /// Pairs a member name with a descriptor, each given by an index into a text entry; the field,
    /// method and interface-method references read Name and Type from here after resolving it.
    /// </summary>
    public class NameAndTypePoolEntry : PoolEntry
    {
        private ushort nameIndex; //constant_utf8
        private ushort descriptorIndex;
        private string name = "";
        private string type = "";

        public NameAndTypePoolEntry() : base()
        {
            Tag = CONSTANT_NameAndType;
        }

        public override void Output(PrimitiveBag pb)
        {
            pb.Put(Tag);
            pb.PutUnsignedShort(nameIndex);
            pb.PutUnsignedShort(descriptorIndex);
        }

        public void Input(PrimitiveBag pb)
        {
            nameIndex = pb.GetUnsignedShort();
            descriptorIndex = pb.GetUnsignedShort();
        }

        public override string ToString()
        {
            return TypeDescription + " : Name Index = " + nameIndex + " , Descriptor Index = " + descriptorIndex
                + " name = " + name + " type = " + type;
        }

        public override void Resolve(PoolEntry[] pool) {
            if (resolved)
                return;

            // Both indexes must be nonzero; if either is zero, nothing is copied and resolved
            // stays false, e.g. the pair (5, 0) leaves Name and Type empty.
            if (nameIndex==0 || descriptorIndex == 0)
                return;

            UTF8PoolEntry nameUTF = ((UTF8PoolEntry)pool[nameIndex - 1]);
            name = nameUTF.Data;
            UTF8PoolEntry typeUTF = ((UTF8PoolEntry)pool[descriptorIndex - 1]);
            type = typeUTF.Data;
            resolved = true;
        }

        /// <summary>
        /// Reverses Resolve by writing the current Name and Type into their text entries. There is
        /// no zero check, so a zero index reaches position -1 and throws IndexOutOfRangeException.
        /// Because the pool array holds shared objects, every entry using those text entries sees
        /// the new text.
        /// </summary>
        public void Commit(PoolEntry[] pool)
        {
            ((UTF8PoolEntry)pool[nameIndex - 1]).Data = name;
            ((UTF8PoolEntry)pool[descriptorIndex - 1]).Data = type;
            resolved = true;
        }

        public override string ValueView { get { return ToString(); } }
        public ushort NameIndex { get => nameIndex; set => nameIndex = value; }
        public ushort DescriptorIndex { get => descriptorIndex; set => descriptorIndex = value; }
        public string Name { get => name; set => name = value; }
        public string Type { get => type; set => type = value; }
    }

    /// <summary>
    /// Method reference resolved like the one-based field reference: the class entry and the
    /// name-and-type entry are each resolved, then their text is copied, and the casts throw
    /// InvalidCastException if either index points at an entry of another kind.
    /// </summary>
    public class MethodReferencePoolEntry : PoolEntry
    {
        private ushort classIndex; //constant_class
        private ushort nameAndTypeIndex;
        private string className;
        private string name;
        private string type;

        public MethodReferencePoolEntry():base()
        {
            Tag = CONSTANT_Methodref;
        }

        public override void Output(PrimitiveBag pb)
        {
            pb.Put(Tag);
            pb.PutUnsignedShort(classIndex);
            pb.PutUnsignedShort(nameAndTypeIndex);
        }

        public void Input(PrimitiveBag pb)
        {
            classIndex = pb.GetUnsignedShort();
            nameAndTypeIndex = pb.GetUnsignedShort();
        }

        public override void Resolve(PoolEntry[] pool)
        {
            ClassPoolEntry cpe = (ClassPoolEntry)pool[classIndex - 1];
            NameAndTypePoolEntry ntpe = (NameAndTypePoolEntry)pool[nameAndTypeIndex - 1];                                    
            cpe.Resolve(pool);
            ntpe.Resolve(pool);             
            className = cpe.ClassName;
            name = ntpe.Name;
            type = ntpe.Type;           
            resolved = true;
        }

        public override string ToString()
        {
            return TypeDescription + " : Class Index = " + classIndex + " , Name And Type Index = " + nameAndTypeIndex;
        }

        /// <summary>
        /// Appends "()" to mark a method; e.g. type "(I)V", class a.b.C and name run give "(I)V
        /// a.b.C.run()". Before Resolve, the raw index text is shown.
        /// </summary>
        public override string ValueView
        {
            get
            {
                string val = ToString();
                if (className != null && name != null)
                {
                    val = type + " " + className + "." + name + "()";
                }
                return val;
            }
        }

        public string ClassName { get => className; set => className = value; }
        public string Type { get => type; set => type = value; }
        public string Name { get => name; set => name = value; }

        public ushort ClassIndex { get => classIndex; set => classIndex = value; }
        public ushort NameAndTypeIndex { get => nameAndTypeIndex; set => nameAndTypeIndex = value; }
    }

    /// <summary>
    /// The stored name may use slashes or dots: Resolve stores the text as read, the ClassName
    /// setter stores dots, and the InternalClassName setter stores slashes, while each getter
    /// converts to its own form.
    /// </summary>
    public class ClassPoolEntry : PoolEntry
    {
        private string className;        
        private ushort nameIndex; //constant_utf8

        public ClassPoolEntry() : base()
        {
            Tag = CONSTANT_Class;
        }

        public ushort GetNameIndex() {
            return nameIndex;
        }

        public override string ToString()
        {
            return TypeDescription + " : Name Index = " + nameIndex + " (" + ClassName + ")";
        }
        public override void Output(PrimitiveBag pb)
        {
            pb.Put(Tag);
            pb.PutUnsignedShort(nameIndex);
        }

        public void Input(PrimitiveBag pb)
        {            
            nameIndex = pb.GetUnsignedShort();            
        }

        /// <summary>
        /// Stores the text exactly as read, e.g. "a/b/C"; ClassName then returns "a.b.C" and
        /// InternalClassName returns "a/b/C".
        /// </summary>
        public override void Resolve(PoolEntry[] pool)
        {
            if (resolved)
                return;
            if (nameIndex == 0)
                return;
            UTF8PoolEntry utf = ((UTF8PoolEntry)pool[nameIndex - 1]);
            className = utf.Data;
            resolved = true;
        }

        /// <summary>
        /// Writes the slash form back into the text entry, so a name set as "a.b.C" is committed as
        /// "a/b/C"; like the name-and-type Commit, it has no zero-index check.
        /// </summary>
        public void Commit(PoolEntry [] pool)
        {
            ((UTF8PoolEntry)pool[nameIndex - 1]).Data = InternalClassName;
            resolved = true;
        }

        public string InternalClassName { get => className!= null ? className.Replace('.','/') : null; set => className = value != null ? value.Replace('.', '/') : null; }
        public string ClassName
        {
            get => className != null ?  className.Replace('/','.') : null; 
            set => className = value!=null ? value.Replace('/','.') : null; 
        }

        public string PackageName
        {
            get
            {
                string val = "";
                StringBuilder cn = new(ClassName);
                // A leading bracket run is skipped along with one more character. For example,
                // "a.b.C" has its last dot at 3, is cut to "a.b" and returned whole. "[La.b.C;"
                // has one bracket, so prefixLength becomes 2; the text is cut at the dot at 5 to
                // "[La.b", and "a.b" is returned. A name with no dot, or a null name, gives "".
                int prefixLength = ArrayDimensions;
                
                var lastPeriod = cn.ToString().LastIndexOf('.');
                if (lastPeriod == -1)
                    return val;
                if (prefixLength > 0)
                {
                    prefixLength++; //to remove the dot character.
                }
                cn.Length = lastPeriod;                
                val = cn.ToString().Substring(prefixLength);
                return val;
            }
            // Replaces the old package text in place: it removes as many characters as the current
            // PackageName has, starting after the array prefix, then inserts the new value. For
            // example, "a.b.C" set to "x.y" gives "x.y.C", and "[La.b.C;" gives "[Lx.y.C;". The
            // result goes through the ClassName setter, so it is stored in dot form.
            set
            {
                /*
                 * To handle the case where the package name has to be 
                 * changed
                 */
                string oldpn = PackageName;
                string name = ClassName;                                                
                int idx = ArrayDimensions;
                int len = oldpn.Length;
                StringBuilder cn = new(name);
                if (idx > 0)
                {
                    idx++;
                }
                cn.Remove(idx, len);
                cn.Insert(idx, value);
                ClassName = cn.ToString();
            }
        }

        public bool IsArray
        {
            get
            {
                bool c = false;
                if (ArrayDimensions > 0)
                {
                    c =  true;
                }
                return c;
            }
        }

        /// <summary>
        /// Counts leading '[' characters; the break stops the loop at the end of a name made only
        /// of brackets, so "[[" gives 2 without reading past the end, and "[[I" also gives 2.
        /// </summary>
        public int ArrayDimensions
        {
            get
            {
                int idx = 0;
                if (className == null || className.Length==0)
                    return 0;
                while (className[idx] == '[')
                {
                    idx++;
                    if (idx == className.Length)
                        break;
                }                
                return idx;
            }           
        }

        public ushort NameIndex { get => nameIndex; set => nameIndex = value; }

        /// <summary>
        /// Returns className as stored, without converting slashes or dots, and falls back to
        /// ToString when it is null.
        /// </summary>
        public override string ValueView
        {
            get
            {
                string val = ToString();
                if (className != null)
                {
                    val = className;
                }
                return val;
            }
        }
    }

    /// <summary>
    /// Method type entry with one index to a text entry holding a descriptor, which Resolve copies
    /// in behind the same zero-index and already-resolved guards as the class entry.
    /// </summary>
    public class MethodTypePoolEntry : PoolEntry
    {
        ushort descriptorIndex;
        string descriptor;

        public MethodTypePoolEntry() : base()
        {
            Tag = CONSTANT_MethodType;
        }

        public override void Output(PrimitiveBag pb)
        {
            pb.Put(Tag);
            pb.PutUnsignedShort(descriptorIndex);
        }

        public void Input(PrimitiveBag pb)
        {
            descriptorIndex = pb.GetUnsignedShort();
        }

        public override void Resolve(PoolEntry[] pool)
        {
            if (resolved)
                return;

            if (descriptorIndex == 0)
                return;
            UTF8PoolEntry utf = ((UTF8PoolEntry)pool[descriptorIndex - 1]);
            descriptor = utf.Data;
            resolved = true;
        }

        public override string ToString()
        {
            return TypeDescription + " : Descriptor Index = " + descriptorIndex + " (" + Descriptor + ")";
        }

        public ushort DescriptorIndex { get => descriptorIndex; set => descriptorIndex = value; }
        public string Descriptor { get => descriptor; set => descriptor = value; }
    }

    /// <summary>
    /// Same shape as DynamicPoolEntry: a bootstrap-method table index and a name-and-type index,
    /// with Resolve keeping a reference to the name-and-type entry without resolving it.
    /// </summary>
    public class InvokeDynamicPoolEntry : PoolEntry {
        ushort bootstrapMethodIndex;
        ushort nameAndTypeIndex;
        NameAndTypePoolEntry nameAndType;

        public InvokeDynamicPoolEntry() : base() {
            Tag = CONSTANT_InvokeDynamic;
        }

        public override void Output(PrimitiveBag pb)
        {
            pb.Put(Tag);
            pb.PutUnsignedShort(bootstrapMethodIndex);
            pb.PutUnsignedShort(nameAndTypeIndex);
        }

        public void Input(PrimitiveBag pb)
        {
            bootstrapMethodIndex = pb.GetUnsignedShort();
            nameAndTypeIndex = pb.GetUnsignedShort();
        }

        public override void Resolve(PoolEntry[] pool)
        {
            if (resolved)
                return;
            if (nameAndTypeIndex == 0)
                return;            
            nameAndType = (NameAndTypePoolEntry)pool[nameAndTypeIndex - 1];            
            resolved = true;
        }

        public override string ToString()
        {
            return TypeDescription + "BSM Table Index: " + bootstrapMethodIndex + " : Name and Type Index = " + nameAndTypeIndex + " (" + nameAndType?.ToString() + ")";
        }

        public ushort BootstrapMethodIndex { get => bootstrapMethodIndex; set => bootstrapMethodIndex = value; }
        public ushort NameAndTypeIndex { get => nameAndTypeIndex; set => nameAndTypeIndex = value; }
        public NameAndTypePoolEntry NameAndType { get => nameAndType; set => nameAndType = value; }
    }

    /// <summary>
    /// Method handle made of a kind byte and an index to a pool entry of any kind, stored as a
    /// plain PoolEntry; the kind is REF_invokeStatic until Input reads one.
    /// </summary>
    public class MethodHandlePoolEntry : PoolEntry
    {
        ushort referenceIndex;
        PoolEntry reference;
        BCEMethodHandleKind referenceKind = BCEMethodHandleKind.REF_invokeStatic;

        public MethodHandlePoolEntry() : base()
        {
            Tag = CONSTANT_MethodHandle;
        }

        public override void Output(PrimitiveBag pb)
        {
            pb.Put(Tag);
            pb.Put((byte)referenceKind);
            pb.PutUnsignedShort(referenceIndex);
        }

        public void Input(PrimitiveBag pb)
        {
            referenceKind = (BCEMethodHandleKind)pb.Get();
            referenceIndex = pb.GetUnsignedShort();
        }

        public override string ToString()
        {
            return TypeDescription + ": Reference Kind: " + ReferenceKind + " : Reference Index = " + referenceIndex
                + " (" + Reference?.ToString() + ")";
        }

        /// <summary>
        /// Looks up the target without resolving it and without a zero check, so an index of 0
        /// reaches position -1 and throws IndexOutOfRangeException.
        /// </summary>
        public override void Resolve(PoolEntry[] pool)
        {
            if (resolved)
                return;
            reference = pool[referenceIndex - 1];          
            resolved = true;
        }

        public BCEMethodHandleKind ReferenceKind { get => referenceKind; set => referenceKind = value; }
        public ushort ReferenceIndex { get => referenceIndex; set => referenceIndex = value; }

        public override string ValueView
        {
            get
            {
                return ToString();
            }
        }

        public PoolEntry Reference { get => reference; set => reference = value; }
    }
}
