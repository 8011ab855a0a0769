/*
 * Holds an int constant from a class-file constant pool. Output writes the tag set by the
 * constructor and then PutInt's encoding of the value. Input mirrors only the second half and
 * expects the tag byte to be consumed already. Resolve needs no lookup and simply marks the entry
 * resolved.
 */
using System;
using RENSAREN.IO.DataBag;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public class IntegerPoolEntry : PoolEntry
    {
        private int value = 0;

        public IntegerPoolEntry()
        {
            Tag = CONSTANT_Integer;
        }
        public override void Output(PrimitiveBag pb)
        {
            pb.Put(Tag);
            pb.PutInt(value);
        }
        public void Input(PrimitiveBag pb)
        {
            value = pb.GetInt();
        }
        public override String ToString()
        {
            return TypeDescription + " : Value = " + value;
        }
        public override void Resolve(PoolEntry[] pool)
        {
            resolved = true;
        }
        public int Value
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
