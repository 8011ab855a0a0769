/*
 * Holds a long constant from a class-file constant pool. The constructor fixes the tag, and Output
 * writes that tag followed by the value. Input reads just the value, so whoever reads the tag must
 * call it afterwards. Resolve sets the resolved flag without consulting the pool, because a long
 * references nothing.
 */
using System;
using RENSAREN.IO.DataBag;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public class LongPoolEntry : PoolEntry
    {
        private long value = 0;

        public LongPoolEntry()
        {
            Tag = CONSTANT_Long;
        }
        public override void Output(PrimitiveBag pb)
        {
            pb.Put(Tag);
            pb.PutLong(value);
        }
        public void Input(PrimitiveBag pb)
        {
            value = pb.GetLong();
        }
        public override String ToString()
        {
            return TypeDescription + " : Value = " + value;
        }
        public override void Resolve(PoolEntry[] pool)
        {
            resolved = true;
        }
        public long Value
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
