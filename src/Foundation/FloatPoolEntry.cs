/*
 * Holds a float constant from a class-file constant pool. The constructor sets the tag, and Output
 * writes that tag byte before the value. Input reads only the value, so the stream must already be
 * past the tag. Resolve just sets the flag, since a float points at no other entry.
 */
using System;
using RENSAREN.IO.DataBag;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public class FloatPoolEntry : PoolEntry
    {
        private float value = 0;

        public FloatPoolEntry()
        {
            Tag = CONSTANT_Float;
        }
        public override void Output(PrimitiveBag pb)
        {
            pb.Put(Tag);
            pb.PutFloat(value);
        }
        public void Input(PrimitiveBag pb)
        {
            value = pb.GetFloat();
        }
        public override String ToString()
        {
            return TypeDescription + " : Value = " + value;
        }
        public override void Resolve(PoolEntry[] pool)
        {
            resolved = true;
        }
        public float Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }
    }
}
