/*
 * Decodes and encodes four more attribute kinds in the same pattern as the other attribute
 * classes: Data is copied into a PrimitiveBag, flipped and read, and Output writes the base
 * output, a length and the body. StackMapTable and Record delegate each entry's bytes to other
 * code and build the body in a separate bag, so the written length is that bag's length rather
 * than a computed size. Record components carry nested attributes, which are read as
 * GenericAttributeInfo and written back through each attribute's own Output.
 */
using System;
using System.Text;
using System.Collections.Generic;
using RENSAREN.IO.DataBag;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// A class to represent the signature attribute.
    ///
    /// This is an optional attribute.
    /// </summary>
    public class SignatureAttributeInfo : AttributeInfo
    {
        /// <summary>
        /// Holds a single ushort index, which is zero until it is decoded or set.
        /// </summary>
        private ushort valueIndex;

        public SignatureAttributeInfo() : base()
        {
            Name = "Signature";
        }

        /// <summary>
        /// Reads one ushort; if the bag underflows, valueIndex stays zero.
        /// </summary>
        public SignatureAttributeInfo(GenericAttributeInfo gai) : base()
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);

            pb.Put(gai.Data);
            pb.Flip();

            Name = "Signature";
            NameIndex = gai.NameIndex;

            try
            {
                valueIndex = pb.GetUnsignedShort();
            }
            catch (BagUnderflowException)
            {
                Console.WriteLine("Could not determine signature attribute info");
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
            pb.PutUnsignedShort(valueIndex);
        }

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
    /// A class to represent the stack map table attribute info.
    ///
    /// This is an optional attribute.
    /// </summary>
    public class StackMapTableAttributeInfo : AttributeInfo
    {
        public StackMapTableAttributeInfo() : base()
        {
            Name = "StackMapTable";
            Entries = new List<StackMapFrameEntry>();
        }

        /// <summary>
        /// There is no underflow catch here, so a short body throws from this constructor. After
        /// the ushort count, the bag is handed to each StackMapFrameEntry.Input in turn, so each
        /// call must consume exactly its own frame's bytes.
        /// </summary>
        public StackMapTableAttributeInfo(GenericAttributeInfo gai) : base()
        {
            PrimitiveBag pb = new PrimitiveBag();
            ushort count = 0;
            StackMapFrameEntry smte = null;

            Name = "StackMapTable";
            Entries = new List<StackMapFrameEntry>();
            NameIndex = gai.NameIndex;

            pb.Put(gai.Data);
            pb.Flip();

            count = pb.GetUnsignedShort();
            for (int index = 0; index < count; index++)
            {
                smte = new StackMapFrameEntry();
                smte.Input(pb);
                Entries.Add(smte);
            }
        }

        /// <summary>
        /// Output the data for this attribute information.
        /// </summary>
        public override void Output(PrimitiveBag pb)
        {
            base.Output(pb);

            PrimitiveBag pbi = new PrimitiveBag();

            // The body goes into a separate bag so its length can be written before its bytes.
            pbi.PutUnsignedShort((ushort)Entries.Count);
            foreach (StackMapFrameEntry target in Entries)
            {
                target.Output(pbi);
            }

            pb.PutInt(pbi.Length);
            pb.Put(pbi.Bytes);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Stack Map Information");
            sb.Append("Table Length: ");
            sb.AppendLine(EntryCount.ToString());

            foreach (StackMapFrameEntry target in Entries)
            {
                sb.Append("Frame Entry: ");
                sb.AppendLine(target.ToString());
            }

            // TrimEnd removes the newline left by the last AppendLine.
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Narrowed to ushort, the same narrowing Output applies to the count it writes.
        /// </summary>
        public ushort EntryCount
        {
            get
            {
                return (ushort)Entries.Count;
            }
        }

        public List<StackMapFrameEntry> Entries { get; set; }
    }

    /// <summary>
    /// A class to represent the RecordAttribute attribute.
    ///
    /// Record attributes describe the components of a record class.
    /// </summary>
    public class RecordAttributeInfo : AttributeInfo
    {
        public RecordAttributeInfo() : base()
        {
            Name = "Record";
            Entries = new List<RecordComponentEntry>();
        }

        /// <summary>
        /// Each component is a name index, a descriptor index and an attribute count, followed by
        /// that many attributes. Each attribute is read by GenericAttributeInfo.Input, which must
        /// advance the bag past the whole attribute.
        /// </summary>
        public RecordAttributeInfo(GenericAttributeInfo gai) : base()
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            ushort count = 0;
            RecordComponentEntry entry = null;

            Name = "Record";
            Entries = new List<RecordComponentEntry>();
            NameIndex = gai.NameIndex;

            pb.Put(gai.Data);
            pb.Flip();

            try
            {
                count = pb.GetUnsignedShort();
                for (int index = 0; index < count; index++)
                {
                    ushort attCount = 0;
                    entry = new RecordComponentEntry();
                    entry.NameIndex = pb.GetUnsignedShort();
                    entry.DescriptorIndex = pb.GetUnsignedShort();
                    attCount = pb.GetUnsignedShort();
                    for (int attInd = 0; attInd < attCount; attInd++)
                    {
                        GenericAttributeInfo bgai = new GenericAttributeInfo();
                        bgai.Input(pb);
                        entry.AddAttribute(bgai);
                    }
                    // A component is added only after all its attributes are read, so on underflow
                    // the component being read is dropped and the earlier ones remain.
                    Entries.Add(entry);
                }
            }
            catch (BagUnderflowException)
            {
                Console.WriteLine(
                    "Could not determine record attribute information.");
            }
        }

        /// <summary>
        /// Output the data for this attribute information.
        /// </summary>
        public override void Output(PrimitiveBag pb)
        {
            PrimitiveBag pbi = new PrimitiveBag();

            pbi.PutUnsignedShort((ushort)Entries.Count);
            foreach (RecordComponentEntry target in Entries)
            {
                pbi.PutUnsignedShort(target.NameIndex);
                pbi.PutUnsignedShort(target.DescriptorIndex);
                // Attributes is an array; its length is narrowed to ushort when written.
                pbi.PutUnsignedShort((ushort)target.Attributes.Length);
                foreach (AttributeInfo at in target.Attributes)
                {
                    // Each nested attribute writes its own base output, length and body through
                    // its Output, inside the component's bytes.
                    at.Output(pbi);
                }
            }

            base.Output(pb);
            pb.PutInt(pbi.Length);
            pb.Put(pbi.Bytes);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Record Attribute Information");
            sb.Append("Component Count: ");
            sb.AppendLine(Entries.Count.ToString());

            foreach (RecordComponentEntry target in Entries)
            {
                sb.Append("Component Entry: ");
                sb.AppendLine(target.ToString());
            }

            // TrimEnd removes the newline left by the last AppendLine.
            return sb.ToString().TrimEnd();
        }

        public List<RecordComponentEntry> Entries { get; set; }
    }

    /// <summary>
    /// A class to represent the permitted subclasses attributes.
    ///
    /// Optional class for describing which classes can subclass.
    /// </summary>
    public class PermittedSubclassesAttributeInfo : AttributeInfo
    {
        /// <summary>
        /// Works like the count in NestMembers: the decoding constructor and AddClassIndex keep it
        /// equal to the array length, and Output loops on it.
        /// </summary>
        private int numberOfClasses = 0;
        private ushort[] classIndexTable = new ushort[0];

        public PermittedSubclassesAttributeInfo() : base()
        {
            Name = "PermittedSubclasses";
        }

        public PermittedSubclassesAttributeInfo(GenericAttributeInfo gai) : base()
        {
            PrimitiveBag pb = new PrimitiveBag(gai.Data.Length);
            int index = 0;

            pb.Put(gai.Data);
            pb.Flip();

            Name = "PermittedSubclasses";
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
                    "Could not determine PermittedSubclasses attribute information.");
            }
        }

        /// <summary>
        /// Appends by copying into a new array one slot longer; for example, adding 9 to [3] gives
        /// [3, 9] and a count of 2.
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
            // The body length is 2 bytes per index plus 2 for the count, so 4 indexes give 10.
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
        /// Returns the stored array itself, not a copy.
        /// </summary>
        public ushort[] GetClassIndexTable()
        {
            return classIndexTable;
        }
    }
}
