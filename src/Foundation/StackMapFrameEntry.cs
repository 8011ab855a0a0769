using RENSAREN.IO.DataBag;
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// Represents a JVM stack map entry as defined by the JVM specification that appears
    /// within code attributes.
    /// </summary>
    public class StackMapFrameEntry
    {
        /// <summary>
        /// Logical frame kinds; the wire tag byte is a range per kind, mapped by TagFrameType.
        /// </summary>
        public enum FrameTagType
        {
            Same = 0,
            SameLocalsOneStackItem = 1,
            SameLocalsOneStackItemExtended = 2,
            Chop = 3,
            SameFrameExtended = 4,
            Append = 5,
            FullFrame = 6
        }

        /// <summary>
        /// Written by the TagFrameType setter but never read; the getter derives the kind from Tag
        /// alone.
        /// </summary>
        private FrameTagType overallType = FrameTagType.Same;
        private List<VerificationType> locals = new List<VerificationType>();
        private List<VerificationType> stack = new List<VerificationType>();

        /// <summary>
        /// Constructs a stack map frame with all base fields initialized.
        /// </summary>
        public StackMapFrameEntry()
        {
            this.Resolved = false;
        }

        /// <summary>
        /// Simply a toString method.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(TagFrameType);
            sb.Append(":");
            sb.Append(Tag);
            sb.Append(":");
            switch (TagFrameType)
            {
                case FrameTagType.Same:
                case FrameTagType.SameFrameExtended:
                    {
                        sb.Append("OffsetDelta=");
                        sb.Append(OffsetDelta.ToString());
                        break;
                    }
                case FrameTagType.SameLocalsOneStackItem:
                case FrameTagType.SameLocalsOneStackItemExtended:
                    {
                        sb.Append("Stack=");
                        sb.Append(DetailVerificationTypes(Stack));
                        sb.Append(":");
                        sb.Append("OffsetDelta=");
                        sb.Append(OffsetDelta.ToString());
                        break;
                    }
                case FrameTagType.Chop:
                    {
                        sb.Append("Count=");
                        sb.Append(Count.ToString());
                        sb.Append(":");
                        sb.Append("OffsetDelta=");
                        sb.Append(OffsetDelta.ToString());
                        break;
                    }
                case FrameTagType.Append:
                    {
                        sb.Append("Locals=");
                        sb.Append(DetailVerificationTypes(Locals));
                        sb.Append(":");
                        sb.Append("OffsetDelta=");
                        sb.Append(OffsetDelta.ToString());
                        break;
                    }
                case FrameTagType.FullFrame:
                    {
                        sb.Append("Locals=");
                        sb.Append(DetailVerificationTypes(Locals));
                        sb.Append(":");
                        sb.Append("Stack=");
                        sb.Append(DetailVerificationTypes(Stack));
                        sb.Append(":");
                        sb.Append("OffsetDelta=");
                        sb.Append(OffsetDelta.ToString());
                        break;
                    }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Inputs the stack map frame from the provided.
        /// <para />
        /// Resolved will also be set if the stack map provided populated
        /// required data.
        /// </summary>
        /// <param name="pb">The primitive bag to get the stack map data from.</param>
        public void Input(PrimitiveBag pb)
        {
            int i = 0;
            int num_entries = 0;
            VerificationType vt;

            this.Tag = pb.Get();
            switch (this.TagFrameType)
            {
                case FrameTagType.Same:
                    {
                        // For tags 0 to 63 the offset delta is the tag itself, for example tag 12
                        // gives delta 12.
                        this.OffsetDelta = (ushort)Tag;
                        break;
                    }
                case FrameTagType.SameLocalsOneStackItem:
                    {
                        // Tags 64 to 127 carry the delta as tag minus 64, so tag 70 gives delta 6.
                        this.OffsetDelta = (ushort)(Tag - 64);
                        vt = VerificationType.Input(pb);
                        this.stack.Add(vt);
                        break;
                    }
                case FrameTagType.SameLocalsOneStackItemExtended:
                    {
                        this.OffsetDelta = pb.GetUnsignedShort();
                        vt = VerificationType.Input(pb);
                        this.stack.Add(vt);
                        break;
                    }
                case FrameTagType.Chop:
                    {
                        // Tags 248 to 250 chop 3, 2 or 1 locals, so tag 249 gives a Count of 2.
                        this.Count = 251 - Tag;
                        this.OffsetDelta = pb.GetUnsignedShort();
                        break;
                    }
                case FrameTagType.SameFrameExtended:
                    {
                        this.OffsetDelta = pb.GetUnsignedShort();
                        break;
                    }
                case FrameTagType.Append:
                    {
                        // Tags 252 to 254 append 1 to 3 locals, so tag 253 reads two local types.
                        num_entries = Tag - 251;
                        this.OffsetDelta = pb.GetUnsignedShort();
                        for (i = 0; i < num_entries; i++)
                        {
                            vt = VerificationType.Input(pb);
                            this.locals.Add(vt);
                        }
                        break;
                    }
                case FrameTagType.FullFrame:
                    {
                        this.OffsetDelta = pb.GetUnsignedShort();

                        num_entries = pb.GetUnsignedShort();
                        for (i = 0; i < num_entries; i++)
                        {
                            vt = VerificationType.Input(pb);
                            this.locals.Add(vt);
                        }

                        num_entries = pb.GetUnsignedShort();
                        for (i = 0; i < num_entries; i++)
                        {
                            vt = VerificationType.Input(pb);
                            this.stack.Add(vt);
                        }
                        break;
                    }
                default:
                    {
                        // Unreachable in practice, since reserved tags 128 to 246 already throw
                        // inside the TagFrameType getter.
                        throw new InvalidOperationException("Invalid TagType detected for stack frame: " + TagFrameType.ToString());
                    }
            }

            // Lists are appended to, not cleared, so calling Input twice on one entry keeps the
            // earlier entries as well.
            this.Resolved = true;
        }

        /// <summary>
        /// Outputs the stack map frame into the provided primitive bag.
        /// </summary>
        /// <param name="pb">The primitive bag to place the data to.</param>
        public void Output(PrimitiveBag pb)
        {
            // The kind comes from the current Tag, so set TagFrameType (or Tag) before Output; the
            // exact tag is then rebuilt from OffsetDelta, Count or list sizes.
            switch (this.TagFrameType)
            {
                case FrameTagType.Same:
                    {
                        // The delta must be 0 to 63 here; a larger delta produces a tag of another
                        // kind or wraps, which corrupts the frame.
                        this.Tag = (byte)OffsetDelta;
                        pb.Put(this.Tag);
                        break;
                    }
                case FrameTagType.SameLocalsOneStackItem:
                    {
                        // The delta must be 0 to 63; 64 or more pushes the tag into another kind
                        // or the reserved range.
                        this.Tag = (byte)(64 + OffsetDelta);
                        pb.Put(this.Tag);

                        // The tag byte is already written when this throws, so the bag is left
                        // holding a partial frame.
                        if (this.stack.Count != 1)
                        {
                            throw new InvalidOperationException("The tag type SameLocalsOneStackItem only supports exactly one stack item defined.");
                        }
                        VerificationType.Output(pb, this.stack[0]);
                        break;
                    }
                case FrameTagType.SameLocalsOneStackItemExtended:
                    {
                        this.Tag = 247;
                        pb.Put(this.Tag);

                        if (this.stack.Count != 1)
                        {
                            throw new InvalidOperationException("The tag type SameLocalsOneStackItemExtended only supports exactly one stack item defined.");
                        }

                        // Store the 2-byte unsigned number representing the offset delta
                        // of this frame versus the last one.
                        pb.PutUnsignedShort(this.OffsetDelta);

                        VerificationType.Output(pb, this.stack[0]);
                        break;
                    }
                case FrameTagType.Chop:
                    {
                        // The 'chop' tag type must have the Count specified to some known
                        // value from 1 to 3 (verified here).
                        if (Count < 1)
                        {
                            throw new InvalidOperationException("The tag type Chop must define Count to be at least 1 (1 local variable to remove).");
                        }
                        if (Count > 3)
                        {
                            throw new InvalidOperationException("The tag type Chop must define Count to be 1 to 3 (1 to 3 local variables to remove). " +
                                "A Count more than 3 would cause the frame type to be incorrectly defined.");
                        }

                        // A Count of 1 to 3 maps to tags 250 to 248, the reverse of the read
                        // formula.
                        this.Tag = (byte)(251 - Count);
                        pb.Put(Tag);
                        pb.PutUnsignedShort(OffsetDelta);
                        break;
                    }
                case FrameTagType.SameFrameExtended:
                    {
                        this.Tag = 251;
                        pb.Put(this.Tag);
                        pb.PutUnsignedShort(this.OffsetDelta);
                        break;
                    }
                case FrameTagType.Append:
                    {
                        // As with the stack checks, the check runs before the tag is written here,
                        // so a failure leaves the bag unchanged.
                        if (this.locals.Count < 1)
                        {
                            throw new InvalidOperationException("The tag type Append must define at least 1 local type (1 local variable to append).");
                        }
                        if (this.locals.Count > 3)
                        {
                            throw new InvalidOperationException("The tag type Append cannot define more than 3 local types (3 local variables to append).");
                        }

                        // One to three locals give tags 252 to 254.
                        this.Tag = (byte)(251 + this.locals.Count);
                        pb.Put(this.Tag);
                        pb.PutUnsignedShort(this.OffsetDelta);

                        foreach (var local in this.locals)
                        {
                            VerificationType.Output(pb, local);
                        }
                        break;
                    }
                case FrameTagType.FullFrame:
                    {
                        this.Tag = 255;
                        pb.Put(this.Tag);

                        pb.PutUnsignedShort(this.OffsetDelta);

                        pb.PutUnsignedShort((ushort)this.locals.Count);
                        foreach (var local in this.locals)
                        {
                            VerificationType.Output(pb, local);
                        }

                        pb.PutUnsignedShort((ushort)this.stack.Count);
                        foreach (var s in this.stack)
                        {
                            VerificationType.Output(pb, s);
                        }
                        break;
                    }
                default:
                    {
                        throw new InvalidOperationException("Invalid TagType detected for stack frame: " + TagFrameType.ToString());
                    }
            }
        }

        #region Properties
        /// <summary>
        /// Gets/sets the type overall. This is usually the type full range of tag time
        /// usable for this stack map entry type.
        /// </summary>
        public FrameTagType TagFrameType
        {
            get
            {
                FrameTagType result = FrameTagType.Same;

                // Tag is a byte, so the lower bound check always holds and every value falls in
                // one branch.
                if (Tag >= 0 && Tag <= 63)
                {
                    result = FrameTagType.Same;
                }
                else if (Tag >= 64 && Tag <= 127)
                {
                    result = FrameTagType.SameLocalsOneStackItem;
                }
                else if (Tag >= 128 && Tag <= 246)
                {
                    // As of JVM 1.7, 128 to 246 are reserved.
                    throw new PlatformNotSupportedException("The stack map frame entry tag type value of " +
                        Tag.ToString() + " is not supported and is currently reserved for future use (JVM 1.7)");
                }
                else if (Tag == 247)
                {
                    result = FrameTagType.SameLocalsOneStackItemExtended;
                }
                else if (Tag >= 248 && Tag <= 250)
                {
                    result = FrameTagType.Chop;
                }
                else if (Tag == 251)
                {
                    result = FrameTagType.SameFrameExtended;
                }
                else if (Tag >= 252 && Tag <= 254)
                {
                    result = FrameTagType.Append;
                }
                else if (Tag == 255)
                {
                    result = FrameTagType.FullFrame;
                }

                return result;
            }
            set
            {
                // Sets only the lowest tag of each range; Output later recomputes the exact tag
                // from the frame's data.
                this.overallType = value;
                switch (overallType)
                {
                    case FrameTagType.Same:
                        {
                            this.Tag = 0;
                            break;
                        }
                    case FrameTagType.SameLocalsOneStackItem:
                        {
                            this.Tag = 64;
                            break;
                        }
                    case FrameTagType.SameLocalsOneStackItemExtended:
                        {
                            this.Tag = 247;
                            break;
                        }
                    case FrameTagType.Chop:
                        {
                            this.Tag = 248;
                            break;
                        }
                    case FrameTagType.SameFrameExtended:
                        {
                            this.Tag = 251;
                            break;
                        }
                    case FrameTagType.Append:
                        {
                            this.Tag = 252;
                            break;
                        }
                    case FrameTagType.FullFrame:
                        {
                            this.Tag = 255;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Gets/sets a value indicating whether a successful input operation has been performed.
        /// </summary>
        public bool Resolved { get; set; }

        /// <summary>
        /// Gets/sets the tag of this stack map entry.
        /// </summary>
        public byte Tag { get; set; }

        /// <summary>
        /// Gets the local variable typing information (order of adding is locals = last added = top of stack = first value).
        /// </summary>
        public List<VerificationType> Locals
        {
            // The live list is returned, so callers edit the frame's locals directly.
            get { return locals; }
        }

        /// <summary>
        /// Gets the stack typing information (order of adding is locals = last added = top of stack = first value).
        /// </summary>
        public List<VerificationType> Stack
        {
            get { return stack; }
        }

        /// <summary>
        /// Gets/sets a count value used for concepts similiar to append and chop where multiple entries of locals or
        /// otherwise are being identically collectively operated on.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Gets/sets the mathematical concept #1 (actual number 0->65535 can be placed here) used to find the
        /// proper address to solve from in code. offsetDelta is thus shown as a simple function math deal.
        /// </summary>
        public ushort OffsetDelta { get; set; }

        /// <summary>
        /// Used for debug reasons, this is just a blank field for anything you want to put there during an editing
        /// session.
        /// </summary>
        public string Label { get; set; }

        #endregion

        #region Local Methods
        // For visual readability purposes, allow the varification types to be shown
        // as non-resolvable and resolvable.
        private string DetailVerificationTypes(List<VerificationType> vtlist)
        {
            var sb = new StringBuilder();

            foreach (var vt in vtlist)
            {
                if (sb.Length > 0)
                    sb.Append(",");

                sb.Append(vt);
            }

            // Inserted at the end so the comma check above sees only the element text; an empty
            // list prints [].
            sb.Insert(0, "[");
            sb.Append("]");

            return sb.ToString();
        }
        #endregion
    }
}
