/*
 * Converts the raw bytes of named attributes into typed objects, and converts those objects back
 * into bytes. Every constructor sets Name. A constructor that takes a GenericAttributeInfo copies
 * that attribute's Data into a PrimitiveBag, flips the bag, and decodes counts and unsigned shorts
 * in order. Output always calls the base Output first, then writes a body length with PutInt, then
 * the body. The table and fixed-field decoders catch BagUnderflowException, print a message and
 * keep whatever was read before the data ran out; the annotation decoders let it propagate. The
 * annotation classes share one base class per layout and differ only in Name and in the
 * parameterTypeLoad flag.
 */
using System;
using System.Collections.Generic;
using RENSAREN.IO.DataBag;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// A class to represent the local variable type attribute info.
    ///
    /// This is an optional attribute.
    /// </summary>
    public class LocalVariableTypeTableAttributeInfo : AttributeInfo
    {
        /// <summary>
        /// Holds the entries decoded from, or written to, the attribute body. The list is shared by
        /// reference with whatever list is passed in through the constructor, SetEntries or
        /// Entries.
        /// </summary>
        private List<LocalVariableTableEntry> entries =
            new List<LocalVariableTableEntry>();

        public LocalVariableTypeTableAttributeInfo() : base()
        {
            Name = "LocalVariableTypeTable";
        }

        /// <summary>
        /// Decodes a ushort count followed by that many entries. Each entry is read by
        /// LocalVariableTableEntry.GenericInput from the same bag, so the read position advances
        /// one entry at a time.
        /// </summary>
        public LocalVariableTypeTableAttributeInfo(GenericAttributeInfo gai) : base()
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            int count = 0;
            int index = 0;
            LocalVariableTableEntry lvt = null;

            pb.Put(gai.Data);
            // Put and then Flip must come before the first Get; every bag-based decoder in this
            // file keeps this order.
            pb.Flip();

            Name = "LocalVariableTypeTable";
            NameIndex = gai.NameIndex;

            try
            {
                count = pb.GetUnsignedShort();
                entries.Clear();
                for (index = 0; index < count; index++)
                {
                    lvt = new LocalVariableTableEntry();
                    lvt.GenericInput(pb);
                    // If the bag underflows, the entries read before the failure stay in the list
                    // and the rest are dropped; the object is still constructed.
                    entries.Add(lvt);
                }
            }
            catch (BagUnderflowException)
            {
                Console.WriteLine("Could not determine variable attribute info.");
            }
        }

        /// <summary>
        /// Keeps the caller's list itself rather than a copy, so later changes to that list appear
        /// in Output.
        /// </summary>
        public LocalVariableTypeTableAttributeInfo(
            List<LocalVariableTableEntry> entries) : base()
        {
            Name = "LocalVariableTypeTable";
            this.entries = entries;
        }

        public void SetEntries(List<LocalVariableTableEntry> entries)
        {
            this.entries = entries;
        }

        public List<LocalVariableTableEntry> GetEntries()
        {
            return entries;
        }

        /// <summary>
        /// Output the data for this attribute information.
        ///
        /// Don't forget the call the super() method.
        /// </summary>
        public override void Output(PrimitiveBag pb)
        {
            int index = 0;
            // The body length is 2 bytes for the count plus 10 per entry, so 3 entries give 32.
            // This matches the bytes actually written only if GenericOutput writes 10 bytes per
            // entry.
            int length = entries.Count * 10 + 2;

            base.Output(pb);
            pb.PutInt(length);

            // The count is narrowed to ushort, so it can represent at most 65535 entries.
            pb.PutUnsignedShort((ushort)entries.Count);
            for (index = 0; index < entries.Count; index++)
            {
                entries[index].GenericOutput(pb);
            }
        }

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

    /// <summary>
    /// A class to represent the line number table attribute info.
    ///
    /// Optional class for line number debug info.
    /// </summary>
    public class LineNumberTableAttributeInfo : AttributeInfo
    {
        /// <summary>
        /// This is null after the parameterless constructor; it must be set before Output, which
        /// reads entries.Length.
        /// </summary>
        private LineNumberTableEntry[] entries;

        public LineNumberTableAttributeInfo() : base()
        {
            Name = "LineNumberTable";
        }

        /// <summary>
        /// Decodes a ushort count, then two ushorts per entry: a PC followed by a line number.
        /// </summary>
        public LineNumberTableAttributeInfo(GenericAttributeInfo gai) : base()
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            int index = 0;
            int length = 0;
            LineNumberTableEntry lnte = null;

            pb.Put(gai.Data);
            pb.Flip();

            Name = "LineNumberTable";
            NameIndex = gai.NameIndex;

            try
            {
                length = pb.GetUnsignedShort();
                // The array is sized from the count before any entry is read, so if the data ends
                // early the remaining slots stay null.
                entries = new LineNumberTableEntry[length];
                for (index = 0; index < length; index++)
                {
                    // Object-initializer assignments run in the order written, so PC takes the
                    // first ushort and LineNumber the second.
                    lnte = new LineNumberTableEntry(
                        new Nop {PC = pb.GetUnsignedShort(),
                            LineNumber = pb.GetUnsignedShort()});
                    entries[index] = lnte;
                }
            }
            catch (BagUnderflowException)
            {
                Console.WriteLine("Could not determine line number attribute info.");
            }
        }

        /// <summary>
        /// Stores the caller's array itself, not a copy.
        /// </summary>
        public LineNumberTableAttributeInfo(LineNumberTableEntry[] entries) : base()
        {
            Name = "LineNumberTable";
            this.entries = entries;
        }

        public void SetEntries(LineNumberTableEntry[] entries)
        {
            this.entries = entries;
        }

        public LineNumberTableEntry[] GetEntries()
        {
            return entries;
        }

        /// <summary>
        /// Output the data for this attribute information.
        ///
        /// Don't forget the call the super() method.
        /// </summary>
        public override void Output(PrimitiveBag pb)
        {
            int index = 0;
            // The body length is 2 bytes for the count plus 4 per entry (two ushorts each), so 5
            // entries give 22.
            int length = entries.Length * 4 + 2;

            base.Output(pb);
            pb.PutInt(length);

            pb.PutUnsignedShort((ushort)entries.Length);
            for (index = 0; index < entries.Length; index++)
            {
                // StartPc and LineNumber are written in the same order the decoding constructor
                // reads them.
                pb.PutUnsignedShort(entries[index].StartPc);
                pb.PutUnsignedShort(entries[index].LineNumber);
            }
        }

        public LineNumberTableEntry[] Entries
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

    /// <summary>
    /// A class to represent the inner classes attribute.
    ///
    /// This is an optional class.
    /// </summary>
    public class InnerClassesAttributeInfo : AttributeInfo
    {
        /// <summary>
        /// Starts with an empty array so Output works immediately and writes a zero count with a
        /// body length of 2.
        /// </summary>
        public InnerClassesAttributeInfo() : base()
        {
            Name = "InnerClasses";
            this.InnerClasses = new InnerClassEntry[0];
        }

        public InnerClassesAttributeInfo(InnerClassEntry[] entries) : base()
        {
            Name = "InnerClasses";
            this.InnerClasses = entries;
        }

        /// <summary>
        /// Each entry is four ushorts read in this order: inner class info index, outer class info
        /// index, inner name index, access flags.
        /// </summary>
        public InnerClassesAttributeInfo(GenericAttributeInfo gai) : base()
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            int size = 0;
            int index = 0;
            InnerClassEntry ice = null;

            pb.Put(gai.Data);
            pb.Flip();

            Name = "InnerClasses";
            NameIndex = gai.NameIndex;

            try
            {
                size = pb.GetUnsignedShort();
                // The array is sized from the count before reading; if the bag underflows, the
                // later slots stay null.
                InnerClasses = new InnerClassEntry[size];
                for (index = 0; index < size; index++)
                {
                    ice = new InnerClassEntry();
                    ice.InnerClassInfoIndex = pb.GetUnsignedShort();
                    ice.OuterClassInfoIndex = pb.GetUnsignedShort();
                    ice.InnerNameIndex = pb.GetUnsignedShort();
                    ice.InnerClassAccessFlags = pb.GetUnsignedShort();
                    InnerClasses[index] = ice;
                }
            }
            catch (BagUnderflowException)
            {
                Console.WriteLine("Could not determine inner classes attribute info.");
            }
        }

        /// <summary>
        /// Output the data for this attribute information.
        /// </summary>
        public override void Output(PrimitiveBag pb)
        {
            int index = 0;
            // The body length is 8 bytes per entry (four ushorts) plus 2 for the count, so 2
            // entries give 18.
            int length = InnerClasses.Length * 8 + 2;

            base.Output(pb);
            pb.PutInt(length);

            pb.PutUnsignedShort((ushort)InnerClasses.Length);
            for (index = 0; index < InnerClasses.Length; index++)
            {
                // The four fields are written in the same order the decoding constructor reads
                // them.
                pb.PutUnsignedShort(InnerClasses[index].InnerClassInfoIndex);
                pb.PutUnsignedShort(InnerClasses[index].OuterClassInfoIndex);
                pb.PutUnsignedShort(InnerClasses[index].InnerNameIndex);
                pb.PutUnsignedShort(InnerClasses[index].InnerClassAccessFlags);
            }
        }

        public InnerClassEntry[] InnerClasses { get; set; }
    }

    /// <summary>
    /// A class to represent an entry in the inner classes attribute.
    /// </summary>
    public class InnerClassEntry
    {
        public ushort InnerClassInfoIndex { get; set; }
        public ushort OuterClassInfoIndex { get; set; }
        public ushort InnerNameIndex { get; set; }
        public ushort InnerClassAccessFlags { get; set; }

        public InnerClassEntry()
        {
        }
    }

    /// <summary>
    /// A class to represent the enclosing method attribute.
    ///
    /// This is an optional class.
    /// </summary>
    public class EnclosingMethodAttributeInfo : AttributeInfo
    {
        /// <summary>
        /// Both indexes start at zero so Output always has two values to write.
        /// </summary>
        public EnclosingMethodAttributeInfo() : base()
        {
            Name = "EnclosingMethod";
            ClassIndex = 0;
            MethodIndex = 0;
        }

        /// <summary>
        /// Reads the class index, then the method index; if the bag underflows, any index not yet
        /// read keeps its default of zero.
        /// </summary>
        public EnclosingMethodAttributeInfo(GenericAttributeInfo gai) : base()
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);

            pb.Put(gai.Data);
            pb.Flip();

            Name = "EnclosingMethod";
            NameIndex = gai.NameIndex;

            try
            {
                ClassIndex = pb.GetUnsignedShort();
                MethodIndex = pb.GetUnsignedShort();
            }
            catch (BagUnderflowException)
            {
                Console.WriteLine("Could not determine EnclosingMethod attribute info.");
            }
        }

        /// <summary>
        /// Output the data for this attribute information.
        /// </summary>
        public override void Output(PrimitiveBag pb)
        {
            base.Output(pb);
            // The body length is fixed at 4 because the body is exactly two ushorts.
            pb.PutInt(4);
            pb.PutUnsignedShort(ClassIndex);
            pb.PutUnsignedShort(MethodIndex);
        }

        public ushort ClassIndex { get; set; }
        public ushort MethodIndex { get; set; }
    }

    /// <summary>
    /// A class to represent the nest host attribute.
    ///
    /// This is an optional class.
    /// </summary>
    public class NestHostAttributeInfo : AttributeInfo
    {
        public NestHostAttributeInfo() : base()
        {
            Name = "NestHost";
            HostClassIndex = 0;
        }

        /// <summary>
        /// Reads the single host class index; if the bag underflows, it stays zero.
        /// </summary>
        public NestHostAttributeInfo(GenericAttributeInfo gai) : base()
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);

            pb.Put(gai.Data);
            pb.Flip();

            Name = "NestHost";
            NameIndex = gai.NameIndex;

            try
            {
                HostClassIndex = pb.GetUnsignedShort();
            }
            catch (BagUnderflowException)
            {
                Console.WriteLine("Could not determine NestHost attribute info.");
            }
        }

        /// <summary>
        /// Output the data for this attribute information.
        /// </summary>
        public override void Output(PrimitiveBag pb)
        {
            base.Output(pb);
            // The body length is fixed at 2 because the body is exactly one ushort.
            pb.PutInt(2);
            pb.PutUnsignedShort(HostClassIndex);
        }

        public ushort HostClassIndex { get; set; }
    }

    /// <summary>
    /// A class to represent the nest members attributes.
    ///
    /// Optional attribute.
    /// </summary>
    public class NestMembersAttributeInfo : AttributeInfo
    {
        /// <summary>
        /// Counts the indexes in use. The constructor and AddClassIndex keep it equal to
        /// classIndexTable.Length, and Output loops on this count rather than on the array length.
        /// </summary>
        private int numberOfClasses = 0;
        private ushort[] classIndexTable = new ushort[0];

        public NestMembersAttributeInfo() : base()
        {
            Name = "NestMembers";
        }

        /// <summary>
        /// Decodes a ushort count, then one ushort class index per class.
        /// </summary>
        public NestMembersAttributeInfo(GenericAttributeInfo gai) : base()
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            int index = 0;

            pb.Put(gai.Data);
            pb.Flip();

            Name = "NestMembers";
            NameIndex = gai.NameIndex;

            try
            {
                numberOfClasses = pb.GetUnsignedShort();
                classIndexTable = new ushort[numberOfClasses];

                for (index = 0; index < numberOfClasses; index++)
                {
                    classIndexTable[index] = pb.GetUnsignedShort();
                }
            }
            catch (BagUnderflowException)
            {
                Console.WriteLine(
                    "Could not determine NestMembers attribute information.");
            }
        }

        /// <summary>
        /// Grows the table by one slot, copying the old indexes into a new array on every call. For
        /// example, adding 7 to [3, 5] gives [3, 5, 7] and a count of 3. Duplicates are not
        /// checked.
        /// </summary>
        public void AddClassIndex(ushort index)
        {
            ushort[] buffer = new ushort[numberOfClasses + 1];

            if (numberOfClasses > 0)
            {
                Array.Copy(classIndexTable, 0, buffer, 0, numberOfClasses);
            }
            buffer[numberOfClasses] = index;
            numberOfClasses = (ushort)buffer.Length;
            classIndexTable = buffer;
        }

        /// <summary>
        /// Output the data for this attribute information.
        /// </summary>
        public override void Output(PrimitiveBag pb)
        {
            int index = 0;
            // The body length is 2 bytes per index plus 2 for the count, so 3 indexes give 8.
            int length = (numberOfClasses * 2) + 2;

            base.Output(pb);
            pb.PutInt(length);

            pb.PutUnsignedShort((ushort)numberOfClasses);

            for (index = 0; index < numberOfClasses; index++)
            {
                pb.PutUnsignedShort(classIndexTable[index]);
            }
        }

        /// <summary>
        /// Returns the stored array itself; a caller's changes to its elements affect Output, but
        /// the count is unaffected.
        /// </summary>
        public ushort[] GetClassIndexTable()
        {
            return classIndexTable;
        }
    }

    /// <summary>
    /// A class to represent the sourceDebugExtension attribute.
    ///
    /// Optional class that allows for extended debugging output to be
    /// created by the compilation system for debugging purposes. The
    /// nature of the data is based on the system that generated the
    /// information.
    /// </summary>
    public class SourceDebugExtensionAttributeInfo : AttributeInfo
    {
        /// <summary>
        /// Starts empty so Output works without any data and writes a zero length.
        /// </summary>
        private byte[] data = new byte[0];

        public SourceDebugExtensionAttributeInfo() : base()
        {
            Name = "SourceDebugExtension";
        }

        /// <summary>
        /// Copies the raw bytes with no decoding; null or empty Data leaves the empty array in
        /// place.
        /// </summary>
        public SourceDebugExtensionAttributeInfo(GenericAttributeInfo gai) : base()
        {
            Name = "SourceDebugExtension";
            NameIndex = gai.NameIndex;

            if ((gai.Data != null) && (gai.Data.Length > 0))
            {
                data = new byte[gai.Data.Length];

                Array.Copy(gai.Data, data, gai.Data.Length);
            }
        }

        /// <summary>
        /// Output the data for this attribute information.
        /// </summary>
        public override void Output(PrimitiveBag pb)
        {
            base.Output(pb);
            // The body length is simply the byte count of the raw data.
            pb.PutInt(data.Length);
            pb.Put(data);
        }

        public byte[] Data
        {
            get
            {
                return data;
            }
            set
            {
                // A null value becomes an empty array; any other array is kept by reference,
                // unlike the copy made in the decoding constructor.
                data = ((value != null) ? value : new byte[0]);
            }
        }
    }

    /// <summary>
    /// A class to represent the base class for the annotation attributes. The
    /// base class provides for all of the information needed except the
    /// naming of the attribute itself.
    /// </summary>
    public class BaseAnnotationsAttributeInfo : AttributeInfo
    {
        /// <summary>
        /// Holds the number of parameter slots; it is read and written only when parameterTypeLoad
        /// is set.
        /// </summary>
        private int paramCount = 0;
        /// <summary>
        /// Selects the layout. When false, the body is a ushort count and a flat list of
        /// annotations. When true, it is a one-byte parameter count, then for each parameter a
        /// ushort count followed by its annotations. Subclasses must set this flag before calling
        /// AnnotationAbsorb, because that method reads it.
        /// </summary>
        protected bool parameterTypeLoad = false;

        private List<BCEAnnotationEntry> entries =
            new List<BCEAnnotationEntry>();

        public BaseAnnotationsAttributeInfo() : base()
        {
            Name = "BaseAnnotations";
        }

        /// <summary>
        /// Decodes while parameterTypeLoad is still false, so the flat layout is used.
        /// </summary>
        public BaseAnnotationsAttributeInfo(GenericAttributeInfo gai) : base()
        {
            Name = "BaseAnnotations";
            AnnotationAbsorb(gai);
        }

        /// <summary>
        /// Builds the body in a separate bag first, so its byte length is known and can be written
        /// right after the base output.
        /// </summary>
        public override void Output(PrimitiveBag pb)
        {
            byte[] buffer = null;
            PrimitiveBag pbi = new PrimitiveBag();
            List<BCEAnnotationEntry> list = new List<BCEAnnotationEntry>();

            if (parameterTypeLoad)
            {
                // Narrowed to a byte, so ParamCount must be at most 255.
                pbi.Put((byte)paramCount);

                // Groups entries by Position: for each parameter index, the matching entries are
                // counted and then written in list order. With ParamCount 2 and entries at
                // positions 0, 1, 0, the output is 2, then count 2 with both position-0 entries,
                // then count 1 with the position-1 entry. Entries whose Position is not below
                // ParamCount are not written.
                for (int index = 0; index < paramCount; index++)
                {
                    list.Clear();

                    foreach (BCEAnnotationEntry target in entries)
                    {
                        if (target.Position == index)
                        {
                            list.Add(target);
                        }
                    }

                    pbi.PutUnsignedShort((ushort)list.Count);
                    foreach (BCEAnnotationEntry target in list)
                    {
                        AnnotationTool.OutputAnnotationEntry(pbi, target);
                    }
                }
            }
            else
            {
                // In the flat layout, Position is ignored and every entry is written in list
                // order.
                pbi.PutUnsignedShort((ushort)entries.Count);
                foreach (BCEAnnotationEntry target in entries)
                {
                    AnnotationTool.OutputAnnotationEntry(pbi, target);
                }
            }

            buffer = pbi.Bytes;
            base.Output(pb);
            pb.PutInt(buffer.Length);
            pb.Put(buffer);
        }

        public List<BCEAnnotationEntry> Entries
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

        public int ParamCount
        {
            get
            {
                return paramCount;
            }
            set
            {
                paramCount = value;
            }
        }

        /// <summary>
        /// Appends decoded entries to the existing list without clearing it. There is no try block,
        /// so a BagUnderflowException reaches the caller. AnnotationTool.InputAnnotationEntry must
        /// consume exactly one entry per call for the counts to line up.
        /// </summary>
        protected void AnnotationAbsorb(GenericAttributeInfo gai)
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            int size = 0;
            BCEAnnotationEntry target = null;

            pb.Put(gai.Data);
            pb.Flip();
            NameIndex = gai.NameIndex;

            if (parameterTypeLoad)
            {
                paramCount = pb.Get();

                for (int index = 0; index < paramCount; index++)
                {
                    size = pb.GetUnsignedShort();
                    for (int siInd = 0; siInd < size; siInd++)
                    {
                        target = new BCEAnnotationEntry();
                        // Records the parameter index on each entry so Output can regroup the
                        // entries by parameter.
                        target.Position = (ushort)index;
                        AnnotationTool.InputAnnotationEntry(pb, target);
                        entries.Add(target);
                    }
                }
            }
            else
            {
                size = pb.GetUnsignedShort();
                for (int index = 0; index < size; index++)
                {
                    target = new BCEAnnotationEntry();
                    AnnotationTool.InputAnnotationEntry(pb, target);
                    entries.Add(target);
                }
            }
        }
    }

    /// <summary>
    /// A class to represent the RuntimeVisibleAnnotations attribute.
    ///
    /// Optional class for describing annotations. This is a version
    /// of the class that is visible at runtime.
    /// </summary>
    public class RuntimeVisibleAnnotationsAttributeInfo :
        BaseAnnotationsAttributeInfo
    {
        public RuntimeVisibleAnnotationsAttributeInfo() : base()
        {
            Name = "RuntimeVisibleAnnotations";
        }

        /// <summary>
        /// Calls the parameterless base constructor rather than the decoding one, so the data is
        /// decoded only once, after Name has been replaced.
        /// </summary>
        public RuntimeVisibleAnnotationsAttributeInfo(GenericAttributeInfo gai) :
            base()
        {
            Name = "RuntimeVisibleAnnotations";
            AnnotationAbsorb(gai);
        }
    }

    /// <summary>
    /// A class to represent the RuntimeVisibleParameterAnnotations attribute.
    ///
    /// Optional class for describing annotations as parmeters. This is a
    /// version of the class that is visible at runtime.
    /// </summary>
    public class RuntimeVisibleParameterAnnotationsAttributeInfo :
        BaseAnnotationsAttributeInfo
    {
        public RuntimeVisibleParameterAnnotationsAttributeInfo() : base()
        {
            Name = "RuntimeVisibleParameterAnnotations";
            parameterTypeLoad = true;
        }

        /// <summary>
        /// Also goes through the parameterless base constructor, so decoding happens only here.
        /// </summary>
        public RuntimeVisibleParameterAnnotationsAttributeInfo(
            GenericAttributeInfo gai) : base()
        {
            Name = "RuntimeVisibleParameterAnnotations";
            // The flag must be set before AnnotationAbsorb; swapping these lines would decode the
            // data with the flat layout.
            parameterTypeLoad = true;
            AnnotationAbsorb(gai);
        }
    }

    /// <summary>
    /// A class to represent the RuntimeInvisibleAnnotations attribute.
    ///
    /// Optional class for describing annotations. This is a version
    /// of the class that is not visible at runtime.
    /// </summary>
    public class RuntimeInvisibleAnnotationsAttributeInfo :
        BaseAnnotationsAttributeInfo
    {
        public RuntimeInvisibleAnnotationsAttributeInfo() : base()
        {
            Name = "RuntimeInvisibleAnnotations";
        }

        public RuntimeInvisibleAnnotationsAttributeInfo(GenericAttributeInfo gai) :
            base()
        {
            Name = "RuntimeInvisibleAnnotations";
            AnnotationAbsorb(gai);
        }
    }

    /// <summary>
    /// A class to represent the RuntimeInvisibleParameterAnnotations attribute.
    ///
    /// Optional class for describing annotations as parmeters. This is a
    /// version of the class that is not visible at runtime.
    /// </summary>
    public class RuntimeInvisibleParameterAnnotationsAttributeInfo :
        BaseAnnotationsAttributeInfo
    {
        public RuntimeInvisibleParameterAnnotationsAttributeInfo() : base()
        {
            Name = "RuntimeInvisibleParameterAnnotations";
            parameterTypeLoad = true;
        }

        public RuntimeInvisibleParameterAnnotationsAttributeInfo(
            GenericAttributeInfo gai) : base()
        {
            Name = "RuntimeInvisibleParameterAnnotations";
            // As with the visible variant, the flag must be set before AnnotationAbsorb runs.
            parameterTypeLoad = true;
            AnnotationAbsorb(gai);
        }
    }

    /// <summary>
    /// A class to represent the base class for the type annotations attributes.
    /// The base class provides for all of the information needed except the
    /// naming of the attribute itself.
    /// </summary>
    public class BaseTypeAnnotationsAttributeInfo : AttributeInfo
    {
        private List<BCETypeAnnotationEntry> entries =
            new List<BCETypeAnnotationEntry>();

        public BaseTypeAnnotationsAttributeInfo() : base()
        {
            Name = "BaseTypeAnnotations";
        }

        public BaseTypeAnnotationsAttributeInfo(GenericAttributeInfo gai) : base()
        {
            Name = "BaseTypeAnnotations";
            TypeAnnotationAbsorb(gai);
        }

        /// <summary>
        /// Each entry is written as its target info followed by its annotation content, matching
        /// the order TypeAnnotationAbsorb reads them. The body is built in a separate bag so its
        /// length can be written first.
        /// </summary>
        public override void Output(PrimitiveBag pb)
        {
            PrimitiveBag pbi = new PrimitiveBag();
            byte[] buffer = null;

            pbi.PutUnsignedShort((ushort)entries.Count);
            foreach (BCETypeAnnotationEntry target in entries)
            {
                target.OutputTargetInfo(pbi);
                AnnotationTool.OutputAnnotationEntry(pbi, target);
            }

            buffer = pbi.Bytes;
            base.Output(pb);
            pb.PutInt(buffer.Length);
            pb.Put(buffer);
        }

        public List<BCETypeAnnotationEntry> Entries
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

        /// <summary>
        /// Reads a ushort count, then the target info and annotation content for each entry. New
        /// entries are appended without clearing the list, and a BagUnderflowException reaches the
        /// caller.
        /// </summary>
        protected void TypeAnnotationAbsorb(GenericAttributeInfo gai)
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            int size = 0;
            BCETypeAnnotationEntry target = null;

            pb.Put(gai.Data);
            pb.Flip();
            NameIndex = gai.NameIndex;

            size = pb.GetUnsignedShort();
            for (int index = 0; index < size; index++)
            {
                target = new BCETypeAnnotationEntry();
                target.InputTargetInfo(pb);
                AnnotationTool.InputAnnotationEntry(pb, target);
                entries.Add(target);
            }
        }
    }

    /// <summary>
    /// A class to represent the RuntimeVisibleTypeAnnotations attribute.
    ///
    /// Optional class for describing type annotations. This is a version
    /// of the class that is visible at runtime.
    /// </summary>
    public class RuntimeVisibleTypeAnnotationsAttributeInfo :
        BaseTypeAnnotationsAttributeInfo
    {
        public RuntimeVisibleTypeAnnotationsAttributeInfo() : base()
        {
            Name = "RuntimeVisibleTypeAnnotations";
        }

        /// <summary>
        /// The parameterless base constructor sets a placeholder Name; the real Name is set here
        /// before decoding.
        /// </summary>
        public RuntimeVisibleTypeAnnotationsAttributeInfo(
            GenericAttributeInfo gai) : base()
        {
            Name = "RuntimeVisibleTypeAnnotations";
            TypeAnnotationAbsorb(gai);
        }
    }

    /// <summary>
    /// A class to represent the RuntimeInvisibleTypeAnnotations attribute.
    ///
    /// Optional class for describing type annotations. This is a version
    /// of the class that is not visible at runtime.
    /// </summary>
    public class RuntimeInvisibleTypeAnnotationsAttributeInfo :
        BaseTypeAnnotationsAttributeInfo
    {
        public RuntimeInvisibleTypeAnnotationsAttributeInfo() : base()
        {
            Name = "RuntimeInvisibleTypeAnnotations";
        }

        public RuntimeInvisibleTypeAnnotationsAttributeInfo(
            GenericAttributeInfo gai) : base()
        {
            Name = "RuntimeInvisibleTypeAnnotations";
            TypeAnnotationAbsorb(gai);
        }
    }

    /// <summary>
    /// A class to represent the AnnotationDefault attribute.
    ///
    /// Optional class for describing default annotation values.
    /// </summary>
    public class AnnotationDefaultAttributeInfo : AttributeInfo
    {
        /// <summary>
        /// Starts as an empty value so Output always has something to write, even when nothing was
        /// decoded.
        /// </summary>
        private BCEAnnotationValue defaultValue = new BCEAnnotationValue();

        public AnnotationDefaultAttributeInfo() : base()
        {
            Name = "AnnotationDefault";
        }

        /// <summary>
        /// Decodes one annotation value from the whole body. Null or empty Data leaves the initial
        /// value in place, and underflow is not caught.
        /// </summary>
        public AnnotationDefaultAttributeInfo(GenericAttributeInfo gai) : base()
        {
            Name = "AnnotationDefault";
            NameIndex = gai.NameIndex;

            if ((gai.Data != null) && (gai.Data.Length > 0))
            {
                PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);

                pb.Put(gai.Data);
                pb.Flip();

                AnnotationTool.InputAnnotationValue(pb, defaultValue);
            }
        }

        /// <summary>
        /// Serializes the value into a separate bag first so its byte length can be written before
        /// it.
        /// </summary>
        public override void Output(PrimitiveBag pb)
        {
            PrimitiveBag pbi = new PrimitiveBag();
            AnnotationTool.OutputAnnotationValue(pbi, defaultValue);
            byte[] buffer = pbi.Bytes;

            base.Output(pb);
            pb.PutInt(buffer.Length);
            pb.Put(buffer);
        }

        public BCEAnnotationValue DefaultValue
        {
            get
            {
                return defaultValue;
            }
            set
            {
                // A null value becomes a fresh value, so defaultValue is never null when Output
                // passes it on.
                defaultValue = ((value != null) ? value :
                    new BCEAnnotationValue());
            }
        }
    }

    /// <summary>
    /// A class to represent the parameter descriptions used by the method
    /// parameters attribute.
    /// </summary>
    public class ParameterEntry
    {
        /// <summary>
        /// Writes two ushorts, the name index and then the access flags, in the same order Input
        /// reads them.
        /// </summary>
        public void Output(PrimitiveBag pb)
        {
            pb.PutUnsignedShort(NameIndex);
            pb.PutUnsignedShort(AccessFlags);
        }

        public void Input(PrimitiveBag pb)
        {
            NameIndex = pb.GetUnsignedShort();
            AccessFlags = pb.GetUnsignedShort();
        }

        public ushort NameIndex { get; set; }
        public ushort AccessFlags { get; set; }
    }

    /// <summary>
    /// A class to represent the MethodParameters attribute.
    ///
    /// Optional for describing method parameters.
    /// </summary>
    public class MethodParametersAttributeInfo : AttributeInfo
    {
        private List<ParameterEntry> parameters = new List<ParameterEntry>();

        public MethodParametersAttributeInfo() : base()
        {
            Name = "MethodParameters";
        }

        /// <summary>
        /// Decodes a one-byte count, then a name index and access flags for each parameter.
        /// </summary>
        public MethodParametersAttributeInfo(GenericAttributeInfo gai) : base()
        {
            int index = 0;
            int size = 0;

            Name = "MethodParameters";
            NameIndex = gai.NameIndex;

            try
            {
                PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
                pb.Put(gai.Data);
                pb.Flip();

                // The count is a single byte here, unlike the ushort counts used by the other
                // attributes in this file.
                size = pb.Get();
                for (index = 0; index < size; index++)
                {
                    ParameterEntry entry = new ParameterEntry();
                    entry.Input(pb);
                    // Each entry is added only after Input returns, so on underflow the parameter
                    // being read is dropped and the earlier ones stay.
                    parameters.Add(entry);
                }
            }
            catch (BagUnderflowException)
            {
                Console.WriteLine(
                    "Could not determine MethodParameters attribute information.");
            }
        }

        /// <summary>
        /// Output the data for this attribute information.
        /// </summary>
        public override void Output(PrimitiveBag pb)
        {
            int index = 0;
            // The body length is 1 byte for the count plus 4 per parameter, so 3 parameters give
            // 13.
            int size = 1 + (parameters.Count * 4);

            base.Output(pb);
            pb.PutInt(size);
            // Narrowed to a byte, so at most 255 parameters can be represented.
            pb.Put((byte)parameters.Count);

            for (index = 0; index < parameters.Count; index++)
            {
                parameters[index].Output(pb);
            }
        }

        /// <summary>
        /// The property has only a getter; callers change the contents through the returned list.
        /// </summary>
        public List<ParameterEntry> Parameters
        {
            get
            {
                return parameters;
            }
        }
    }
}
