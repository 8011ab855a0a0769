
/*
 * Looks up fixed facts about Java bytecode opcodes: for each opcode, its net change in
 * operand-stack slots and whether it is marked as a control-flow instruction. The facts live in
 * one static array whose position is the opcode's numeric value, so finding a row is a single
 * index with no search or dictionary. Every helper goes through FindRow, so both the int and the
 * OpcodeValues overloads read the same row. Callers that sum stack deltas must first check each
 * delta against the VariableStackSize sentinel, because some rows hold no fixed number.
 */
namespace RENSAREN.VALMELOR.LookingGlass
{

    /// <summary>
    /// All members are static and share the one OpcodeTableInfo array. That array is a public,
    /// non-readonly field, so replacing it or writing one of its elements changes what FindRow,
    /// StackSizeDelta and IsFlowInstruction return everywhere in the process. There is no per-call
    /// state and no order in which the methods must be called.
    /// </summary>
    public static class OpcodeMap
    {
        /// <summary>
        /// Sentinel stored as StackSizeDelta in rows whose stack effect the table does not give as
        /// a fixed number, such as the field-access and invoke rows. Every real delta in the table
        /// lies between -4 and 2, so a value this far below zero can't be mistaken for one. It is
        /// not filtered by StackSizeDelta. A caller that adds it to a running depth without
        /// checking gets a meaningless result: a depth of 3 becomes -99997. Compare against this
        /// constant, not against "less than zero", since many real deltas are negative.
        /// </summary>
        public const int VariableStackSize = -100000;

        /// <summary>
        /// Indexes the array directly with the raw opcode value, so the row comes back in constant
        /// time. There is no bounds check of its own. A negative index, or one past the last row
        /// (labelled 0xC9), throws IndexOutOfRangeException from the array access. Because the row
        /// type is returned as the array element, a caller reads its StackSizeDelta,
        /// IsFlowInstruction and OpcodeValue fields.
        /// </summary>
        public static OpcodeTableInfoRow FindRow(int index) => OpcodeTableInfo[index];
        /// <summary>
        /// Casts the enum to int and reuses the same array index, so it returns the right row only
        /// when the enum member's numeric value equals that row's position in the table. Each row
        /// also stores its OpcodeValue, which lets a caller confirm the match by comparing
        /// row.OpcodeValue with oc. A value cast into the enum from outside the table's range
        /// throws IndexOutOfRangeException, just as the int overload does.
        /// </summary>
        public static OpcodeTableInfoRow FindRow(OpcodeValues oc) => OpcodeTableInfo[(int)oc];

        /// <summary>
        /// Returns the net number of operand-stack slots the opcode adds (positive) or removes
        /// (negative). Long and double values count as two slots: LCONST_0 is +2 and LADD is -2,
        /// while ICONST_0 is +1 and IADD is -1. Tracing ICONST_1 (+1), ICONST_2 (+1), IADD (-1)
        /// from an empty stack gives depths 1, 2, 1. The result may be VariableStackSize, which
        /// must be handled before it is added to anything.
        /// </summary>
        public static int StackSizeDelta(int index) => FindRow(index).StackSizeDelta;
        /// <summary>
        /// Same lookup keyed by the enum. It goes through FindRow(OpcodeValues), so it carries the
        /// same condition that the enum's numeric value equals the row index. For rows such as
        /// GETFIELD or INVOKEVIRTUAL it returns the VariableStackSize sentinel rather than a count.
        /// </summary>
        public static int StackSizeDelta(OpcodeValues oc) => FindRow(oc).StackSizeDelta;


        /// <summary>
        /// Reports the row's IsFlowInstruction flag. In the table this is true for the IF*
        /// conditional branches, IF_ICMP*, IF_ACMP*, GOTO, JSR, TABLESWITCH, LOOKUPSWITCH, IFNULL,
        /// IFNONNULL, GOTO_W and JSR_W. It is false for RET, ATHROW and the six return rows. Code
        /// that splits bytecode into blocks using this flag alone will therefore treat those false
        /// rows as ordinary instructions.
        /// </summary>
        public static bool IsFlowInstruction(int index) => FindRow(index).IsFlowInstruction;
        /// <summary>
        /// Enum-keyed form of the same flag lookup. It goes through FindRow(OpcodeValues), so an
        /// enum value outside the table's index range throws instead of returning false.
        /// </summary>
        public static bool IsFlowInstruction(OpcodeValues oc) => FindRow(oc).IsFlowInstruction;

