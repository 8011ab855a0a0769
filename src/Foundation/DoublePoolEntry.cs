/*
 * Holds a double constant from a class-file constant pool. The constructor sets the tag. Output
 * writes the tag byte and then the value through PrimitiveBag. Input reads the value back, and
 * Resolve only marks the entry resolved because a double refers to no other entry.
 */
using System;
using RENSAREN.IO.DataBag;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public class DoublePoolEntry : PoolEntry
    {
        private double value = 0;

        public DoublePoolEntry()
        {
            Tag = CONSTANT_Double;
        }
        public override void Output(PrimitiveBag pb)
        {
            pb.Put(Tag);
            pb.PutDouble(value);
        }
        /// <summary>
        /// Input reads no tag byte, so the caller must already have read the tag that Output writes
        /// first.
        /// </summary>
        public void Input(PrimitiveBag pb)
        {
            value = pb.GetDouble();
        }
        public override String ToString()
        {
            return TypeDescription + " : Value = " + value;
        }
        public override void Resolve(PoolEntry[] pool)
        {
            resolved = true;
        }
        public double Value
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
