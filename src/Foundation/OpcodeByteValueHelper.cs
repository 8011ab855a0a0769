#pragma warning disable 1591
using System;
using System.Collections.Generic;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{

    /// <summary>
    /// Every public member except Lookup is an extension method on OpcodeByteValue, so callers
    /// write op.GetInstructionSize() or op.ToCode() rather than naming this class. No instance
    /// state exists: all answers come from the static array and the static dictionary, which are
    /// fixed once type initialization has finished.
    /// </summary>
    public static class OpcodeByteValueHelper
    {
        /// <summary>
        /// Maps each lower-case mnemonic, exactly as ToCode produces it, to its enum value. The
        /// null initializer is replaced by the static constructor before any member can read it, so
        /// Lookup never sees null here. The dictionary is built with the default string comparer,
        /// which is case-sensitive, so every key and every probe must be lower-cased the same way;
        /// Lookup does that with ToLowerInvariant on the caller's text.
        /// </summary>
        private static Dictionary<string, OpcodeByteValue> stringToOCBV = null;
        
        /// <summary>
        /// Being a struct, a row is copied whenever Row returns it, so a caller that changes a
        /// field on the result changes only its own copy and the table stays as written. A row
        /// created with new and no initializers has a zero delta, zero size, all three flags false
        /// and OpcodeValue set to the enum's zero value, which is what Row hands back for
        /// out-of-range bytes.
        /// </summary>
        private struct OpcodeValueTableInfoRow
        {
            /// <summary>
            /// The opcode this row is written for. Row never compares it with the index it used, so
            /// a row placed at the wrong position would still be returned for that position;
            /// GetMirror reports this field directly.
            /// </summary>
            public OpcodeByteValue OpcodeValue;
            /// <summary>
            /// Net change in operand-stack slots after the instruction runs, with long and double
            /// entries counted as two. For example, ICONST_1 is +1, LCONST_0 is +2, IADD (two ints
            /// in, one out) is -1, LADD is -2 and LASTORE is -4. Rows whose change is not a fixed
            /// number hold VariableStackSize instead, so readers must test for that constant before
            /// using the value arithmetically.
            /// </summary>
            public int StackSizeDelta;
            /// <summary>
            /// Encoded length in bytes counting the opcode byte itself: NOP is 1, BIPUSH 2, SIPUSH
            /// 3, INVOKEINTERFACE 5. A value of 0 appears on the TABLESWITCH, LOOKUPSWITCH and WIDE
            /// rows, whose length depends on their operands, and on the default row Row returns for
            /// bytes past the table.
            /// </summary>
            public int InstructionSize;
            /// <summary>
            /// True on the conditional branches (IFEQ through IF_ACMPNE, IFNULL, IFNONNULL), on
            /// GOTO, JSR, GOTO_W and JSR_W, and on both switch instructions. RET, ATHROW and the
            /// return instructions are written with false, so this flag alone does not mark every
            /// instruction that ends straight-line flow.
            /// </summary>
            public bool IsFlowInstruction;
            /// <summary>
            /// True on the one-byte forms that carry a slot number in their name (ILOAD_0 through
            /// ALOAD_3, ISTORE_0 through ASTORE_3), on the operand-taking stores ISTORE through
            /// ASTORE, and on IINC. The operand-taking loads ILOAD through ALOAD are written with
            /// false, so the flag follows the table as written and not the load or store family as
            /// a whole.
            /// </summary>
            public bool UsingVariable;
            /// <summary>
            /// True on the load and store rows for long and double locals: LLOAD, DLOAD, LSTORE,
            /// DSTORE and all of their _0 to _3 forms. Array, arithmetic, return and conversion
            /// rows for long and double are written with false, so the flag is narrower than every
            /// instruction that touches a two-slot value.
            /// </summary>
            public bool ExtraWide;
        }

        /// <summary>
        /// Stored in StackSizeDelta to flag rows whose stack change is not a single fixed number.
        /// It lies far outside the -4 to +2 range that the fixed deltas in the table use, so it
        /// cannot be confused with a real delta, but it is still an ordinary int. A caller that
        /// adds it blindly to a running depth of 5 would get -99995, so the comparison against this
        /// constant has to come first.
        /// </summary>
        public const int VariableStackSize = -100000;

        /// <summary>
        /// Row N must describe opcode byte N, because Row indexes this array with the opcode's byte
        /// value and never searches it. Inserting, removing or reordering a single row shifts every
        /// later opcode onto the wrong facts. VariableStackSize appears on LDC_W, LDC2_W, the
        /// numbered load and store forms, the four field-access rows, the invoke rows, ATHROW,
        /// WIDE, MULTIANEWARRAY, GOTO_W and JSR_W. InstructionSize 0 appears on TABLESWITCH,
        /// LOOKUPSWITCH and WIDE. The field is not readonly, so nothing but convention stops
        /// another member of this class from replacing the array.
        /// </summary>
        private static OpcodeValueTableInfoRow[] OpcodeTableInfo = new OpcodeValueTableInfoRow[]
        {
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.NOP        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x00
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ACONST_NULL , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x01
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ICONST_M1  , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x02
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ICONST_0   , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x03
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ICONST_1   , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x04
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ICONST_2   , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x05
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ICONST_3   , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x06
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ICONST_4   , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x07
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ICONST_5   , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x08
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LCONST_0   , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x09
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LCONST_1   , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x0A
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FCONST_0   , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x0B
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FCONST_1   , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x0C
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FCONST_2   , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x0D
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DCONST_0   , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x0E
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DCONST_1   , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x0F
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.BIPUSH     , InstructionSize = 2, UsingVariable = false, ExtraWide = false }, // 0x10
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.SIPUSH     , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0x11
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LDC        , InstructionSize = 2, UsingVariable = false, ExtraWide = false }, // 0x12
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LDC_W      , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0x13
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LDC2_W     , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0x14
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ILOAD      , InstructionSize = 2, UsingVariable = false, ExtraWide = false }, // 0x15
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LLOAD      , InstructionSize = 2, UsingVariable = false, ExtraWide = true  }, // 0x16
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FLOAD      , InstructionSize = 2, UsingVariable = false, ExtraWide = false }, // 0x17
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DLOAD      , InstructionSize = 2, UsingVariable = false, ExtraWide = true  }, // 0x18
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ALOAD      , InstructionSize = 2, UsingVariable = false, ExtraWide = false }, // 0x19
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ILOAD_0    , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x1A
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ILOAD_1    , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x1B
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ILOAD_2    , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x1C
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ILOAD_3    , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x1D
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LLOAD_0    , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x1E
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LLOAD_1    , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x1F
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LLOAD_2    , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x20
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LLOAD_3    , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x21
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FLOAD_0    , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x22
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FLOAD_1    , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x23
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FLOAD_2    , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x24
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FLOAD_3    , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x25
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DLOAD_0    , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x26
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DLOAD_1    , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x27
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DLOAD_2    , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x28
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DLOAD_3    , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x29
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ALOAD_0    , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x2A
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ALOAD_1    , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x2B
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ALOAD_2    , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x2C
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ALOAD_3    , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x2D
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.IALOAD     , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x2E
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LALOAD     , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x2F
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FALOAD     , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x30
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DALOAD     , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x31
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.AALOAD     , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x32
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.BALOAD     , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x33
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.CALOAD     , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x34
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.SALOAD     , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x35
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ISTORE     , InstructionSize = 2, UsingVariable = true,  ExtraWide = false }, // 0x36
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LSTORE     , InstructionSize = 2, UsingVariable = true,  ExtraWide = true  }, // 0x37
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FSTORE     , InstructionSize = 2, UsingVariable = true,  ExtraWide = false }, // 0x38
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DSTORE     , InstructionSize = 2, UsingVariable = true,  ExtraWide = true  }, // 0x39
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ASTORE     , InstructionSize = 2, UsingVariable = true,  ExtraWide = false }, // 0x3A
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ISTORE_0   , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x3B
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ISTORE_1   , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x3C
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ISTORE_2   , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x3D
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ISTORE_3   , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x3E
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LSTORE_0   , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x3F
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LSTORE_1   , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x40
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LSTORE_2   , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x41
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LSTORE_3   , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x42
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FSTORE_0   , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x43
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FSTORE_1   , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x44
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FSTORE_2   , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x45
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FSTORE_3   , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x46
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DSTORE_0   , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x47
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DSTORE_1   , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x48
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DSTORE_2   , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x49
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DSTORE_3   , InstructionSize = 1, UsingVariable = true,  ExtraWide = true  }, // 0x4A
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ASTORE_0   , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x4B
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ASTORE_1   , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x4C
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ASTORE_2   , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x4D
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ASTORE_3   , InstructionSize = 1, UsingVariable = true,  ExtraWide = false }, // 0x4E
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -3, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.IASTORE    , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x4F
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -4, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LASTORE    , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x50
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -3, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FASTORE    , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x51
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -4, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DASTORE    , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x52
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -3, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.AASTORE    , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x53
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -3, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.BASTORE    , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x54
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -3, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.CASTORE    , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x55
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -3, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.SASTORE    , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x56
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.POP        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x57
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.POP2       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x58
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DUP        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x59
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DUP_X1     , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x5A
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DUP_X2     , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x5B
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DUP2       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x5C
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DUP2_X1    , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x5D
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DUP2_X2    , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x5E
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.SWAP       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x5F
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.IADD       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x60
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LADD       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x61
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FADD       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x62
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DADD       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x63
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ISUB       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x64
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LSUB       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x65
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FSUB       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x66
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DSUB       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x67
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.IMUL       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x68
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LMUL       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x69
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FMUL       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x6A
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DMUL       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x6B
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.IDIV       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x6C
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LDIV       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x6D
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FDIV       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x6E
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DDIV       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x6F
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.IREM       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x70
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LREM       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x71
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FREM       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x72
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DREM       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x73
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.INEG       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x74
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LNEG       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x75
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FNEG       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x76
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DNEG       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x77
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ISHL       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x78
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LSHL       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x79
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ISHR       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x7A
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LSHR       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x7B
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.IUSHR      , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x7C
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LUSHR      , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x7D
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.IAND       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x7E
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LAND       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x7F
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.IOR        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x80
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LOR        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x81
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.IXOR       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x82
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LXOR       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x83
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.IINC       , InstructionSize = 3, UsingVariable = true,  ExtraWide = false }, // 0x84
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.I2L        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x85
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.I2F        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x86
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.I2D        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x87
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.L2I        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x88
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.L2F        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x89
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.L2D        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x8A
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.F2I        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x8B
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.F2L        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x8C
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.F2D        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x8D
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.D2I        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x8E
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.D2L        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x8F
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.D2F        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x90
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.I2B        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x91
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.I2C        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x92
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.I2S        , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x93
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -3, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LCMP       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x94
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FCMPL      , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x95
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FCMPG      , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x96
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -3, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DCMPL      , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x97
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -3, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DCMPG      , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0x98
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IFEQ       , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0x99
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IFNE       , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0x9A
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IFLT       , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0x9B
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IFGE       , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0x9C
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IFGT       , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0x9D
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IFLE       , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0x9E
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IF_ICMPEQ  , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0x9F            
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IF_ICMPNE  , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xA0
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IF_ICMPLT  , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xA1
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IF_ICMPGE  , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xA2
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IF_ICMPGT  , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xA3
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IF_ICMPLE  , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xA4
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IF_ACMPEQ  , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xA5
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IF_ACMPNE  , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xA6
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.GOTO       , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xA7
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   +1, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.JSR        , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xA8
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.RET        , InstructionSize = 2, UsingVariable = false, ExtraWide = false }, // 0xA9
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.TABLESWITCH , InstructionSize = 0, UsingVariable = false, ExtraWide = false }, // 0xAA
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.LOOKUPSWITCH, InstructionSize = 0, UsingVariable = false, ExtraWide = false }, // 0xAB
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.IRETURN     , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0xAC
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.LRETURN     , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0xAD
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.FRETURN     , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0xAE
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -2, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.DRETURN     , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0xAF
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ARETURN     , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0xB0
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.RETURN      , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0xB1
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.GETSTATIC   , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xB2
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.PUTSTATIC   , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xB3
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.GETFIELD    , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xB4
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.PUTFIELD    , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xB5
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.INVOKEVIRTUAL, InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xB6
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.INVOKESPECIAL, InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xB7
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.INVOKESTATIC , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xB8
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.INVOKEINTERFACE, InstructionSize = 5, UsingVariable = false, ExtraWide = false }, // 0xB9
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.INVOKEDYNAMIC, InstructionSize = 5, UsingVariable = false, ExtraWide = false }, // 0xBA
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   +1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.NEW          , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xBB
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.NEWARRAY     , InstructionSize = 2, UsingVariable = false, ExtraWide = false }, // 0xBC
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ANEWARRAY    , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xBD
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ARRAYLENGTH  , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0xBE 
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.ATHROW       , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0xBF
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.CHECKCAST    , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xC0
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    0, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.INSTANCEOF   , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xC1
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.MONITORENTER , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0xC2
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.MONITOREXIT  , InstructionSize = 1, UsingVariable = false, ExtraWide = false }, // 0xC3
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.WIDE         , InstructionSize = 0, UsingVariable = false, ExtraWide = false }, // 0xC4
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = false, OpcodeValue = OpcodeByteValue.MULTIANEWARRAY, InstructionSize = 4, UsingVariable = false, ExtraWide = false }, // 0xC5
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IFNULL     , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xC6
            new OpcodeValueTableInfoRow() {   StackSizeDelta =   -1, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.IFNONNULL  , InstructionSize = 3, UsingVariable = false, ExtraWide = false }, // 0xC7
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.GOTO_W     , InstructionSize = 5, UsingVariable = false, ExtraWide = false }, // 0xC8
            new OpcodeValueTableInfoRow() {   StackSizeDelta =    VariableStackSize, IsFlowInstruction = true,  OpcodeValue = OpcodeByteValue.JSR_W      , InstructionSize = 5, UsingVariable = false, ExtraWide = false }  // 0xC9
        };

        /// <summary>
        /// The runtime runs this exactly once, before the first access to any member of the class,
        /// and type initialization is serialized across threads. The dictionary is therefore
        /// complete before Lookup can run, with no locking needed afterwards.
        /// </summary>
        static OpcodeByteValueHelper()
        {
            // The map starts empty and is filled only by the loop below. A lookup for a name with
            // no enum member therefore simply misses, and Lookup turns that miss into NOP.
            stringToOCBV = new Dictionary<string, OpcodeByteValue>();
            // Enum.GetValues yields every declared member of OpcodeByteValue, including any whose
            // byte lies beyond the end of the table. Such members still get a mnemonic entry here
            // even though every table accessor returns default facts for them.
            foreach (OpcodeByteValue ocbv in Enum.GetValues(typeof(OpcodeByteValue))) 
            { 
                // The indexer assignment overwrites an existing key instead of throwing as Add
                // would, so two members that produce the same mnemonic leave the later one in the
                // map rather than failing type initialization. Because the key comes from ToCode,
                // a change to that method's spelling rule changes every key and every successful
                // Lookup together.
                stringToOCBV[ocbv.ToCode()] = ocbv;
            }
        }
        
        /// <summary>
        /// Convert the OpcodeByteValue into character string format.
        /// </summary>
        /// <param name="ocval"></param>
        /// <returns>Return a instance of Character string format.</returns>
        public static string ToCode(this OpcodeByteValue ocval)
        {
            // The mnemonic is the enum member name lowered, for example ILOAD_0 becomes "iload_0".
            return ocval.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// Convert the OpcodeByteValue into integer format.
        /// </summary>
        /// <param name="ocval"></param>
        /// <returns>Return a instance of integer format.</returns>
        public static int ToInteger(this OpcodeByteValue ocval)
        {
            // The value is narrowed to byte before widening to int, so the result is always
            // between 0 and 255. A member whose value is 0x15 returns 21. A value with bits above
            // the low eight would lose them here in the default unchecked context, which is the
            // same truncation Row applies when choosing a table index.
            return ((byte)ocval);
        }

        /// <summary>
        /// Convert the OpcodeByteValue into byte format.
        /// </summary>
        /// <param name="ocval"></param>
        /// <returns>Return a instance of byte format.</returns>
        public static byte ToByte(this OpcodeByteValue ocval)
        {
            // Uses the same narrowing as ToInteger, so ToByte and ToInteger always report the same
            // number, and that number is also the index Row uses into the table for this opcode.
            return ((byte)ocval);
        }

        /// <summary>
        /// Reads the control-transfer flag from the opcode's row. Bytes past the end of the table
        /// get the default row and so report false, the same as a non-branching opcode; callers
        /// cannot tell the two cases apart from this result alone.
        /// </summary>
        public static bool IsFlowInstruction(this OpcodeByteValue ocval)
        {
            return Row(ocval).IsFlowInstruction;
        }

        /// <summary>
        /// May return VariableStackSize for rows whose change is not fixed, so test for that
        /// constant before adding. Worked trace from depth 0: ICONST_1 gives 1, ICONST_2 gives 2,
        /// IADD gives 1, IRETURN gives 0. Bytes past the table return 0, which is indistinguishable
        /// from a real zero such as NOP or SWAP.
        /// </summary>
        public static int GetStackSizeDelta(this OpcodeByteValue ocval)
        {
            return Row(ocval).StackSizeDelta;
        }

        /// <summary>
        /// A caller stepping through code can add this to the current offset: SIPUSH at offset 10
        /// puts the next instruction at 13. A result of 0 (switches, WIDE, or a byte past the
        /// table) would leave such a loop on the same offset forever, so those cases must be
        /// measured some other way before advancing.
        /// </summary>
        public static int GetInstructionSize(this OpcodeByteValue ocval)
        {
            return Row(ocval).InstructionSize;
        }

        /// <summary>
        /// Returns the OpcodeValue written in the row at this opcode's byte position. When that row
        /// was written for the same opcode, the result equals the input. For a byte past the end of
        /// the table, the result is the enum's zero value from the default row.
        /// </summary>
        public static OpcodeByteValue GetMirror(this OpcodeByteValue ocval)
        {
            return Row(ocval).OpcodeValue;
        }

        /// <summary>
        /// Reads the local-slot flag from the opcode's row; see the field for exactly which rows
        /// set it. Bytes past the table report false through the default row.
        /// </summary>
        public static bool IsUsingVariable(this OpcodeByteValue ocval)
        {
            return Row(ocval).UsingVariable;
        }

        /// <summary>
        /// Reads the extra-wide flag from the opcode's row; only the long and double local load and
        /// store rows set it. Bytes past the table report false through the default row.
        /// </summary>
        public static bool IsExtraWide(this OpcodeByteValue ocval)
        {
            return Row(ocval).ExtraWide;
        }

        /// <summary>
        /// Turns a mnemonic back into an opcode, ignoring case through ToLowerInvariant, so
        /// "ILOAD", "iload" and "ILoad" all find the same entry. A null or unrecognized name
        /// returns NOP, exactly as "nop" does, so a caller that needs to reject unknown names must
        /// check for them separately before trusting the result.
        /// </summary>
        public static OpcodeByteValue Lookup(string opcodeName)
        {
            // NOP is both the result for a real "nop" and the fallback for any name that is
            // missing from the map.
            OpcodeByteValue r = OpcodeByteValue.NOP;
            // The null test runs first so ToLowerInvariant is never called on null. Both the
            // ContainsKey probe and the fetch below use the same invariant lower-casing, which
            // matches how ToCode built the keys, so culture settings cannot make them disagree.
            if (opcodeName != null && stringToOCBV.ContainsKey(opcodeName.ToLowerInvariant()))
            {
                r = stringToOCBV[opcodeName.ToLowerInvariant()];
            }
            
            return r;
        }
        
        #region Private methods
        /// <summary>
        /// Central accessor for the table. Because the index comes from a byte, it can never be
        /// negative, so only the upper bound needs checking. Bytes with no row get a freshly made
        /// default row instead of an exception, which is what lets every public accessor accept any
        /// enum value without throwing.
        /// </summary>
        private static OpcodeValueTableInfoRow Row(OpcodeByteValue ocval)
        {
            // The fallback: zero stack delta, zero size, all flags false, and OpcodeValue set to
            // the enum's zero value. It is replaced below only when the index lands inside the
            // array.
            OpcodeValueTableInfoRow row = new OpcodeValueTableInfoRow();
            // If the enum's underlying type is wider than byte, only the low eight bits pick the
            // row, so for example a value of 0x1A0 would read the row at 0xA0. This matches the
            // narrowing done by ToInteger and ToByte.
            int index = (byte)ocval;
            // Indexes from the table length up to 255 skip the read and keep the default row, so
            // an opcode byte beyond the last row never raises IndexOutOfRangeException.
            if (index < OpcodeTableInfo.Length)
            {
                // Copies the struct out of the array. The caller receives its own copy, so nothing
                // done with the result can alter the shared table.
                row = OpcodeTableInfo[index];
            }
            return row;
        }
        #endregion
    }
}
#pragma warning restore 1591