        //OpcodeTableInfo allows fast access to opcode info
        public static OpcodeTableInfoRow[] OpcodeTableInfo = new OpcodeTableInfoRow[]
        {
        /*0x000 (NOP)*/
        new OpcodeTableInfoRow        {StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.NOP},

        /*0x001 (ACONST_NULL)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ACONST_NULL },

        /*0x002 (ICONST_M1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ICONST_M1 },

        /*0x003 (ICONST_0)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ICONST_0 },

        /*0x004 (ICONST_1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ICONST_1 },

        /*0x005 (ICONST_2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ICONST_2 },

        /*0x006 (ICONST_3)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ICONST_3 },

        /*0x007 (ICONST_4)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ICONST_4 },

        /*0x008 (ICONST_5)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ICONST_5 },

        /*0x009 (LCONST_0)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LCONST_0 },

        /*0x00A (LCONST_1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LCONST_1 },

        /*0x00B (FCONST_0)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FCONST_0 },

        /*0x00C (FCONST_1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FCONST_1 },

        /*0x00D (FCONST_2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FCONST_2 },

        /*0x00E (DCONST_0)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DCONST_0 },

        /*0x00F (DCONST_1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DCONST_1 },

        /*0x010 (BIPUSH)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.BIPUSH },

        /*0x011 (SIPUSH)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.SIPUSH },

        /*0x012 (LDC)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LDC },

        /*0x013 (LDC_W)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LDC_W },

        /*0x014 (LDC2_W)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LDC2_W},

        /*0x015 (ILOAD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ILOAD },

        /*0x016 (LLOAD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LLOAD },

        /*0x017 (FLOAD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FLOAD },

        /*0x018 (DLOAD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DLOAD },

        /*0x019 (ALOAD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ALOAD },

        /*0x01A (ILOAD_0)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ILOAD_0},

        /*0x01B (ILOAD_1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ILOAD_1},

        /*0x01C (ILOAD_2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ILOAD_2},

        /*0x01D (ILOAD_3)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ILOAD_3},

        /*0x01E (LLOAD_0)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LLOAD_0},

        /*0x01F (LLOAD_1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LLOAD_1 },

        /*0x020 (LLOAD_2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LLOAD_2 },

        /*0x021 (LLOAD_3)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LLOAD_3 },

        /*0x022 (FLOAD_0)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FLOAD_0 },

        /*0x023 (FLOAD_1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FLOAD_1 },

        /*0x024 (FLOAD_2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FLOAD_2 },

        /*0x025 (FLOAD_3)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FLOAD_3 },

        /*0x026 (DLOAD_0)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DLOAD_0 },

        /*0x027 (DLOAD_1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DLOAD_1 },

        /*0x028 (DLOAD_2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DLOAD_2 },

        /*0x029 (DLOAD_3)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DLOAD_3 },

        /*0x02A (ALOAD_0)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ALOAD_0 },

        /*0x02B (ALOAD_1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ALOAD_1 },

        /*0x02C (ALOAD_2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ALOAD_2 },

        /*0x02D (ALOAD_3)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ALOAD_3 },

        /*0x02E (IALOAD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.IALOAD },

        /*0x02F (LALOAD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LALOAD },

        /*0x030 (FALOAD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FALOAD },

        /*0x031 (DALOAD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DALOAD },

        /*0x032 (AALOAD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,    IsFlowInstruction = false, OpcodeValue = OpcodeValues.AALOAD },

        /*0x033 (BALOAD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.BALOAD },

        /*0x034 (CALOAD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.CALOAD },

        /*0x035 (SALOAD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.SALOAD },

        /*0x036 (ISTORE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ISTORE },

        /*0x037 (LSTORE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LSTORE },

        /*0x038 (FSTORE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FSTORE },

        /*0x039 (DSTORE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DSTORE },

        /*0x03A (ASTORE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ASTORE },

        /*0x03B (ISTORE_0)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ISTORE_0 },

        /*0x03C (ISTORE_1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ISTORE_1 },

        /*0x03D (ISTORE_2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ISTORE_2 },

        /*0x03E (ISTORE_3)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ISTORE_3 },

        /*0x03F (LSTORE_0)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LSTORE_0 },

        /*0x040 (LSTORE_1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LSTORE_1 },

        /*0x041 (LSTORE_2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LSTORE_2 },

        /*0x042 (LSTORE_3)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LSTORE_3 },

        /*0x043 (FSTORE_0)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FSTORE_0 },

        /*0x044 (FSTORE_1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FSTORE_1 },

        /*0x045 (FSTORE_2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FSTORE_2 },

        /*0x046 (FSTORE_3)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FSTORE_3 },

        /*0x047 (DSTORE_0)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DSTORE_0 },

        /*0x048 (DSTORE_1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DSTORE_1 },

        /*0x049 (DSTORE_2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DSTORE_2 },

        /*0x04A (DSTORE_3)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DSTORE_3 },

        /*0x04B (ASTORE_0)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ASTORE_0 },

        /*0x04C (ASTORE_1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ASTORE_1 },

        /*0x04D (ASTORE_2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ASTORE_2 },

        /*0x04E (ASTORE_3)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ASTORE_3 },

        /*0x04F (IASTORE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -3,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.IASTORE },

        /*0x050 (LASTORE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -4,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LASTORE },

        /*0x051 (FASTORE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -3,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FASTORE },

        /*0x052 (DASTORE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -4,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DASTORE },

        /*0x053 (AASTORE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -3,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.AASTORE },

        /*0x054 (BASTORE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -3,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.BASTORE },

        /*0x055 (CASTORE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -3,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.CASTORE },

        /*0x056 (SASTORE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -3,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.SASTORE },

        /*0x057 (POP)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.POP },

        /*0x058 (POP2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.POP2 },

        /*0x059 (DUP)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DUP },

        /*0x05A (DUP_X1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DUP_X1 },

        /*0x05B (DUP_X2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DUP_X2 },

        /*0x05C (DUP2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DUP2 },

        /*0x05D (DUP2_X1)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DUP2_X1 },

        /*0x05E (DUP2_X2)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DUP2_X2 },

        /*0x05F (SWAP)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.SWAP },

        /*0x060 (IADD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.IADD },

        /*0x061 (LADD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LADD },

        /*0x062 (FADD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FADD },

        /*0x063 (DADD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DADD },

        /*0x064 (ISUB)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ISUB },

        /*0x065 (LSUB)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LSUB },

        /*0x066 (FSUB)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FSUB },

        /*0x067 (DSUB)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DSUB },

        /*0x068 (IMUL)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.IMUL },

        /*0x069 (LMUL)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LMUL },

        /*0x06A (FMUL)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FMUL },

        /*0x06B (DMUL)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DMUL },

        /*0x06C (IDIV)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.IDIV },

        /*0x06D (LDIV)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LDIV },

        /*0x06E (FDIV)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FDIV },

        /*0x06F (DDIV)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DDIV },

        /*0x070 (IREM)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.IREM },

        /*0x071 (LREM)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LREM },

        /*0x072 (FREM)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FREM },

        /*0x073 (DREM)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DREM },

        /*0x074 (INEG)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.INEG },

        /*0x075 (LNEG)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LNEG },

        /*0x076 (FNEG)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FNEG },

        /*0x077 (DNEG)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DNEG },

        /*0x078 (ISHL)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ISHL },

        /*0x079 (LSHL)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LSHL },

        /*0x07A (ISHR)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.ISHR },

        /*0x07B (LSHR)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LSHR },

        /*0x07C (IUSHR)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.IUSHR },

        /*0x07D (LUSHR)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LUSHR },

        /*0x07E (IAND)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.IAND },

        /*0x07F (LAND)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LAND },

        /*0x080 (IOR)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.IOR },

        /*0x081 (LOR)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LOR },

        /*0x082 (IXOR)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.IXOR },

        /*0x083 (LXOR)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LXOR },

        /*0x084 (IINC)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.IINC },

        /*0x085 (I2L)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.I2L },

        /*0x086 (I2F)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.I2F },

        /*0x087 (I2D)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.I2D },

        /*0x088 (L2I)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.L2I },

        /*0x089 (L2F)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.L2F },

        /*0x08A (L2D)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.L2D },

        /*0x08B (F2I)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.F2I },

        /*0x08C (F2L)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.F2L },

        /*0x08D (F2D)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.F2D },

        /*0x08E (D2I)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.D2I },

        /*0x08F (D2L)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.D2L },

        /*0x090 (D2F)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.D2F },

        /*0x091 (I2B)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.I2B },

        /*0x092 (I2C)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.I2C },

        /*0x093 (I2S)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.I2S },

        /*0x094 (LCMP)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -3,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.LCMP },

        /*0x095 (FCMPL)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FCMPL },

        /*0x096 (FCMPG)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.FCMPG },

        /*0x097 (DCMPL)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -3,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DCMPL },

        /*0x098 (DCMPG)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -3,     IsFlowInstruction = false, OpcodeValue = OpcodeValues.DCMPG },

        /*0x099 (IFEQ)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.IFEQ },

        /*0x09A (IFNE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.IFNE },

        /*0x09B (IFLT)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.IFLT },

        /*0x09C (IFGE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.IFGE },

        /*0x09D (IFGT)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.IFGT },

        /*0x09E (IFLE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.IFLE },

        /*0x09F (IF_ICMPEQ)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.IF_ICMPEQ },

        /*0x0A0 (IF_ICMPNE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.IF_ICMPNE },

        /*0x0A1 (IF_ICMPLT)*/
        new OpcodeTableInfoRow        {    StackSizeDelta = -2,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.IF_ICMPLT },

        /*0x0A2 (IF_ICMPGE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.IF_ICMPGE },

        /*0x0A3 (IF_ICMPGT)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.IF_ICMPGT },

        /*0x0A4 (IF_ICMPLE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.IF_ICMPLE },

        /*0x0A5 (IF_ACMPEQ)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.IF_ACMPEQ },

        /*0x0A6 (IF_ACMPNE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.IF_ACMPNE },

        /*0x0A7 (GOTO)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.GOTO },

        /*0x0A8 (JSR)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = true,  OpcodeValue = OpcodeValues.JSR },

        /*0x0A9 (RET)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,    IsFlowInstruction = false, OpcodeValue = OpcodeValues.RET },

        /*0x0AA (TABLESWITCH)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = true, OpcodeValue = OpcodeValues.TABLESWITCH},

        /*0x0AB (LOOKUPSWITCH)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = true, OpcodeValue = OpcodeValues.LOOKUPSWITCH },

        /*0x0AC (IRETURN)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.IRETURN },

        /*0x0AD (LRETURN)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.LRETURN },

        /*0x0AE (FRETURN)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.FRETURN },

        /*0x0AF (DRETURN)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -2,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.DRETURN },

        /*0x0B0 (ARETURN)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.ARETURN },

        /*0x0B1 (RETURN)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.RETURN },

        /*0x0B2 (GETSTATIC)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.GETSTATIC },

        /*0x0B3 (PUTSTATIC)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.PUTSTATIC },

        /*0x0B4 (GETFIELD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.GETFIELD },

        /*0x0B5 (PUTFIELD)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.PUTFIELD },

        /*0x0B6 (INVOKEVIRTUAL)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.INVOKEVIRTUAL },

        /*0x0B7 (INVOKESPECIAL)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.INVOKESPECIAL },

        /*0x0B8 (INVOKESTATIC)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.INVOKESTATIC },

        /*0x0B9 (INVOKEINTERFACE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.INVOKEINTERFACE },

        /*0x0BA (INVOKEDYNAMIC)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,    IsFlowInstruction = false,             OpcodeValue = OpcodeValues.INVOKEDYNAMIC },

        /*0x0BB (NEW)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 1,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.NEW },

        /*0x0BC (NEWARRAY)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.NEWARRAY },

        /*0x0BD (ANEWARRAY)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.ANEWARRAY },

        /*0x0BE (ARRAYLENGTH)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.ARRAYLENGTH },

        /*0x0BF (ATHROW)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.ATHROW },

        /*0x0C0 (CHECKCAST)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,    IsFlowInstruction = false,             OpcodeValue = OpcodeValues.CHECKCAST },

        /*0x0C1 (INSTANCEOF)*/
        new OpcodeTableInfoRow        { StackSizeDelta = 0,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.INSTANCEOF },

        /*0x0C2 (MONITORENTER)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,    IsFlowInstruction = false,             OpcodeValue = OpcodeValues.MONITORENTER },

        /*0x0C3 (MONITOREXIT)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.MONITOREXIT },

        /*0x0C4 (WIDE)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,    IsFlowInstruction = false,             OpcodeValue = OpcodeValues.WIDE },

        /*0x0C5 (MULTIANEWARRAY)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = false,             OpcodeValue = OpcodeValues.MULTIANEWARRAY },

        /*0x0C6 (IFNULL)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = true,              OpcodeValue = OpcodeValues.IFNULL },

        /*0x0C7 (IFNONNULL)*/
        new OpcodeTableInfoRow        { StackSizeDelta = -1,     IsFlowInstruction = true,              OpcodeValue = OpcodeValues.IFNONNULL },

        /*0x0C8 (GOTO_W)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = true,              OpcodeValue = OpcodeValues.GOTO_W },

        /*0x0C9 (JSR_W)*/
        new OpcodeTableInfoRow        { StackSizeDelta = VariableStackSize,     IsFlowInstruction = true,              OpcodeValue = OpcodeValues.JSR_W }
        };
    }
}
