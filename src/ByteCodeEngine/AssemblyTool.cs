/*
 * Builds the instruction list of one JVM method. Each instruction is created as an Opcode,
 * appended to the MethodEditor, and then passed to Decorate. Decorate records it as the last added
 * opcode and hands it the labels queued by PrepareLabel or PrepareLabels, along with the line
 * number set by PointLineNumber. Constants and field, method and class references are added to the
 * ClassEditor's constant pool, and the returned index becomes the operand; the shortest
 * instruction form is picked from the value or index. Branches and switches carry label names
 * rather than offsets. Bootstrap-method rows for invokedynamic are shared per class through a
 * static table keyed by the ClassEditor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RENSAREN.VALMELOR.LookingGlass.Foundation;

namespace RENSAREN.VALMELOR.LookingGlass.ByteCodeEngine
{
    /// <summary>
    /// Holds the editors of one class and one method, plus the queued labels, the pending line
    /// number and a label counter. The target method is set only in the constructor, so emitting
    /// into another method takes another instance.
    /// </summary>
    public class AssemblyTool
    {
        /// <summary>
        /// Owns the constant pool, version, name and fields of the class being written; every pool
        /// index used as an operand here comes from it.
        /// </summary>
        private ClassEditor ce;
        /// <summary>
        /// Receives each Opcode in emission order and keeps the local-variable count, the method
        /// descriptor and the exception entries.
        /// </summary>
        private MethodEditor me;
        /// <summary>
        /// Labels waiting for the next emitted opcode. Decorate moves them onto that opcode and
        /// empties this list, so a label names the instruction emitted right after it was queued.
        /// </summary>
        private List<String> labels;

        /// <summary>
        /// The opcode most recently passed through Decorate, exposed through LastAdded; it stays
        /// null until the first emission.
        /// </summary>
        private Opcode lastAdded;
        /// <summary>
        /// Counter behind GetLabelCount. Each call takes the current value and then advances it, so
        /// label names built from it differ within this instance.
        /// </summary>
        private int intLabelCnt;

        /// <summary>
        /// Maps array element type names to JVM atype codes. The empty dictionary set here is
        /// replaced in the constructor by the table from BCEUtils.GetInverseArrayTypes. Arraystore,
        /// Arrayload and Newarray treat any name absent from it as a reference type.
        /// </summary>
        private Dictionary<String, byte> nlookup = new Dictionary<String, byte>();
        // The bootstrap table entries already added to each class, by their method and arguments.
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ClassEditor, Dictionary<String, ushort>> bootstrapEntries = new();

        /// <summary>
        /// Line number that Decorate copies onto the next opcode; NOLINE means none is pending.
        /// </summary>
        private ushort lineNumber = Opcode.NOLINE;

        /// <summary>
        /// Codes 4 to 11 are the JVM newarray atype values: boolean 4, char 5, float 6, double 7,
        /// byte 8, short 9, int 10, long 11. Arraystore and Arrayload switch on these after a
        /// nlookup hit, and 0 lies outside that range.
        /// </summary>
        public const byte BAD_TYPE = 0;
        public const byte BOOLEAN_TYPE = 4;
        public const byte CHAR_TYPE = 5;
        public const byte FLOAT_TYPE = 6;
        public const byte DOUBLE_TYPE = 7;
        public const byte BYTE_TYPE = 8;
        public const byte SHORT_TYPE = 9;
        public const byte INT_TYPE = 10;
        public const byte LONG_TYPE = 11;

        /// <summary>
        /// Starts with an empty label queue, no pending line number and a label counter of zero;
        /// the two editors are only stored here.
        /// </summary>
        public AssemblyTool(ClassEditor ce, MethodEditor me)
        {
            labels = new List<String>();
            this.ce = ce;
            this.me = me;
            this.nlookup = BCEUtils.GetInverseArrayTypes();
        }

        /// <summary>
        /// Adds an exception-table row given by label names rather than offsets. It covers the
        /// range from startingLabel to endingLabel, names handlerLabel as the handler and className
        /// as the caught type, all passed unchanged to the MethodEditor.
        /// </summary>
        public void AddExceptionEntry(String startingLabel, String endingLabel, String handlerLabel, String className)
        {
            me.AddExceptionEntry(startingLabel, endingLabel, handlerLabel, className);
        }

        /// <summary>
        /// This method controls the allocation of localvars; the method MethodEditor.localvarcount 
        /// stores the number which is used to determine the maximum number of locals allowed on the operand stack
        /// during the methods operation
        /// </summary>
        public int AllocateLocalVariable()
        {
            // Hands out the current count as the new slot and raises the count by one, one slot
            // per call. For example, a count of 3 returns slot 3 and leaves the count at 4, so
            // successive calls on a fresh method return 0, 1, 2.
            int intRetVal = me.LocalVarCount;
            me.LocalVarCount = intRetVal + 1;
            return intRetVal;
        }

        /// <summary>
        /// Appends to the queue, so several calls before one emission stack all their labels on the
        /// same next opcode.
        /// </summary>
        public void PrepareLabel(String label)
        {
            labels.Add(label);
        }

        /// <summary>
        /// Replaces, rather than extends, whatever labels are still queued; any label queued
        /// earlier and not yet consumed by an emission is dropped.
        /// </summary>
        public void PrepareLabels(List<String> incomingLabels)
        {
            if (labels == null)
            {
                labels = new List<String>();
            }
            else
            {
                labels.Clear();
            }
            labels.AddRange(incomingLabels);
        }

        /// <summary>
        /// Emits a Dummy opcode through the normal add-and-decorate path; Push(JVMClassId) uses one
        /// so its generate label has an opcode to attach to.
        /// </summary>
        public Opcode Dummy()
        {
            Opcode op = new Dummy();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// GroupStart here and GroupEnd below go through the same add-and-decorate path as real
        /// instructions, so queued labels and a pending line number land on the marker.
        /// </summary>
        public Opcode StartGroup()
        {
            Opcode op = new GroupStart();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode EndGroup()
        {
            Opcode op = new GroupEnd();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// This method sets the line number pointer that is consumed by the next opcode constructed.
        /// </summary>
        /// <param name="lineNumber">The line to set the next opcode constructed to.</param>
        public void PointLineNumber(int lineNumber)
        {
            // The cast keeps only the low 16 bits, so 70000 becomes 4464.
            PointLineNumber((ushort)lineNumber);
        }
        /// <summary>
        /// This method sets the line number pointer that is consumed by the next opcode constructed.
        /// </summary>
        /// <param name="lineNumber">The line to set the next opcode constructed to.</param>
        public void PointLineNumber(ushort lineNumber)
        {
            this.lineNumber = lineNumber;
        }

        /// <summary>
        /// Like every branch emitter here, stores the target as a label name rather than an offset
        /// and sets PleaseRefine on the opcode. The name refers to a label queued through
        /// PrepareLabel or PrepareLabels, which Decorate attaches to some opcode.
        /// </summary>
        public Opcode Goto(String label)
        {
            Opcode op = new Goto();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);

            return op;
        }

        /// <summary>
        /// Same label form as Goto. The subroutine later returns with Ret on the local slot where
        /// it stored the return address that jsr pushes.
        /// </summary>
        public Opcode Jsr(String label)
        {
            Opcode op = new Foundation.Jsr();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// Picks the shortest JVM form. Values -1 to 5 use iconst_m1 to iconst_5, other values in
        /// -128..127 use bipush, and -32768..32767 use sipush. Anything else becomes an int pool
        /// constant. Examples: 5 gives iconst_5, 100 gives bipush 100, -1000 gives sipush and
        /// 100000 gives a pool entry.
        /// </summary>
        public Opcode Push(int value)
        {
            Opcode op = null;
            ushort index = 0;

            switch (value)
            {
                case -1:
                    op = new Iconst_m1();
                    break;
                case 0:
                    op = new Iconst_0();
                    break;
                case 1:
                    op = new Iconst_1();
                    break;
                case 2:
                    op = new Iconst_2();
                    break;
                case 3:
                    op = new Iconst_3();
                    break;
                case 4:
                    op = new Iconst_4();
                    break;
                case 5:
                    op = new Iconst_5();
                    break;
            }

            if (op == null)
            {
                if ((value >= -128) && (value <= 127))
                {
                    op = new Bipush();
                    // The byte cast keeps the two's-complement bits, so -100 is stored as 156 and
                    // bipush sign-extends it back to -100.
                    op.AddArg((byte)value);
                }
                else if ((value >= -32768) && (value <= 32767))
                {
                    op = new Sipush();
                    // Likewise, -1000 is stored as 64536, which sipush reads back as the signed
                    // 16-bit value -1000.
                    op.AddArg((ushort)value);
                }
                else
                {
                    index = ce.CreateConstantAttribute(value).ValueIndex;
                    // ldc has a one-byte pool index, so indices 0 to 255 use it and larger ones
                    // need the two-byte ldc_w. Push(float) and Push(String) make the same choice.
                    if (index <= 255)
                    {
                        op = new Ldc();
                        op.AddFieldIndex((byte)index);
                    }
                    else
                    {
                        op = new Ldc_w();
                        op.AddFieldIndex(index);
                    }
                }
            }

            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// Pushes a boolean value onto the stack
        /// </summary>
        /// <param name="value">The true or false value to push</param>
        /// <returns>The opcode constructed to accomplish this task</returns>
        public Opcode Push(bool value)
        {
            Opcode op = null;
            // The JVM has no boolean stack type, so true and false are the ints 1 and 0, emitted
            // as iconst_1 and iconst_0 through Push(int).
            if (value)
            {
                op = Push(1);
            }
            else
            {
                op = Push(0);
            }
            return op;
        }

        public Opcode Push(ushort value)
        {
            // Both unsigned overloads widen to int, so a ushort above 32767, such as 40000, takes
            // the pool path rather than sipush.
            return Push((int)value);
        }

        public Opcode Push(byte value)
        {
            return Push((int)value);
        }

        public Opcode Push(long value)
        {
            Opcode op = null;
            ushort index = 0;

            // Only 0 and 1 have lconst forms, so every other long, even 2, becomes a pool
            // constant. ldc2_w is the only constant-load form for long and double and always
            // carries a two-byte index, so no ldc choice is made.
            switch (value)
            {
                case 0:
                    op = new Lconst_0();
                    break;
                case 1:
                    op = new Lconst_1();
                    break;
            }

            /// If the thing isn't 0 or 1 then store it in the constant pool and push it
            if (op == null)
            {
                index = ce.CreateConstantAttribute(value).ValueIndex;
                op = new Ldc2_w();
                op.AddFieldIndex(index);
            }

            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Push(float value)
        {
            Opcode op = null;
            ushort index = 0;

            // Negative zero is not fconst_0's value; it goes to the pool.
            if (value == 0.0 && !float.IsNegative(value))
            {
                op = new Fconst_0();
            }
            else if (value == 1.0)
            {
                op = new Fconst_1();
            }
            else if (value == 2.0)
            {
                op = new Fconst_2();
            }

            // Everything unmatched above reaches this point: -0.0, NaN (which compares equal to
            // nothing) and any value other than 0, 1 and 2, such as 0.5.
            if (op == null)
            {
                index = ce.CreateConstantAttribute(value).ValueIndex;
                if (index <= 255)
                {
                    op = new Ldc();
                    op.AddFieldIndex((byte)index);
                }
                else
                {
                    op = new Ldc_w();
                    op.AddFieldIndex(index);
                }
            }

            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Push(double value)
        {
            Opcode op = null;
            ushort index = 0;

            // Negative zero is not dconst_0's value; it goes to the pool.
            if (value == 0.0 && !double.IsNegative(value))
            {
                op = new Dconst_0();
            } 
            else if (value == 1.0) {
                op = new Dconst_1();
            }

            // There is no dconst_2, so 2.0 joins -0.0, NaN and every other value here and is
            // loaded with ldc2_w, as a long would be.
            if (op == null) {
                index = ce.CreateConstantAttribute(value).ValueIndex;
                op = new Ldc2_w();
                op.AddFieldIndex(index);
            }

            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Push(String value)
        {
            Opcode op = null;
            ushort location = 0;

            // A null string pushes aconst_null and creates no pool entry.
            if (null == value)
            {
                op = Push();
                return op;
            }

            // Must add the string to the constant pool.
            location = ce.CreateConstantAttribute(value).ValueIndex;

            // Select the appropriate constant pool literal based on index.
            if (location <= 255)
            {
                op = new Ldc();
                op.AddFieldIndex((byte)location);
            }
            else
            {
                op = new Ldc_w();
                op.AddFieldIndex(location);
            }

            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Push(JVMClassId value)
        {
            Opcode op = null;
            // The counter advances on every call, even in the branch that never uses the two label
            // names.
            int labelCount = GetLabelCount();
            String hasAlready = "has_already_" + labelCount;
            String generate = "generate_" + labelCount;

            // Class files above major version 48 can load a Class constant directly with ldc_w.
            // Older ones cache the Class object in a static field of the class being written and
            // fill it on first use through class$.
            if (ce.MajorVersion > 48)
            {
                ushort index = 0;

                // There is no need to store this class method access cache up in a static variable
                // when dealing with ClassId constants on class file versions after JVM 1.4 because ldc
                // is not limited to just Strings, now we can also just read any class in the 
                // constant pool inline!

                if (null == value)
                {
                    op = Push();
                    return op;
                }

                // Must add the class name to the constant pool.
                index = ce.CreateConstantAttribute(value).ValueIndex;

                // Always the two-byte ldc_w here, whatever the index, so no index-size check is
                // needed.
                op = new Ldc_w();
                op.AddFieldIndex(index);

                me.AddOpcode(op);
                Decorate(op);
            }
            else
            {
                // Adds the static cache field named by InternalAccessField, typed java.lang.Class.
                // The code below reads it; if the value is null, it calls class$ with the class
                // name and duplicates the result, both storing it back and leaving it on the
                // stack. Otherwise it reads the field again. Both paths meet at the Dummy under
                // the generate label with one Class on the stack.
                ce.AddFieldAsType(ModifierConstants.STATIC, value.InternalAccessField, BCEClass.ForName("java.lang.Class"));

                // The returned opcode is this first getstatic, not the last one emitted, so for
                // this branch LastAdded and the return value differ.
                op = Getstatic(ce.ClassName, value.InternalAccessField, "Ljava/lang/Class;");
                Ifnonnull(hasAlready);

                Push(value.FullClassName);
                Invokestatic(ce.ClassName, "class$", "(Ljava/lang/String;)Ljava/lang/Class;");

                Dup();
                Putstatic(ce.ClassName, value.InternalAccessField, "Ljava/lang/Class;");
                Goto(generate);

                // Queued labels attach to the next emitted opcode, so hasAlready lands on this
                // second getstatic and generate on the Dummy.
                PrepareLabel(hasAlready);
                Getstatic(ce.ClassName, value.InternalAccessField, "Ljava/lang/Class;");

                PrepareLabel(generate);
                Dummy();

                // GenerateClassGet is called only while the ClassEditor reports UsingClassGet as
                // false.
                if( !ce.UsingClassGet ) {
                    ce.GenerateClassGet();
                }
            }

            return op;
        }

        /// <summary>
        /// Pushes the null reference. Push(String) falls back to it for a null argument, and so
        /// does Push(JVMClassId) on class versions above 48.
        /// </summary>
        public Opcode Push()
        {
            Opcode op = new Aconst_null();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// Chooses the return instruction from the return part of this method's own descriptor, so
        /// callers need not know the return type.
        /// </summary>
        public Opcode Return()
        {
            Opcode op = null;
            ClassFileReturnsDescriptor returns = me.MethodDescriptor.GetReturns();

            // Arrays
            if (returns.Dimensions > 0)
            {
                op = new Areturn();
            }
            else
            {
                switch (returns.TypeCode)
                {
                    case 'L':
                        /// Returning a ref
                        op = new Areturn();
                        break;
                    // byte, char, int, short and boolean are all ints on the JVM operand stack, so
                    // they share ireturn.
                    case 'B':
                    case 'C':
                    case 'I':
                    case 'S':
                    case 'Z':
                        ///Return an integer
                        op = new Ireturn();
                        break;
                    case 'V':
                        /// Return void
                        op = new Return();
                        break;
                    case 'J':
                        ///Return Long
                        op = new Lreturn();
                        break;
                    case 'D':
                        ///Return Double
                        op = new Dreturn();
                        break;
                    case 'F':
                        ///Return Float
                        op = new Freturn();
                        break;
                }
            }

            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// Local index 0 to 3 uses the one-byte iload_n form, 4 to 255 uses iload with a byte
        /// operand, and 256 to 65535 uses the wide prefix with a two-byte operand. Negative indices
        /// and anything above 65535 throw ArgumentException. Example: 2 gives iload_2, 9 gives
        /// iload 9 and 300 gives wide iload 300. The other load and store methods below follow the
        /// same ranges.
        /// </summary>
        public Opcode Iload(int value)
        {
            Opcode op = null;

            switch (value) {
                case 0:
                    op = new Iload_0();
                    break;
                case 1:
                    op = new Iload_1();
                    break;
                case 2:
                    op = new Iload_2();
                    break;
                case 3:
                    op = new Iload_3();
                    break;
            }

            if (op == null) {
                if ((value >= 0) && (value <= 255))
                {
                    op = new Iload();
                    op.AddArg((byte)value);
                }
                else if ((value >= 256) && (value <= 65535)) {
                    op = new Iload();
                    // Wide gives the instruction the wide prefix, which is what allows the 16-bit
                    // index passed next.
                    op.Wide = true;
                    op.AddArg((ushort)value);
                }
                else {
                    throw new ArgumentException("The Iload opcode is limited to values < 65536.");
                }
            }
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// A long occupies two local slots, value and value + 1; the index given is the first of
        /// them, and the range checks apply to it alone.
        /// </summary>
        public Opcode Lload(int value)
        {
            Opcode op = null;

            switch (value) {
                case 0:
                    op = new Lload_0();
                    break;
                case 1:
                    op = new Lload_1();
                    break;
                case 2:
                    op = new Lload_2();
                    break;
                case 3:
                    op = new Lload_3();
                    break;
            }

            if (op == null) {
                if ((value >= 0) && (value <= 255))
                {
                    op = new Lload();
                    op.AddArg((byte)value);
                }
                else if ((value >= 256) && (value <= 65535)) {
                    op = new Lload();
                    op.Wide = true;
                    op.AddArg((ushort)value);
                }
                else {
                    throw new ArgumentException("The Lload opcode is limited to values < 65536.");
                }
            }
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// Same index ranges as Iload, for a float local of one slot.
        /// </summary>
        public Opcode Fload(int value)
        {
            Opcode op = null;

            switch (value) {
                case 0:
                    op = new Fload_0();
                    break;
                case 1:
                    op = new Fload_1();
                    break;
                case 2:
                    op = new Fload_2();
                    break;
                case 3:
                    op = new Fload_3();
                    break;
            }

            if (op == null) {
                if ((value >= 0) && (value <= 255))
                {
                    op = new Fload();
                    op.AddArg((byte)value);
                }
                else if ((value >= 256) && (value <= 65535)) {
                    op = new Fload();
                    op.Wide = true;
                    op.AddArg((ushort)value);
                }
                else {
                    throw new ArgumentException("The Fload opcode is limited to values < 65536.");
                }
            }
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// Like Lload, the index names the first of the two slots a double occupies.
        /// </summary>
        public Opcode Dload(int value)
        {
            Opcode op = null;

            switch (value) {
                case 0:
                    op = new Dload_0();
                    break;
                case 1:
                    op = new Dload_1();
                    break;
                case 2:
                    op = new Dload_2();
                    break;
                case 3:
                    op = new Dload_3();
                    break;
            }

            if (op == null) {
                if ((value >= 0) && (value <= 255))
                {
                    op = new Dload();
                    op.AddArg((byte)value);
                }
                else if ((value >= 256) && (value <= 65535)) {
                    op = new Dload();
                    op.Wide = true;
                    op.AddArg((ushort)value);
                }
                else {
                    throw new ArgumentException("The Dload opcode is limited to values < 65536.");
                }
            }
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// Loads a reference. In an instance method, slot 0 holds this, so Aload(0) gives aload_0.
        /// </summary>
        public Opcode Aload(int value)
        {
            Opcode op = null;

            switch (value) {
                case 0:
                    op = new Aload_0();
                    break;
                case 1:
                    op = new Aload_1();
                    break;
                case 2:
                    op = new Aload_2();
                    break;
                case 3:
                    op = new Aload_3();
                    break;
            }

            if (op == null) {
                if ((value >= 0) && (value <= 255))
                {
                    op = new Aload();
                    op.AddArg((byte)value);
                }
                else if ((value >= 256) && (value <= 65535)) {
                    op = new Aload();
                    op.Wide = true;
                    op.AddArg((ushort)value);
                }
                else {
                    throw new ArgumentException("The Aload opcode is limited to values < 65536.");
                }
            }
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// Stores mirror the loads: the value on top of the stack goes into the local, using the
        /// same 0-3, byte and wide ranges.
        /// </summary>
        public Opcode Istore(int value)
        {
            Opcode op = null;

            switch (value) {
                case 0:
                    op = new Istore_0();
                    break;
                case 1:
                    op = new Istore_1();
                    break;
                case 2:
                    op = new Istore_2();
                    break;
                case 3:
                    op = new Istore_3();
                    break;
            }

            if (op == null) {
                if ((value >= 0) && (value <= 255))
                {
                    op = new Istore();
                    op.AddArg((byte)value);
                }
                else if ((value >= 256) && (value <= 65535)) {
                    op = new Istore();
                    op.Wide = true;
                    op.AddArg((ushort)value);
                }
                else {
                    throw new ArgumentException("The Istore opcode is limited to values < 65536.");
                }
            }
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// Writes both slots, value and value + 1, for the long taken from the stack.
        /// </summary>
        public Opcode Lstore(int value)
        {
            Opcode op = null;

            switch (value) {
                case 0:
                    op = new Lstore_0();
                    break;
                case 1:
                    op = new Lstore_1();
                    break;
                case 2:
                    op = new Lstore_2();
                    break;
                case 3:
                    op = new Lstore_3();
                    break;
            }

            if (op == null) {
                if ((value >= 0) && (value <= 255))
                {
                    op = new Lstore();
                    op.AddArg((byte)value);
                }
                else if ((value >= 256) && (value <= 65535)) {
                    op = new Lstore();
                    op.Wide = true;
                    op.AddArg((ushort)value);
                }
                else {
                    throw new ArgumentException("The Lstore opcode is limited to values < 65536.");
                }
            }
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// Same ranges as Istore, for a float value.
        /// </summary>
        public Opcode Fstore(int value)
        {
            Opcode op = null;

            switch (value) {
                case 0:
                    op = new Fstore_0();
                    break;
                case 1:
                    op = new Fstore_1();
                    break;
                case 2:
                    op = new Fstore_2();
                    break;
                case 3:
                    op = new Fstore_3();
                    break;
            }

            if (op == null) {
                if ((value >= 0) && (value <= 255))
                {
                    op = new Fstore();
                    op.AddArg((byte)value);
                }
                else if ((value >= 256) && (value <= 65535)) {
                    op = new Fstore();
                    op.Wide = true;
                    op.AddArg((ushort)value);
                }
                else {
                    throw new ArgumentException("The Fstore opcode is limited to values < 65536.");
                }
            }
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// Writes both slots, value and value + 1, for the double taken from the stack.
        /// </summary>
        public Opcode Dstore(int value)
        {
            Opcode op = null;

            switch (value) {
                case 0:
                    op = new Dstore_0();
                    break;
                case 1:
                    op = new Dstore_1();
                    break;
                case 2:
                    op = new Dstore_2();
                    break;
                case 3:
                    op = new Dstore_3();
                    break;
            }

            if (op == null) {
                if ((value >= 0) && (value <= 255))
                {
                    op = new Dstore();
                    op.AddArg((byte)value);
                }
                else if ((value >= 256) && (value <= 65535)) {
                    op = new Dstore();
                    op.Wide = true;
                    op.AddArg((ushort)value);
                }
                else {
                    throw new ArgumentException("The Dstore opcode is limited to values < 65536.");
                }
            }
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// Also stores the return address that jsr pushes, which Ret later reads from the same
        /// slot.
        /// </summary>
        public Opcode Astore(int value)
        {
            Opcode op = null;

            switch (value) {
                case 0:
                    op = new Astore_0();
                    break;
                case 1:
                    op = new Astore_1();
                    break;
                case 2:
                    op = new Astore_2();
                    break;
                case 3:
                    op = new Astore_3();
                    break;
            }

            if (op == null) {
                if ((value >= 0) && (value <= 255))
                {
                    op = new Astore();
                    op.AddArg((byte)value);
                }
                else if ((value >= 256) && (value <= 65535)) {
                    op = new Astore();
                    op.Wide = true;
                    op.AddArg((ushort)value);
                }
                else {
                    throw new ArgumentException("The Aload opcode is limited to values < 65536.");
                }
            }
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Nop()
        {
            Opcode op = new Nop();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Breakpoint()
        {
            Opcode op = new Breakpoint();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// pop removes one single-slot value; Pop2 removes either one long or double or two
        /// single-slot values.
        /// </summary>
        public Opcode Pop()
        {
            Opcode op = new Pop();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Pop2()
        {
            Opcode op = new Pop2();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// swap exchanges two single-slot values only; the JVM has no swap form for long or double.
        /// </summary>
        public Opcode Swap()
        {
            Opcode op = new Swap();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// Delegates to the MethodEditor without building an Opcode, so no queued labels or line
        /// number are consumed and LastAdded is unchanged.
        /// </summary>
        public void InstSwap()
        {
            me.InstSwap();
        }

        public Opcode Iadd()
        {
            Opcode op = new Iadd();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ladd()
        {
            Opcode op = new Ladd();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Fadd()
        {
            Opcode op = new Fadd();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Dadd()
        {
            Opcode op = new Dadd();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Isub()
        {
            Opcode op = new Isub();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Lsub()
        {
            Opcode op = new Lsub();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Fsub()
        {
            Opcode op = new Fsub();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Dsub()
        {
            Opcode op = new Dsub();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Imul()
        {
            Opcode op = new Imul();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Lmul()
        {
            Opcode op = new Lmul();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Fmul()
        {
            Opcode op = new Fmul();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Dmul()
        {
            Opcode op = new Dmul();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Idiv()
        {
            // idiv and ldiv throw ArithmeticException at run time on a zero divisor, while fdiv
            // and ddiv follow IEEE rules and yield infinity or NaN. The rem forms split the same
            // way.
            Opcode op = new Idiv();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ldiv()
        {
            Opcode op = new Ldiv();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Fdiv()
        {
            Opcode op = new Fdiv();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ddiv()
        {
            Opcode op = new Ddiv();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Irem()
        {
            Opcode op = new Irem();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Lrem()
        {
            Opcode op = new Lrem();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Frem()
        {
            Opcode op = new Frem();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Drem()
        {
            Opcode op = new Drem();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ineg()
        {
            // Negation of the smallest int leaves it unchanged, because -(-2147483648) overflows
            // back to -2147483648.
            Opcode op = new Ineg();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Lneg()
        {
            Opcode op = new Lneg();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Fneg()
        {
            Opcode op = new Fneg();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Dneg()
        {
            Opcode op = new Dneg();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ishl()
        {
            // The shift count is always an int on the stack, even for Lshl, Lshr and Lushr. The
            // JVM uses its low 5 bits for int shifts and its low 6 bits for long shifts.
            Opcode op = new Ishl();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Lshl()
        {
            Opcode op = new Lshl();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ishr()
        {
            Opcode op = new Ishr();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Lshr()
        {
            Opcode op = new Lshr();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Iushr()
        {
            // ushr shifts in zero bits where shr copies the sign bit, so -8 ushr 1 as an int gives
            // 2147483644.
            Opcode op = new Iushr();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Lushr()
        {
            Opcode op = new Lushr();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Iand()
        {
            // The bitwise emitters pop two values of the prefix type and push one; boolean logic
            // compiled to ints uses Iand, Ior and Ixor.
            Opcode op = new Iand();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Land()
        {
            Opcode op = new Land();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ior()
        {
            Opcode op = new Ior();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Lor()
        {
            Opcode op = new Lor();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ixor()
        {
            Opcode op = new Ixor();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Lxor()
        {
            Opcode op = new Lxor();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Iinc(int value, int incval)
        {
            Opcode op = new Iinc();

            // The narrow form needs both a local index of 0-255 and an increment of -128..127; if
            // either falls outside, both operands go out as 16 bits with the wide prefix. Example:
            // Iinc(3, 200) is wide, since 200 exceeds a signed byte, while Iinc(3, -5) is narrow
            // with -5 stored as 251.
            if ((incval >= -128) && (incval <= 127) && (value >= 0) && (value <= 255))
            {
                op.AddArg((byte)value);
                op.AddArg((byte)incval);
            }
            else
            {
                op.Wide = true;
                op.AddArg((ushort)value);
                // -300 cast to ushort is 65236, which wide iinc reads as the signed 16-bit value
                // -300.
                op.AddArg((ushort)incval);
            }

            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// Iinc(value) and Idec(value) are the add-one and subtract-one forms.
        /// </summary>
        public Opcode Iinc(int value)
        {
            return Iinc(value, 1);
        }

        public Opcode Idec(int value)
        {
            return Iinc(value, -1);
        }

        public Opcode I2l()
        {
            // Conversions change the slot width: I2l, I2d, F2l and F2d take one slot and produce
            // two, while L2i, L2f, D2i and D2f do the reverse.
            Opcode op = new I2l();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode I2f()
        {
            Opcode op = new I2f();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode I2d()
        {
            Opcode op = new I2d();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode L2i()
        {
            Opcode op = new L2i();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode L2f()
        {
            Opcode op = new L2f();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode L2d()
        {
            Opcode op = new L2d();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode F2i()
        {
            Opcode op = new F2i();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode F2l()
        {
            Opcode op = new F2l();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode F2d()
        {
            Opcode op = new F2d();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode D2i()
        {
            Opcode op = new D2i();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode D2l()
        {
            Opcode op = new D2l();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode D2f()
        {
            Opcode op = new D2f();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode I2b()
        {
            // I2b, I2c and I2s narrow an int and leave an int: i2b sign-extends the low 8 bits
            // (200 becomes -56), i2c zero-extends the low 16, and i2s sign-extends the low 16.
            Opcode op = new I2b();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode I2c()
        {
            Opcode op = new I2c();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode I2s()
        {
            Opcode op = new I2s();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Lcmp()
        {
            // Pushes the int -1, 0 or 1 for less, equal or greater, which the zero-comparing Ifxx
            // branches then test.
            Opcode op = new Lcmp();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Fcmpl()
        {
            // Fcmpl and Fcmpg differ only on NaN: fcmpl pushes -1 and fcmpg pushes 1. Dcmpl and
            // Dcmpg are the double forms with the same split.
            Opcode op = new Fcmpl();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Fcmpg()
        {
            Opcode op = new Fcmpg();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Dcmpl()
        {
            Opcode op = new Dcmpl();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Dcmpg()
        {
            Opcode op = new Dcmpg();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ifeq(String label)
        {
            // The single-operand ifs pop one int and compare it against zero.
            Opcode op = new Ifeq();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ifne(String label)
        {
            Opcode op = new Ifne();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Iflt(String label)
        {
            Opcode op = new Iflt();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ifge(String label)
        {
            Opcode op = new Ifge();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ifgt(String label)
        {
            Opcode op = new Ifgt();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ifle(String label)
        {
            Opcode op = new Ifle();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode If_icmpeq(String label)
        {
            // The if_icmp forms pop two ints and compare the lower one against the top one;
            // If_acmpeq and If_acmpne compare two references by identity.
            Opcode op = new If_icmpeq();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode If_icmpne(String label)
        {
            Opcode op = new If_icmpne();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode If_icmplt(String label)
        {
            Opcode op = new If_icmplt();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode If_icmpge(String label)
        {
            Opcode op = new If_icmpge();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode If_icmpgt(String label)
        {
            Opcode op = new If_icmpgt();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode If_icmple(String label)
        {
            Opcode op = new If_icmple();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode If_acmpeq(String label)
        {
            Opcode op = new If_acmpeq();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode If_acmpne(String label)
        {
            Opcode op = new If_acmpne();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Tableswitch(String defaultLabel, int low, int high, String[] labels)
        {
            Opcode op = new Tableswitch();
            int intCounter = 0;
            // Padding is set because tableswitch operands start on a four-byte boundary after the
            // opcode. The default and each target are four-byte offsets, hence
            // AddWideDestinationArg. The labels parameter hides the field of the same name here,
            // so the queued labels wait for Decorate. It needs one target per value from low to
            // high: low 3 and high 5 need three labels.
            op.Padding = true;
            op.PleaseRefine = true;
            op.AddWideDestinationArg(defaultLabel);
            op.AddArg(low);
            op.AddArg(high);

            intCounter = 0;
            while (intCounter < labels.Length)
            {
                op.AddWideDestinationArg(labels[intCounter]);
                intCounter++;
            }
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Lookupswitch(String defaultLabel, int[] offsets, String[] labels)
        {
            Opcode op = new Lookupswitch();
            int intCounter = 0;
            op.Padding = true;
            op.PleaseRefine = true;
            op.AddWideDestinationArg(defaultLabel);
            // offsets holds the match values, each written just before the label at the same
            // position, so labels must be at least as long as offsets. The pairs go out in the
            // order given, and the JVM requires ascending match values.
            op.AddArg(offsets.Length);

            intCounter = 0;
            while (intCounter < offsets.Length)
            {
                op.AddArg(offsets[intCounter]);
                op.AddWideDestinationArg(labels[intCounter]);
                intCounter++;
            }
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Getstatic(String className, String fieldName, String descriptor)
        {
            Opcode op = new Getstatic();
            // Field access takes a Fieldref pool index built from the class name, field name and
            // type descriptor, such as "Ljava/lang/Class;". The static forms name only the class;
            // Getfield and Putfield also pop an object reference.
            ushort index = AddFieldref(className, fieldName, descriptor);
            op.AddArg(index);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Putstatic(String className, String fieldName, String descriptor)
        {
            Opcode op = new Putstatic();
            ushort index = 0;
            index = AddFieldref(className, fieldName, descriptor);
            op.AddArg(index);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Getfield(String className, String fieldName, String descriptor)
        {
            Opcode op = new Getfield();
            ushort index = AddFieldref(className, fieldName, descriptor);
            op.AddArg(index);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Putfield(String className, String fieldName, String descriptor)
        {
            Opcode op = new Putfield();
            ushort index = 0;
            index = AddFieldref(className, fieldName, descriptor);
            op.AddArg(index);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Invokevirtual(String className, String methodName, String descriptor)
        {
            Opcode op = new Invokevirtual();
            // Method calls take a Methodref index; the descriptor fixes how many stack values are
            // popped and what is pushed.
            ushort index = AddMethodRef(className, methodName, descriptor);
            op.AddArg(index);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Invokespecial(String className, String methodName, String descriptor, bool isInterface = false)
        {
            Opcode op = new Invokespecial();
            // isInterface switches the pool entry to an InterfaceMethodref, which the JVM requires
            // when the named class is an interface.
            ushort index = isInterface ? AddInterfaceMethodref(className, methodName, descriptor) : AddMethodRef(className, methodName, descriptor);
            op.AddArg(index);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Invokestatic(String className, String methodName, String descriptor, bool isInterface = false)
        {
            Opcode op = new Invokestatic();
            // As with Invokespecial, a static method declared on an interface needs isInterface
            // set so that an InterfaceMethodref is used.
            ushort index = isInterface ? AddInterfaceMethodref(className, methodName, descriptor) : AddMethodRef(className, methodName, descriptor);
            op.AddArg(index);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Invokeinterface(String className, String methodName, String descriptor)
        {
            ClassFileMethodDescriptor cmd = new ClassFileMethodDescriptor(descriptor);
            Opcode op = new Invokeinterface();
            ushort index = 0;
            int args = cmd.AllocationCount + 1; // argument slots (long and double take two) and the receiver

            index = AddInterfaceMethodref(className, methodName, descriptor);
            op.AddArg(index);
            // The count operand is the number of stack slots the call pops; for the descriptor
            // (JI)V that is 2 for the long, 1 for the int and 1 for the receiver, 4 in all.
            op.AddArg((byte)args);
            // The instruction format requires a trailing zero byte after the count.
            op.AddArg((byte)0);

            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        /// <summary>
        /// Unlike the other emitters, this one returns nothing, though LastAdded still reflects the
        /// new opcode.
        /// </summary>
        public void Invokedynamic(String dynamicNamePart,
                                  String dynamicDescriptorPart,
                                  BCEMethodHandleKind methodKind,
                                  String classPart,
                                  String namePart,
                                  String descriptorPart,
                                  IEmissionArgument[] bootArguments = null,
                                  bool bootInterface = false)
        {
            // Major version 51 is the first to define invokedynamic; lower versions throw before
            // anything is added to the pool.
            if (ce.MajorVersion < 51)
            {
                throw new PlatformNotSupportedException("The invokedynamic opcode is only supported on Java JVM 1.7 and above. You have defined a class file format emulation level of: " + ce.Emulation);
            }

            Opcode op = new Invokedynamic();
            ushort indexOfInvokeDynamicRuleRef = AddInvokedynamicCallRef(dynamicNamePart, dynamicDescriptorPart, methodKind, classPart, namePart, descriptorPart, bootArguments, bootInterface);

            op.AddArg(indexOfInvokeDynamicRuleRef);
            // The invokedynamic format ends with two zero bytes after the index, written here as
            // one zero ushort.
            op.AddArg((ushort)0);

            me.AddOpcode(op);
            Decorate(op);
        }

        public Opcode New(String className)
        {
            Opcode op = new New();
            // new only allocates the object; an initialised object also needs Dup and an
            // Invokespecial of <init>.
            ushort index = AddClass(className);
            op.AddArg(index);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Arraystore(String type)
        {
            Object tmp = null;
            Opcode op = null;
            byte tcode = 0;

            // Picks the store by element type name through nlookup. A name missing from the table,
            // or one mapped to a code outside 4-11, gets aastore. boolean and byte share bastore,
            // since the JVM uses it for both.
            if (nlookup.ContainsKey(type))
            {
                tmp = nlookup[type];
            }

            // tmp stays null only when type is missing from nlookup, since found values are boxed
            // bytes that are unboxed below.
            if (tmp == null)
            {
                /// Assume that it's an Object
                op = new Aastore();
            }
            else
            {
                tcode = (byte)tmp;

                switch (tcode)
                {
                    case AssemblyTool.BOOLEAN_TYPE:
                        op = new Bastore();
                        break;
                    case AssemblyTool.CHAR_TYPE:
                        op = new Castore();
                        break;
                    case AssemblyTool.FLOAT_TYPE:
                        op = new Fastore();
                        break;
                    case AssemblyTool.DOUBLE_TYPE:
                        op = new Dastore();
                        break;
                    case AssemblyTool.BYTE_TYPE:
                        op = new Bastore();
                        break;
                    case AssemblyTool.SHORT_TYPE:
                        op = new Sastore();
                        break;
                    case AssemblyTool.INT_TYPE:
                        op = new Iastore();
                        break;
                    case AssemblyTool.LONG_TYPE:
                        op = new Lastore();
                        break;
                    default:
                        op = new Aastore();
                        break;
                }
            }
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Arrayload(String type)
        {
            Object tmp = null;
            Opcode op = null;
            byte tcode = 0;

            // Same lookup as Arraystore, yielding the matching load, with aaload as the fallback
            // and baload for both boolean and byte.
            if (nlookup.ContainsKey(type))
            {
                tmp = nlookup[type];
            }

            if (tmp == null)
            {
                /// Assume that it's an Object
                op = new Aaload();
            }
            else
            {
                tcode = (byte)tmp;

                switch (tcode)
                {
                    case AssemblyTool.BOOLEAN_TYPE:
                        op = new Baload();
                        break;
                    case AssemblyTool.CHAR_TYPE:
                        op = new Caload();
                        break;
                    case AssemblyTool.FLOAT_TYPE:
                        op = new Faload();
                        break;
                    case AssemblyTool.DOUBLE_TYPE:
                        op = new Daload();
                        break;
                    case AssemblyTool.BYTE_TYPE:
                        op = new Baload();
                        break;
                    case AssemblyTool.SHORT_TYPE:
                        op = new Saload();
                        break;
                    case AssemblyTool.INT_TYPE:
                        op = new Iaload();
                        break;
                    case AssemblyTool.LONG_TYPE:
                        op = new Laload();
                        break;
                    default:
                        op = new Aaload();
                        break;
                }
            }
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Newarray(byte type)
        {
            Opcode op = new Newarray();
            // type is written as given, for example INT_TYPE (10), with no check against the 4-11
            // range.
            op.AddArg(type);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Newarray(String type)
        {
            Object tmp = null;
            Opcode op = null;
            byte tcode = 0;

            // Primitive names found in nlookup become newarray with their atype; any other name is
            // treated as a class and goes to Anewarray, whose class entry takes the name
            // unchanged.
            if (nlookup.ContainsKey(type))
            {
                tmp = nlookup[type];
            }

            if (tmp == null)
            {
                /// Assume that it's an Object
                op = Anewarray(type);
            }
            else
            {
                tcode = (byte)tmp;
                op = Newarray(tcode);
            }
            return op;
        }

        public Opcode Anewarray(String className)
        {
            Opcode op = new Anewarray();
            ushort index = AddClass(className);
            op.AddArg(index);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Arraylength()
        {
            Opcode op = new Arraylength();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Athrow()
        {
            Opcode op = new Athrow();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Checkcast(String className)
        {
            Opcode op = new Checkcast();
            // checkcast leaves the reference on the stack and throws ClassCastException on a
            // mismatch, letting null through; Instanceof replaces the reference with 1 or 0, and
            // null gives 0.
            ushort index = AddClass(className);
            op.AddArg(index);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Instanceof(String className)
        {
            Opcode op = new Instanceof();
            ushort index = AddClass(className);
            op.AddArg(index);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Monitorenter()
        {
            // monitorenter pops an object and takes its lock, and a matching Monitorexit on the
            // same object releases it.
            Opcode op = new Monitorenter();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Monitorexit()
        {
            Opcode op = new Monitorexit();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Multianewarray(String className, int dim)
        {
            Opcode op = null;
            ushort index = 0;
            String typeName = className;
            // A name starting with "[" is taken as an array descriptor already. Any other name is
            // passed with dim to DescriptorUtilities.Decode, whose result becomes the class entry.
            if (!className.StartsWith("["))
            {
                typeName = DescriptorUtilities.Decode(className, dim);
            }

            op = new Multianewarray();
            index = AddClass(typeName);
            op.AddArg(index);
            // dim is written as a single byte; the JVM requires it to be at least 1 and no more
            // than the array type's dimensions.
            op.AddArg((byte)dim);

            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ifnull(String label)
        {
            Opcode op = new Ifnull();
            // Ifnull and Ifnonnull pop one reference and branch on whether it is null, with the
            // same label form as the other branches.
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ifnonnull(String label)
        {
            Opcode op = new Ifnonnull();
            op.PleaseRefine = true;
            op.AddDestinationArg(label);
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Ret(int value)
        {
            Opcode op = new Ret();

            // ret has no short forms, so only the byte and wide cases apply: 0-255 is narrow,
            // 256-65535 is wide, and anything else throws.
            if ((value >= 0) && (value <= 255))
            {
                op.AddArg((byte)value);
            }
            else if ((value >= 256) && (value <= 65535))
            {
                op.Wide = true;
                op.AddArg((ushort)value);
            }
            else
            {
                throw new ArgumentException("The Ret opcode is limited to values < 65536.");
            }
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Dup()
        {
            // dup copies one single-slot value; the _x1 and _x2 variants insert the copy one or
            // two slots lower. The dup2 forms copy two slots, which is either one long or double
            // or two single-slot values.
            Opcode op = new Dup();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Dup_x1()
        {
            Opcode op = new Dup_x1();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Dup_x2()
        {
            Opcode op = new Dup_x2();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Dup2()
        {
            Opcode op = new Dup2();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Dup2_x1()
        {
            Opcode op = new Dup2_x1();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public Opcode Dup2_x2()
        {
            Opcode op = new Dup2_x2();
            me.AddOpcode(op);
            Decorate(op);
            return op;
        }

        public List<String> Labels
        {
            // Returns the live queue rather than a copy, so changes made through it alter what the
            // next opcode receives.
            get { return labels; }
        }

        public MethodEditor MethodEditor
        {
            get { return me; }
        }

        public Opcode LastAdded
        {
            get { return lastAdded; }
        }


        private int GetLabelCount()
        {
            // Post-increment: the first call returns 0 and the next returns 1, giving names like
            // has_already_0 and then has_already_1.
            int intRetVal = intLabelCnt;
            intLabelCnt++;
            return intRetVal;
        }

        private ushort AddMethodRef(String className, String methodName, String descriptor)
        {
            // Builds a Methodref from the three strings and returns the index that AddConstant
            // gives it, cast to ushort, the operand width the invoke instructions use.
            MethodReferencePoolEntry methoddef = new MethodReferencePoolEntry();
            methoddef.ClassName = className;
            methoddef.Name = methodName;
            methoddef.Type = descriptor;
            return (ushort)ce.AddConstant(methoddef);
        }

        private ushort AddInterfaceMethodref(String className, String methodName, String descriptor)
        {
            // Same as AddMethodRef, but with an InterfaceMethodref entry, which Invokeinterface
            // and the isInterface calls need.
            InterfaceMethodReferencePoolEntry methoddef = new InterfaceMethodReferencePoolEntry();
            methoddef.ClassName = className;
            methoddef.Name = methodName;
            methoddef.Type = descriptor;
            return (ushort)ce.AddConstant(methoddef);
        }

        private ushort AddInvokedynamicCallRef(String dynamicCall,
                                               String dynamicDescriptor,
                                               BCEMethodHandleKind methodKind,
                                               String bootClassName,
                                               String bootName,
                                               String bootDescriptor,
                                               IEmissionArgument[] bootArguments,
                                               bool bootInterface)
        {
            // Order matters here. The NameAndType for the call-site name and descriptor is added
            // first so that its index can be stored in the InvokeDynamic entry. The bootstrap row
            // index comes next, and only then is the InvokeDynamic entry added, whose index the
            // instruction uses.
            InvokeDynamicPoolEntry ind = new InvokeDynamicPoolEntry();
            NameAndTypePoolEntry natpe = new NameAndTypePoolEntry();
            ushort indexOfNameAndTypeInfo = 0;

            natpe.Name = dynamicCall;
            natpe.Type = dynamicDescriptor;
            indexOfNameAndTypeInfo = (ushort)ce.AddConstant(natpe);

            ind.NameAndTypeIndex = indexOfNameAndTypeInfo;
            ind.NameAndType = natpe;
            ind.BootstrapMethodIndex = AddBootstrapEntry(methodKind, bootClassName, bootName, bootDescriptor, bootArguments, bootInterface);

            return (ushort)ce.AddConstant(ind);
        }

        /// <summary>
        /// Adds the bootstrap method in this order: a MethodHandle (see AddMethodHandle), then a
        /// bootstrap-table row that points at the handle and at the static arguments.
        /// </summary>
        private ushort AddBootstrapEntry(BCEMethodHandleKind methodKind, String bootClassName, String bootName, String bootDescriptor, IEmissionArgument[] bootArguments, bool bootInterface)
        {
            BootstrapMethodTableEntry bsme = new BootstrapMethodTableEntry();

            // Call sites of a class with the same bootstrap method and arguments share one table entry.
            String key = String.Join("|", methodKind, bootClassName, bootName, bootDescriptor, bootInterface, String.Join("|", (bootArguments ?? new IEmissionArgument[0]).Select(a =>
                String.Join(",", a.Class, a.ClassName, a.FieldNamePart, a.FieldDescriptorPart, a.MethodNamePart, a.MethodDescriptorPart, a.MethodHandleKind, a.KeyValue, a.ConstantValue?.GetType(), a.ConstantValue))));
            // The key lists each argument's fields, including the runtime type of its constant, so
            // an int 5 and a long 5 give different keys even though both print as 5. The table is
            // static and held per ClassEditor, so every AssemblyTool writing to the same class
            // shares it, and it goes away with the editor.
            Dictionary<String, ushort> entries = bootstrapEntries.GetOrCreateValue(ce);
            if (entries.TryGetValue(key, out ushort shared))
            {
                // A hit returns the existing row index without adding another method handle or
                // row.
                return shared;
            }

            // When the class editor is verbose, each new bootstrap method is printed to the
            // console before its entries are built.
            if (ce.Verbose)
            {
                Console.WriteLine("Bootstrap Class Name           : " + bootClassName);
                Console.WriteLine("Item Name (Method/Field)       : " + bootName);
                Console.WriteLine("Item Descriptor (Method/Field) : " + bootDescriptor);
            }

            // The bootstrap method is added first as a MethodHandle, then each static argument,
            // and the row itself last, so that the row can hold all their indices.
            bsme.MethodRefIndex = AddMethodHandle(methodKind, bootClassName, bootName, bootDescriptor, bootInterface);
            // The static arguments are loadable constants, added to the pool as ldc adds them: a
            // field or method with a handle kind is a method handle, a lone method descriptor a
            // method type.
            bsme.ArgumentsIndices = new ushort[bootArguments?.Length ?? 0];
            for (int i = 0; i < bsme.ArgumentsIndices.Length; i++)
            {
                object constValue = bootArguments[i].ConstantValue;
                // The checks run in order: an argument with a field name becomes a field handle
                // even if it also has a method name, and only a method descriptor with no name
                // becomes a MethodType. A method handle uses an InterfaceMethodref when KeyValue
                // equals ClassDeconstructor.INTERFACE_METHOD_KEY.
                if (bootArguments[i].FieldNamePart != null) bsme.ArgumentsIndices[i] = AddMethodHandle((BCEMethodHandleKind)bootArguments[i].MethodHandleKind, bootArguments[i].ClassName, bootArguments[i].FieldNamePart, bootArguments[i].FieldDescriptorPart, false);
                else if (bootArguments[i].MethodNamePart != null) bsme.ArgumentsIndices[i] = AddMethodHandle((BCEMethodHandleKind)bootArguments[i].MethodHandleKind, bootArguments[i].ClassName, bootArguments[i].MethodNamePart, bootArguments[i].MethodDescriptorPart, bootArguments[i].KeyValue == ClassDeconstructor.INTERFACE_METHOD_KEY);
                else if (bootArguments[i].Class) bsme.ArgumentsIndices[i] = AddClass(bootArguments[i].ClassName);
                else if (bootArguments[i].MethodDescriptorPart != null) bsme.ArgumentsIndices[i] = (ushort)ce.AddConstant(new MethodTypePoolEntry() { Descriptor = bootArguments[i].MethodDescriptorPart });
                else if (constValue is String) bsme.ArgumentsIndices[i] = ce.CreateConstantAttribute((String)constValue).ValueIndex;
                else if (constValue is Int32) bsme.ArgumentsIndices[i] = ce.CreateConstantAttribute((Int32)constValue).ValueIndex;
                else if (constValue is Int64) bsme.ArgumentsIndices[i] = ce.CreateConstantAttribute((Int64)constValue).ValueIndex;
                else if (constValue is Single) bsme.ArgumentsIndices[i] = ce.CreateConstantAttribute((Single)constValue).ValueIndex;
                else if (constValue is Double) bsme.ArgumentsIndices[i] = ce.CreateConstantAttribute((Double)constValue).ValueIndex;
            }
            // The assignment stores the new row index under the key and returns it, so the next
            // identical call site in this class hits the lookup above.
            return entries[key] = (ushort)ce.AddBootstrapTableEntry(bsme);
        }

        /// <summary>
        /// Adds a MethodHandle over a Fieldref for the field kinds, over an InterfaceMethodref for
        /// REF_invokeInterface or a method of an interface, and over a Methodref otherwise.
        /// </summary>
        private ushort AddMethodHandle(BCEMethodHandleKind methodKind, String className, String name, String descriptor, bool isInterface)
        {
            MethodHandlePoolEntry handle = new MethodHandlePoolEntry();

            handle.ReferenceKind = methodKind;
            // The field kinds sit at or below REF_putStatic, matching JVM reference kinds 1 to 4
            // (getField, getStatic, putField and putStatic), and their handle points at a
            // Fieldref. Example: REF_invokeStatic on a class method falls to the Methodref case.
            if (methodKind <= BCEMethodHandleKind.REF_putStatic) handle.ReferenceIndex = AddFieldref(className, name, descriptor);
            else if (isInterface || methodKind == BCEMethodHandleKind.REF_invokeInterface) handle.ReferenceIndex = AddInterfaceMethodref(className, name, descriptor);
            else handle.ReferenceIndex = AddMethodRef(className, name, descriptor);
            // Both the pool index and the entry object it names are stored on the handle.
            handle.Reference = ce.GetConstant(handle.ReferenceIndex);
            return (ushort)ce.AddConstant(handle);
        }


        private ushort AddFieldref(String className, String fieldName, String descriptor)
        {
            FieldReferencePoolEntry fielddef = new FieldReferencePoolEntry();
            fielddef.ClassName = className;
            fielddef.Name = fieldName;
            fielddef.Type = descriptor;

            ushort index = (ushort)ce.AddConstant(fielddef);

            // A field of the class being written gets Local set and this class's own pool index;
            // both are set on the entry object after AddConstant has returned its index.
            if (className.Equals(ce.ClassName))
            {
                // Now mark it as a local and define the class index
                fielddef.Local = true;
                fielddef.ClassIndex = ce.ThisClassIndex;
            }

            return index;
        }

        private ushort AddClass(String className)
        {
            // Builds a Class entry from the name exactly as given; New, Anewarray, Checkcast,
            // Instanceof, Multianewarray and class bootstrap arguments all take their operand from
            // here.
            ClassPoolEntry classdef = new ClassPoolEntry();
            classdef.ClassName = className;
            return (ushort)ce.AddConstant(classdef);
        }

        /// <summary>
        /// Runs right after each AddOpcode. It records LastAdded, then moves every queued label
        /// onto the opcode and empties the queue, so one label never reaches two opcodes.
        /// </summary>
        private void Decorate(Opcode current)
        {
            lastAdded = current;
            if (labels != null && labels.Count > 0)
            {
                current.Labels.AddRange(labels);
                labels.Clear();
            }
            // The line number set by PointLineNumber is copied onto this opcode only. The reset
            // below puts back NOLINE, so every later opcode keeps NOLINE until PointLineNumber is
            // called again.
            if (lineNumber >= (ushort)0)
            {
                current.LineNumber = lineNumber;
            }
            lineNumber = Opcode.NOLINE;
        }

    }
}
