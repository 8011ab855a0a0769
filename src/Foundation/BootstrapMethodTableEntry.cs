using RENSAREN.IO.DataBag;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// One bootstrap_methods entry: a method handle index followed by a count-prefixed list of
    /// argument constant indexes.
    /// </summary>
    public class BootstrapMethodTableEntry
    {
        // The constant pool index for a method handle to be called for
        // the bootstrapping.
        private ushort methodRefIndex = 0;

        // The constant pool indexes for arguments to pass to the bootstrap
        // method. These arguments tend to come in the form of method references
        // that are being called by the bootstrap method.
        private ushort[] argumentIndices = new ushort[0];

        public BootstrapMethodTableEntry() { }

        public void Input(PrimitiveBag primitiveBag)
        {
            int i = 0;
            ushort numberOfArguments = 0;

            // Please note: The table uses MethodHandle indexes where a MethodHandle can either specify
            // a Constant_MethodRef or a Constant_InterfaceMethodRef (i.e. check constant pool entry
            // ConstantTag for value=REF_INVOKEVIRTUAL for example).
            this.methodRefIndex = primitiveBag.GetUnsignedShort();

            // The count is read before the array is sized; a count of zero yields an empty array,
            // which Output writes back as zero.
            numberOfArguments = primitiveBag.GetUnsignedShort();

            // These indexes use entry values for the constant pool that may represent
            // Constant_MethodRef or a Constant_InterfaceMethodRef.
            // When executed, the runtime engine will read the constant pool entry,
            // resolve it (it could have more than just a descriptor but also the entire Method
            // reference/InterfaceMethodReference) and then call it in sequence with the other methods
            // or data...until all arguments are accounted for then the reference addressed in the MethodHandle
            // reference is finally run (making it equivalent to a constructor point at the end). This
            // invokedynamic method table structure and its companion, invokedynamic
            // opcode, is all-in-all providing a kind of method cache to automatically
            // call and cache lambda expression sequences (hence the OO aspect that the
            // "Dynamic" part implies due to the proxied object references).
            this.argumentIndices = new ushort[numberOfArguments];
            for (i = 0; i < numberOfArguments; i++)
            {
                this.argumentIndices[i] = primitiveBag.GetUnsignedShort();
            }
        }

        public void Output(PrimitiveBag primitiveBag)
        {
            int i = 0;

            primitiveBag.PutUnsignedShort(this.methodRefIndex);
            // The length is cast to ushort, so an array over 65535 elements writes a wrapped count
            // that no longer matches the items written after it.
            primitiveBag.PutUnsignedShort((ushort)this.argumentIndices.Length);
            for (i = 0; i < this.argumentIndices.Length; i++)
            {
                primitiveBag.PutUnsignedShort(this.argumentIndices[i]);
            }
        }

        public ushort MethodRefIndex
        {
            get { return this.methodRefIndex; }
            set { this.methodRefIndex = value; }
        }

        public ushort[] ArgumentsIndices
        {
            get { return this.argumentIndices; }
            // Null is accepted here but makes Output throw when it reads Length.
            set { this.argumentIndices = value; }
        }
    }
}
