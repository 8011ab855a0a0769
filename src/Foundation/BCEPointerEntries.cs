/*
 * Models constant-pool entries that point at other entries, plus one exception-handler record,
 * each able to write itself to and read itself from a PrimitiveBag. Pool entries hold one-based
 * indexes, and Resolve reads the referenced entry at array position index minus one, then copies
 * its text into local fields that ToString and ValueView display. Output writes the tag before the
 * fields, but Input reads only the fields, so the tag must already be consumed when Input is
 * called. The exception record keeps either text labels or program counters, depending on which
 * constructor built it.
 */
using RENSAREN.IO.DataBag;
using System;
using System.Linq;
using System.Text;


namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// Holds one exception-handler record in two forms: four labels for text output and four
    /// unsigned 16-bit program counters for the binary form. Output and Input use only the
    /// counters, and ToString uses only the labels, so each form has to be filled for the path that
    /// reads it.
    /// </summary>
    public class ExceptionTableEntry
    {
        /* 
         * These label variables are needed so that we can produce
         * a textual representation of the entry. When we want to 
         * construct a ExceptionTableEntry label that presupposes that
         * a label table has been already constructed and the constructor
         * needs to have an access to this table indexes into it.
         */
        string startLabel;
        string endLabel;
        string handlerLabel;
        string catchTypeClass;

        /*
         * If this is true then the label variables are used.
         * If this is false the PC indexes above are used.
         */
        bool refine;
        
        ushort startPc;
        ushort endPc;
        ushort handlerPc;
        ushort catchType;

        public ExceptionTableEntry() : base()
        {

        }

        /// <summary>
        /// Sets refine to true; the counters stay at zero, so Output on such an entry writes four
        /// zeros unless the PC properties are assigned first.
        /// </summary>
        public ExceptionTableEntry(String startLabel, String endLabel, String handlerLabel, String catchTypeClass)
        {
            this.startLabel = startLabel;
            this.endLabel = endLabel;
            this.handlerLabel = handlerLabel;
            this.catchTypeClass = catchTypeClass;
            refine = true;
        }

        /// <summary>
        /// Sets refine to false; the labels stay null, and StringBuilder.Append adds nothing for a
        /// null string, so ToString then yields the directive followed only by spaces.
        /// </summary>
        public ExceptionTableEntry(ushort startPc, ushort endPc, ushort handlerPc, ushort catchType)
        {
            this.startPc = startPc;
            this.endPc = endPc;
            this.handlerPc = handlerPc;
            this.catchType = catchType;
            refine = false;
        }

        /// <summary>
        /// Writes the counters in the fixed order start, end, handler, catch type, without
        /// consulting refine; Input reads them back in this same order.
        /// </summary>
        public void Output(PrimitiveBag pb)
        {
            pb.PutUnsignedShort(startPc);
            pb.PutUnsignedShort(endPc);
            pb.PutUnsignedShort(handlerPc);
            pb.PutUnsignedShort(catchType);
        }

        public void Input(PrimitiveBag pb)
        {
            startPc = pb.GetUnsignedShort();
            endPc = pb.GetUnsignedShort();
            handlerPc = pb.GetUnsignedShort();
            catchType = pb.GetUnsignedShort();
        }

        /// <summary>
        /// Builds the line from the label properties alone; for example, labels L1, L2, L3 and
        /// catch type Any give ".exception_handler L1 L2 L3 Any".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(".exception_handler ");
            sb.Append(StartLabel); sb.Append(" ");
            sb.Append(EndLabel); sb.Append(" ");
            sb.Append(HandlerLabel); sb.Append(" ");
            sb.Append(CatchTypeClass);
            return sb.ToString();
        }

        /// <summary>
        /// Returns true if the given catch type corresponds to the "Any" expressed.
        /// </summary>
        /// <param name="catchTypeClass">The class for the catch type.</param>
        /// <returns>true if the given catch type corresponds to the "Any" expressed, false otherwise.</returns>
        public static bool IsCatchAllSentinel(string catchTypeClass)
        {
            // Null, empty and "any" in any casing all count as catch-all, so "ANY" and "Any" both
            // return true.
            return string.IsNullOrEmpty(catchTypeClass) || catchTypeClass.ToLower().Equals("any"); 
        }

        public bool Refine { get => refine; set => refine = value; }
        public ushort StartPc { get => startPc; set => startPc = value; }
        public ushort EndPc { get => endPc; set => endPc = value; }
        public ushort HandlerPc { get => handlerPc; set => handlerPc = value; }
        public ushort CatchType { get => catchType; set => catchType = value; }
        public string StartLabel { get => startLabel; set => startLabel = value; }
        public string EndLabel { get => endLabel; set => endLabel = value; }
        public string HandlerLabel { get => handlerLabel; set => handlerLabel = value; }
        public string CatchTypeClass { get => catchTypeClass; set => catchTypeClass = value; }
    }
    
    
    
    /// <summary>
    /// Field reference holding a class index and a name-and-type index; after Resolve it also holds
    /// the class name, member name and type copied from those two entries.
    /// </summary>
    public class FieldReferencePoolEntry : PoolEntry
    {        
        ushort classIndex;
        ushort nameAndTypeIndex;
        string className;
        string name;
        string type;
        /// <summary>
        /// Chooses how Resolve reads classIndex: when true it is used directly as the array
        /// position and the class entry is not resolved here; otherwise it is one-based and the
        /// class entry is resolved first.
        /// </summary>
        bool local;

        public FieldReferencePoolEntry() : base()
        {
            Tag = CONSTANT_Fieldref;
        }

        public override void Output(PrimitiveBag pb)
        {
            pb.Put(Tag);           
            pb.PutUnsignedShort(classIndex);
            pb.PutUnsignedShort(nameAndTypeIndex);
        }

        /// <summary>
        /// Reads only the two indexes, in the order Output writes them; the tag that Output writes
        /// first is not read here.
        /// </summary>
        public void Input(PrimitiveBag pb)
        {
            classIndex = pb.GetUnsignedShort();
            nameAndTypeIndex = pb.GetUnsignedShort();
        }

        public override string ToString()
        {
            return TypeDescription + " : Class Index = " + classIndex + " , Name And Type Index = " + nameAndTypeIndex;
        }

        /// <summary>
        /// Runs in full on every call without checking resolved, so the names are recomputed each
        /// time. For example, a class entry whose text is "a/b/C" yields className "a.b.C", because
        /// ClassPoolEntry.ClassName turns slashes into dots.
        /// </summary>
        public override void Resolve(PoolEntry[] pool) {          
            ClassPoolEntry cpe = null;            
            // A zero index gives position -1 and throws IndexOutOfRangeException; an entry of
            // another kind at that position throws InvalidCastException.
            NameAndTypePoolEntry ntpe = (NameAndTypePoolEntry)pool[nameAndTypeIndex -1];
            if (local)
            {
                cpe = (ClassPoolEntry)pool[classIndex];
            }
            else
            {
                cpe = (ClassPoolEntry)pool[classIndex - 1];
                cpe.Resolve(pool);
            }
            // If either index of the name-and-type entry is zero, that entry stays unresolved and
            // keeps its empty-string defaults, and those empty strings are what get copied here.
            ntpe.Resolve(pool);
            className = cpe.ClassName;
            name = ntpe.Name;
            type = ntpe.Type;
            resolved = true;
        }

        public override string ValueView
        {
            get
            {
                string val = ToString();
                if (className != null && name!=null)
                {
                    val = type + " " + className + "." + name;
                }
                return val;
            }
        }

        public string ClassName { get => className; set => className = value; }
        public string Name { get => name; set => name = value; }
        public string Type { get => type; set => type = value; }

        public ushort ClassIndex { get => classIndex; set => classIndex = value; }
        public ushort NameAndTypeIndex { get => nameAndTypeIndex; set => nameAndTypeIndex = value; }

        public bool Local { get => local; set => local = value; }
    }
   

    /// <summary>
    /// Same layout and resolution as the field reference, except that classIndex is always
    /// one-based and the class entry is always resolved.
    /// </summary>
    public class InterfaceMethodReferencePoolEntry : PoolEntry
    {
        ushort classIndex;
        ushort nameAndTypeIndex;
        string className;
        string name;
        string type;

        public InterfaceMethodReferencePoolEntry() : base()
        {
            Tag = CONSTANT_InterfaceMethodref;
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

        public override string ToString()
        {
            return TypeDescription + " : Class Index = " + classIndex + " , Name And Type Index = " + nameAndTypeIndex;
        }

        public override void Resolve(PoolEntry[] pool)
        {
            ClassPoolEntry cpe = (ClassPoolEntry)pool[classIndex - 1];
            NameAndTypePoolEntry ntpe = (NameAndTypePoolEntry)pool[nameAndTypeIndex-1];
            cpe.Resolve(pool);
            ntpe.Resolve(pool);
            className = cpe.ClassName;
            name = ntpe.Name;
            type = ntpe.Type;
            resolved = true; 
        }

        public ushort ClassIndex { get => classIndex; set => classIndex = value; }
        public ushort NameAndTypeIndex { get => nameAndTypeIndex; set => nameAndTypeIndex = value; }
        public string ClassName { get => className; set => className = value; }
        public string Name { get => name; set => name = value; }
        public string Type { get => type; set => type = value; }
    }

    public class ModulePoolEntry : PoolEntry
    {
        ushort nameIndex; //constant_utf8
        string moduleName;
        public ModulePoolEntry() : base()
        {
            Tag = CONSTANT_Module;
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

        public override string ToString()
        {
            return TypeDescription + " : Name Index = " + nameIndex + " (" + ModuleName + ")";
        }

        /// <summary>
        /// Returns early once resolved; a zero index leaves the entry unresolved with a null name,
        /// so ValueView keeps returning the ToString text.
        /// </summary>
        public override void Resolve(PoolEntry[] pool)
        {
            if (resolved)
                return;
            if (nameIndex == 0)
                return;
            UTF8PoolEntry utf = ((UTF8PoolEntry)pool[nameIndex - 1]);
            moduleName = utf.Data;
            resolved = true;
        }

        public override string ValueView
        {
            get
            {
                string val = ToString();
                if (moduleName!=null)
                {
                    val = moduleName;
                }
                return val;
            }
        }
        public ushort NameIndex { get => nameIndex; set => nameIndex = value; }
        public string ModuleName { get => moduleName; set => moduleName = value; }
    }

    /// <summary>
    /// Package entry with the same shape as the module entry; the name is kept as read, and
    /// ExternalPackageName returns it with slashes turned into dots, e.g. "a/b" becomes "a.b".
    /// </summary>
    public class PackagePoolEntry : PoolEntry
    {
        ushort nameIndex;//constant_utf8
        string packageName;
        public PackagePoolEntry() : base()
        {
            Tag = CONSTANT_Package;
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

        public override string ToString()
        {
            return TypeDescription + " : Name Index = " + nameIndex + " (" + PackageName + ")";
        }

        public override void Resolve(PoolEntry[] pool)
        {
            if (resolved)
                return;
            if (nameIndex == 0)
                return;
            UTF8PoolEntry utf = ((UTF8PoolEntry)pool[nameIndex - 1]);
            packageName = utf.Data;
            resolved = true;
        }

        public override string ValueView
        {
            get
            {
                string val = ToString();
                if (packageName != null)
                {
                    val = packageName;
                }
                return val;
            }
        }

        public ushort NameIndex { get => nameIndex; set => nameIndex = value; }
        public string PackageName { get => packageName; set => packageName = value; }
        public string ExternalPackageName { get => packageName != null ? packageName.Replace('/','.') : null; }
    }

    /// <summary>
    /// Pairs a bootstrap-method table index with a name-and-type index; Resolve keeps a reference
    /// to the name-and-type entry itself instead of copying its text.
    /// </summary>
    public class DynamicPoolEntry : PoolEntry
    {
        ushort bootstrapMethodIndex;
        ushort nameAndTypeIndex;
        NameAndTypePoolEntry nameAndType;

        public DynamicPoolEntry() : base() {
            Tag = CONSTANT_Dynamic;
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

        /// <summary>
        /// Stores the entry object without resolving it, so its Name and Type may still be empty
        /// strings; the bootstrap index is not looked up here.
        /// </summary>
        public override void Resolve(PoolEntry[] pool)
        {
            if (resolved)
                return;
            if (nameAndTypeIndex == 0)
                return;
            nameAndType = (NameAndTypePoolEntry)pool[nameAndTypeIndex - 1];
            resolved = true;
        }

        /// <summary>
        /// Before Resolve the null-conditional call gives null, which concatenates as nothing, so
        /// the text ends in empty parentheses.
        /// </summary>
        public override string ToString()
        {
            return TypeDescription + "BSM Table Index: " + bootstrapMethodIndex 
                + " : Name and Type Index = " + nameAndTypeIndex 
                + " (" + nameAndType?.ToString() + ")";
        }

        public ushort BootstrapMethodIndex { get => bootstrapMethodIndex; set => bootstrapMethodIndex = value; }
        public ushort NameAndTypeIndex { get => nameAndTypeIndex; set => nameAndTypeIndex = value; }
        public NameAndTypePoolEntry NameAndType { get => nameAndType; set => nameAndType = value; }
    }


}
