using RENSAREN.IO.DataBag;
using System;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// Represents a LocalVariableTableEntry as defined by the JVM specification.
    /// </summary>
    public class LocalVariableTableEntry
    {
        private ushort startPc;
        private ushort length;
        private ushort nameIndex;
        private ushort descriptorIndex;
        private ushort signatureIndex;
        private ushort variableNumber;

        public LocalVariableTableEntry() { }

        /// <summary>
        /// The plain table layout carries a descriptor index in the fourth slot, so the signature
        /// index is reset to zero to keep GenericType false.
        /// </summary>
        public void PlainInput(PrimitiveBag pb)
        {
            this.startPc = pb.GetUnsignedShort();
            this.length = pb.GetUnsignedShort();
            this.nameIndex = pb.GetUnsignedShort();
            this.descriptorIndex = pb.GetUnsignedShort();
            this.signatureIndex = 0;
            this.variableNumber = pb.GetUnsignedShort();
        }

        /// <summary>
        /// The generic (type) table layout carries a signature index in the fourth slot; the
        /// descriptor index is zeroed because this layout has none.
        /// </summary>
        public void GenericInput(PrimitiveBag pb)
        {
            this.startPc = pb.GetUnsignedShort();
            this.length = pb.GetUnsignedShort();
            this.nameIndex = pb.GetUnsignedShort();
            this.descriptorIndex = 0;
            this.signatureIndex = pb.GetUnsignedShort();
            this.variableNumber = pb.GetUnsignedShort();
        }

        public void PlainOutput(PrimitiveBag pb)
        {
            pb.PutUnsignedShort(this.startPc);
            pb.PutUnsignedShort(this.length);
            pb.PutUnsignedShort(this.nameIndex);
            pb.PutUnsignedShort(this.descriptorIndex);
            pb.PutUnsignedShort(this.variableNumber);
        }

        /// <summary>
        /// Writes the signature index where PlainOutput writes the descriptor index, so the writer
        /// must match the reader used for this entry.
        /// </summary>
        public void GenericOutput(PrimitiveBag pb)
        {
            pb.PutUnsignedShort(this.startPc);
            pb.PutUnsignedShort(this.length);
            pb.PutUnsignedShort(this.nameIndex);
            pb.PutUnsignedShort(this.signatureIndex);
            pb.PutUnsignedShort(this.variableNumber);
        }

        /// <summary>
        /// Fills in any zero pool index from its string property by adding a Utf8 constant, then
        /// derives a missing length from the code body. Indexes already set are kept even if the
        /// strings differ.
        /// </summary>
        public void RegisterColumns(ClassEditor ce, CodeAttributeInfo cai)
        {
            UTF8PoolEntry entry = null;
            Opcode lastOpcode = null;
            ushort codeLength = 0;
            int lastIndex = 0;

            // A name is mandatory, so a zero index with no Name throws; descriptor and signature
            // are optional and are just skipped when empty.
            if (this.nameIndex == 0)
            {
                if (this.Name == null)
                {
                    throw new InvalidOperationException("Variable name must be defined and not null for variable table entries.");
                }

                entry = new UTF8PoolEntry();
                entry.Data = this.Name;
                // The pool index is narrowed to 16 bits; a pool past 65535 entries would wrap
                // here.
                this.nameIndex = (ushort)ce.AddConstant(entry);
            }

            if ((this.descriptorIndex == 0) && (!String.IsNullOrEmpty(this.Descriptor)))
            {
                entry = new UTF8PoolEntry();
                entry.Data = this.Descriptor;
                this.descriptorIndex = (ushort)ce.AddConstant(entry);
            }

            if ((this.signatureIndex == 0) && (!String.IsNullOrEmpty(this.Signature)))
            {
                entry = new UTF8PoolEntry();
                entry.Data = this.Signature;
                this.signatureIndex = (ushort)ce.AddConstant(entry);
            }

            // The below only applies if the length is not defined and
            // all conditions are present for it to be defined.
            if (this.length == 0 && cai != null)
            {
                // The below determines the overall method code body
                // size by querying its opcodes.
                lastIndex = cai.Opcodes.Count - 1;
                if (lastIndex >= 0)
                {
                    lastOpcode = cai.Opcodes[lastIndex];
                    // The code length is the last opcode's PC plus its size; for example, a last
                    // opcode at PC 40 with size 3 gives 43, and a StartPC of 10 then gives a
                    // length of 33.
                    codeLength = (ushort)(lastOpcode.PC + lastOpcode.Size);

                    // If StartPC is beyond the code end, the subtraction wraps to a large ushort.
                    this.length = (ushort)(codeLength - this.startPc);
                }
            }
        }

        /// <summary>
        /// Returns a copy of this <see cref="LocalVariableTableEntry"/> if available.
        /// </summary>
        public LocalVariableTableEntry Dup()
        {
            return new LocalVariableTableEntry
            {
                startPc = startPc,
                length = length,
                nameIndex = nameIndex,
                descriptorIndex = descriptorIndex,
                signatureIndex = signatureIndex,
                variableNumber = variableNumber,
                Name = Name,
                Signature = Signature,
                Descriptor = Descriptor
            };
        }

        /// <summary>
        /// Computes whether this <see cref="LocalVariableTableEntry"/> instance has the same
        /// variable number, name index and start pc checked against the specified <paramref name="other"/>;
        /// one slot and name can stand for several variables with different ranges.
        /// </summary>
        /// <param name="other">A different <see cref="LocalVariableTableEntry"/> instance itsname index and variable number compared against this one.</param>
        /// <returns>True if exact same, otherwise false.</returns>
        public bool Same(LocalVariableTableEntry other)
        {
            bool result = false;

            if ((this.NameIndex == other.NameIndex)
                && (this.VariableNumber == other.VariableNumber)
                && (this.StartPC == other.StartPC))
            {
                result = true;
            }
            return result;
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            var name = this.Name;
            var descriptor = this.Descriptor;
            var signature = this.Signature;

            if (name == null)
                name = $"#{nameIndex }";

            if (descriptor == null)
                descriptor = $"#{descriptorIndex}";

            if (signature == null)
            {
                signature = $"#{signatureIndex}";

                // A zero signature index means the entry is not generic, so it is shown as NA
                // rather than #0.
                if (signatureIndex == 0)
                    signature = $"NA";
            }

            sb.Append(name);
            sb.Append(":");
            sb.Append(descriptor);
            sb.Append(":");
            sb.Append(signature);
            sb.Append(":Start PC=");
            sb.Append(startPc);
            sb.Append(":Length=");
            sb.Append(length);
            sb.Append(":Variable Slot=");
            sb.Append(variableNumber);

            return sb.ToString();
        }

        #region Properties
        /// <summary>
        /// Gets/sets the name of the variable.
        /// </summary>
        public string Name
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the field as defined in JVM spec section 4.3.1 style that
        /// represents the variable.
        ///
        /// For example, the declaration 'byte v = 0;' would be described as 'B'.
        /// Or the declaration 'Object v = null;' would be described as 'Ljava/lang/Object;'.
        /// </summary>
        public string Descriptor
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets a signature type which applies to object types and can represent
        /// generic object types. If not a generics use then this is returned as null
        /// since the <see cref="Descriptor"/> property is adequately able to define
        /// the descriptor style of the field type.
        /// </summary>
        public string Signature
        {
            get; set;
        }

        /// <summary>
        /// If the <see cref="SignatureIndex"/> field is positive this value, GenericType
        /// is true. Meaning the <see cref="Signature"/> field ties to a Utf8 entry
        /// in the constant pool. Otherwise, any generic type values are
        /// described normally in the <see cref="Descriptor"/> field which means
        /// GenericType needs to be false.
        /// </summary>
        public bool GenericType
        {
            // Depends only on the index, so setting the Signature string alone keeps this false
            // until RegisterColumns assigns an index.
            get { return this.signatureIndex > 0; }
        }

        /// <summary>
        /// Gets/sets the program counter that indicates where in the parent code attribute, this local variable is
        /// applicable from.
        /// </summary>
        public ushort StartPC
        {
            get { return this.startPc; }
            set { this.startPc = value; }
        }

        /// <summary>
        /// Gets/sets the length of where this class variable is going to be active within the method from the
        /// specified <see cref="StartPC"/> position.
        /// </summary>
        public ushort Length
        {
            get { return this.length; }
            set { this.length = value; }
        }

        /// <summary>
        /// Gets/sets a constant pool index which points to an entry representing the local
        /// variable name.
        ///
        /// This value can be 0 and be automatically assigned in the constant pool using
        /// values of the <see cref="Name"/> property.
        /// </summary>
        public ushort NameIndex
        {
            get { return this.nameIndex; }
            set { this.nameIndex = value; }
        }

        /// <summary>
        /// Gets/sets a constant pool index which points to an entry representing the local
        /// variable descriptor.
        ///
        /// This value can be 0 and be automatically assigned in the constant pool using
        /// values of the <see cref="Descriptor"/> property.
        /// </summary>
        public ushort DescriptorIndex
        {
            get { return this.descriptorIndex; }
            set { this.descriptorIndex = value; }
        }

        /// <summary>
        /// Gets/sets a constant pool index which points to an entry representing the local
        /// variable signature.
        ///
        /// This value can be 0 and be automatically assigned in the constant pool using
        /// values of the <see cref="Signature"/> property.
        /// </summary>
        public ushort SignatureIndex
        {
            get { return this.signatureIndex; }
            set { this.signatureIndex = value; }
        }

        /// <summary>
        /// Gets/sets the local variable number. In IL terms, this is the 'local slot' that is referrenced
        /// for commands of the likes ldloc/stloc.
        /// </summary>
        public ushort VariableNumber
        {
            get { return this.variableNumber; }
            set { this.variableNumber = value; }
        }
        #endregion
    }
}
