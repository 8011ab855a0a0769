using RENSAREN.IO.DataBag;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// Represents a verification type entry used by stack map frames.
    /// </summary>
    public struct VerificationType
    {
        public ByteCodeVerificationCategory Category;
        public ushort Index;
        public ushort Offset;
        public string ClassName;
        public bool Resolved;

        /// <summary>
        /// Gets a verification type with no category assigned.
        /// </summary>
        public static VerificationType Default
        {
            get
            {
                return new VerificationType { Category = ByteCodeVerificationCategory.NA };
            }
        }

        /// <summary>
        /// Reads a verification type from the provided primitive bag.
        /// </summary>
        /// <param name="pb">The primitive bag to read from.</param>
        public static VerificationType Input(PrimitiveBag pb)
        {
            // Only Object and Uninitialized carry a two-byte operand; every other category is the
            // tag byte alone.
            var vt = default(VerificationType);

            vt.Category = (ByteCodeVerificationCategory)pb.Get();
            switch (vt.Category)
            {
                case ByteCodeVerificationCategory.Object:
                    {
                        vt.Index = pb.GetUnsignedShort();
                        break;
                    }
                case ByteCodeVerificationCategory.Uninitialized:
                    {
                        vt.Offset = pb.GetUnsignedShort();
                        break;
                    }
            }

            // Resolved is set no matter which tag byte was read, including values not in the enum.
            vt.Resolved = true;
            return vt;
        }

        /// <summary>
        /// Writes the specified verification type into the provided primitive bag.
        /// </summary>
        /// <param name="pb">The primitive bag to write to.</param>
        /// <param name="vt">The verification type to write.</param>
        public static void Output(PrimitiveBag pb, VerificationType vt)
        {
            pb.Put((byte)vt.Category);
            // Mirrors Input exactly, so a round trip keeps the byte layout; ClassName and Resolved
            // are never written.
            switch (vt.Category)
            {
                case ByteCodeVerificationCategory.Object:
                    {
                        pb.PutUnsignedShort(vt.Index);
                        break;
                    }
                case ByteCodeVerificationCategory.Uninitialized:
                    {
                        pb.PutUnsignedShort(vt.Offset);
                        break;
                    }
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(Category);
            switch (Category)
            {
                case ByteCodeVerificationCategory.Object:
                    {
                        // ClassName is preferred when set; otherwise the raw constant pool index
                        // is shown.
                        if (ClassName == null)
                        {
                            sb.Append("(CPIndex=");
                            sb.Append(Index);
                            sb.Append(")");
                        }
                        else
                        {
                            sb.Append("(");
                            sb.Append(ClassName);
                            sb.Append(")");
                        }
                        break;
                    }
                case ByteCodeVerificationCategory.Uninitialized:
                    {
                        sb.Append("(Offset=");
                        sb.Append(Offset);
                        sb.Append(")");
                        break;
                    }
            }
            return sb.ToString();
        }
    }
}
