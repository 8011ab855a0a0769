using System;
using System.Collections.Generic;
using System.Text;
namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
/// <summary>
/// Maps opcode bytes to the operand kinds each instruction reads, in order. Opcodes not listed take
/// no operands through this table.
/// </summary>
public class ArgumentUtils : ArgumentTypes
{
    private static Dictionary<OpcodeByteValue, int[]> cachedArgTypes = null;

    public static Dictionary<OpcodeByteValue, int[]> GetArgumentTypeMap()
    {
        // The map is built once and then shared. Callers get the same dictionary and arrays, so
        // changing them affects every later lookup. Two threads on first call may each build a
        // map; the last write wins.
        if(cachedArgTypes!=null){return cachedArgTypes;}
        Dictionary<OpcodeByteValue, int[]> dictionary = new Dictionary<OpcodeByteValue, int[]>();
        dictionary[(OpcodeByteValue)0x10] = new int[]{2};
        dictionary[(OpcodeByteValue)0x11] = new int[]{3};
        dictionary[(OpcodeByteValue)0x12] = new int[]{12};
        dictionary[(OpcodeByteValue)0x13] = new int[]{13};
        dictionary[(OpcodeByteValue)0x14] = new int[]{13};
        dictionary[(OpcodeByteValue)0x15] = new int[]{1};
        dictionary[(OpcodeByteValue)0x16] = new int[]{1};
        dictionary[(OpcodeByteValue)0x17] = new int[]{1};
        dictionary[(OpcodeByteValue)0x18] = new int[]{1};
        dictionary[(OpcodeByteValue)0x19] = new int[]{1};
        dictionary[(OpcodeByteValue)0x36] = new int[]{1};
        dictionary[(OpcodeByteValue)0x37] = new int[]{1};
        dictionary[(OpcodeByteValue)0x38] = new int[]{1};
        dictionary[(OpcodeByteValue)0x39] = new int[]{1};
        dictionary[(OpcodeByteValue)0x3a] = new int[]{1};
        // This opcode has two operands read in sequence, kind 1 then kind 2.
        dictionary[(OpcodeByteValue)0x84] = new int[]{1, 2};
        dictionary[(OpcodeByteValue)0x99] = new int[]{5};
        dictionary[(OpcodeByteValue)0x9a] = new int[]{5};
        dictionary[(OpcodeByteValue)0x9b] = new int[]{5};
        dictionary[(OpcodeByteValue)0x9c] = new int[]{5};
        dictionary[(OpcodeByteValue)0x9d] = new int[]{5};
        dictionary[(OpcodeByteValue)0x9e] = new int[]{5};
        dictionary[(OpcodeByteValue)0x9f] = new int[]{5};
        dictionary[(OpcodeByteValue)0xa0] = new int[]{5};
        dictionary[(OpcodeByteValue)0xa1] = new int[]{5};
        dictionary[(OpcodeByteValue)0xa2] = new int[]{5};
        dictionary[(OpcodeByteValue)0xa3] = new int[]{5};
        dictionary[(OpcodeByteValue)0xa4] = new int[]{5};
        dictionary[(OpcodeByteValue)0xa5] = new int[]{5};
        dictionary[(OpcodeByteValue)0xa6] = new int[]{5};
        dictionary[(OpcodeByteValue)0xa7] = new int[]{5};
        dictionary[(OpcodeByteValue)0xa8] = new int[]{5};
        dictionary[(OpcodeByteValue)0xa9] = new int[]{1};
        // Opcodes 0xb2 to 0xb5 share the operand pair 9, 10.
        dictionary[(OpcodeByteValue)0xb2] = new int[]{9, 10};
        dictionary[(OpcodeByteValue)0xb3] = new int[]{9, 10};
        dictionary[(OpcodeByteValue)0xb4] = new int[]{9, 10};
        dictionary[(OpcodeByteValue)0xb5] = new int[]{9, 10};
        dictionary[(OpcodeByteValue)0xb6] = new int[]{7};
        dictionary[(OpcodeByteValue)0xb7] = new int[]{7};
        dictionary[(OpcodeByteValue)0xb8] = new int[]{7};
        dictionary[(OpcodeByteValue)0xb9] = new int[]{8};
        dictionary[(OpcodeByteValue)0xba] = new int[]{15};
        dictionary[(OpcodeByteValue)0xbb] = new int[]{10};
        dictionary[(OpcodeByteValue)0xbc] = new int[]{11};
        dictionary[(OpcodeByteValue)0xbd] = new int[]{10};
        dictionary[(OpcodeByteValue)0xc0] = new int[]{10};
        dictionary[(OpcodeByteValue)0xc1] = new int[]{10};
        // Kinds 10 then 2 are read in this order.
        dictionary[(OpcodeByteValue)0xc5] = new int[]{10, 2};
        dictionary[(OpcodeByteValue)0xc6] = new int[]{5};
        dictionary[(OpcodeByteValue)0xc7] = new int[]{5};
        dictionary[(OpcodeByteValue)0xc8] = new int[]{6};
        dictionary[(OpcodeByteValue)0xc9] = new int[]{6};
        cachedArgTypes = dictionary;
        return dictionary;
    }
}

/// <summary>
/// Holds the decoded instruction list and exception table from one disassembly. The lists are
/// stored by reference, so later changes to them show up here.
/// </summary>
public class DisassemblyResult
{               
    private List<Opcode> opcodes;
    private List<ExceptionTableEntry> exceptionTable;

    public DisassemblyResult(List<Opcode> opcodes, List<ExceptionTableEntry> exceptionTable)
    {
        this.opcodes = opcodes;
        this.exceptionTable = exceptionTable;
    }

    /// <summary>
    /// Returns a fresh array each call, so callers can change it without touching the stored list.
    /// </summary>
    public Opcode[] GetOpcodeArray()
    {
        return opcodes.ToArray();
    }

    public ExceptionTableEntry[] GetExceptionTable()
    {
        return exceptionTable.ToArray();
    }

    /// <summary>
    /// One instruction per line, joined with CRLF and no trailing newline. An empty list gives an
    /// empty string.
    /// </summary>
    public override String ToString()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < opcodes.Count; i++) 
        {
            if (sb.Length > 0) 
            {
                sb.Append("\r\n");
            }
            sb.Append(opcodes[i]);
        }
        return sb.ToString();
    }
}

/// <summary>
/// Maps each opcode byte to the instruction class that NewInstance creates.
/// </summary>
public class OpcodeFactory
{
    private static Dictionary<OpcodeByteValue, Type> classMap;

    static OpcodeFactory()
    {
        classMap = new Dictionary<OpcodeByteValue, Type>();

        classMap[(OpcodeByteValue)0x32] = typeof(Aaload);
        classMap[(OpcodeByteValue)0x53] = typeof(Aastore);
        classMap[(OpcodeByteValue)0x01] = typeof(Aconst_null);
        classMap[(OpcodeByteValue)0x19] = typeof(Aload);
        classMap[(OpcodeByteValue)0x2A] = typeof(Aload_0);
        classMap[(OpcodeByteValue)0x2B] = typeof(Aload_1);
        classMap[(OpcodeByteValue)0x2C] = typeof(Aload_2);
        classMap[(OpcodeByteValue)0x2D] = typeof(Aload_3);
        classMap[(OpcodeByteValue)0xBD] = typeof(Anewarray);
        classMap[(OpcodeByteValue)0xB0] = typeof(Areturn);
        classMap[(OpcodeByteValue)0xBE] = typeof(Arraylength);
        classMap[(OpcodeByteValue)0x3A] = typeof(Astore);
        classMap[(OpcodeByteValue)0x4B] = typeof(Astore_0);
        classMap[(OpcodeByteValue)0x4C] = typeof(Astore_1);
        classMap[(OpcodeByteValue)0x4D] = typeof(Astore_2);
        classMap[(OpcodeByteValue)0x4E] = typeof(Astore_3);
        classMap[(OpcodeByteValue)0xBF] = typeof(Athrow);
        classMap[(OpcodeByteValue)0x33] = typeof(Baload);
        classMap[(OpcodeByteValue)0x54] = typeof(Bastore);
        classMap[(OpcodeByteValue)0x10] = typeof(Bipush);
        classMap[(OpcodeByteValue)0xCA] = typeof(Breakpoint);
        classMap[(OpcodeByteValue)0x34] = typeof(Caload);
        classMap[(OpcodeByteValue)0x55] = typeof(Castore);
        classMap[(OpcodeByteValue)0xC0] = typeof(Checkcast);
        classMap[(OpcodeByteValue)0x90] = typeof(D2f);
        classMap[(OpcodeByteValue)0x8E] = typeof(D2i);
        classMap[(OpcodeByteValue)0x8F] = typeof(D2l);
        classMap[(OpcodeByteValue)0x63] = typeof(Dadd);
        classMap[(OpcodeByteValue)0x31] = typeof(Daload);
        classMap[(OpcodeByteValue)0x52] = typeof(Dastore);
        classMap[(OpcodeByteValue)0x98] = typeof(Dcmpg);
        classMap[(OpcodeByteValue)0x97] = typeof(Dcmpl);
        classMap[(OpcodeByteValue)0x0E] = typeof(Dconst_0);
        classMap[(OpcodeByteValue)0x0F] = typeof(Dconst_1);
        classMap[(OpcodeByteValue)0x6F] = typeof(Ddiv);
        classMap[(OpcodeByteValue)0x18] = typeof(Dload);
        classMap[(OpcodeByteValue)0x26] = typeof(Dload_0);
        classMap[(OpcodeByteValue)0x27] = typeof(Dload_1);
        classMap[(OpcodeByteValue)0x28] = typeof(Dload_2);
        classMap[(OpcodeByteValue)0x29] = typeof(Dload_3);
        classMap[(OpcodeByteValue)0x6B] = typeof(Dmul);
        classMap[(OpcodeByteValue)0x77] = typeof(Dneg);
        classMap[(OpcodeByteValue)0x73] = typeof(Drem);
        classMap[(OpcodeByteValue)0xAF] = typeof(Dreturn);
        classMap[(OpcodeByteValue)0x39] = typeof(Dstore);
        classMap[(OpcodeByteValue)0x47] = typeof(Dstore_0);
        classMap[(OpcodeByteValue)0x48] = typeof(Dstore_1);
        classMap[(OpcodeByteValue)0x49] = typeof(Dstore_2);
        classMap[(OpcodeByteValue)0x4A] = typeof(Dstore_3);
        classMap[(OpcodeByteValue)0x67] = typeof(Dsub);
        // 0x00 is set twice, and the later Nop entry overwrites this one, so 0x00 resolves to Nop.
        // Keep that order if this entry stays.
        classMap[(OpcodeByteValue)0x00] = typeof(Dummy);
        classMap[(OpcodeByteValue)0x59] = typeof(Dup);
        classMap[(OpcodeByteValue)0x5C] = typeof(Dup2);
        classMap[(OpcodeByteValue)0x5D] = typeof(Dup2_x1);
        classMap[(OpcodeByteValue)0x5E] = typeof(Dup2_x2);
        classMap[(OpcodeByteValue)0x5A] = typeof(Dup_x1);
        classMap[(OpcodeByteValue)0x5B] = typeof(Dup_x2);
        classMap[(OpcodeByteValue)0x8D] = typeof(F2d);
        classMap[(OpcodeByteValue)0x8B] = typeof(F2i);
        classMap[(OpcodeByteValue)0x8C] = typeof(F2l);
        classMap[(OpcodeByteValue)0x62] = typeof(Fadd);
        classMap[(OpcodeByteValue)0x30] = typeof(Faload);
        classMap[(OpcodeByteValue)0x51] = typeof(Fastore);
        classMap[(OpcodeByteValue)0x96] = typeof(Fcmpg);
        classMap[(OpcodeByteValue)0x95] = typeof(Fcmpl);
        classMap[(OpcodeByteValue)0x0B] = typeof(Fconst_0);
        classMap[(OpcodeByteValue)0x0C] = typeof(Fconst_1);
        classMap[(OpcodeByteValue)0x0D] = typeof(Fconst_2);
        classMap[(OpcodeByteValue)0x6E] = typeof(Fdiv);
        classMap[(OpcodeByteValue)0x17] = typeof(Fload);
        classMap[(OpcodeByteValue)0x22] = typeof(Fload_0);
        classMap[(OpcodeByteValue)0x23] = typeof(Fload_1);
        classMap[(OpcodeByteValue)0x24] = typeof(Fload_2);
        classMap[(OpcodeByteValue)0x25] = typeof(Fload_3);
        classMap[(OpcodeByteValue)0x6A] = typeof(Fmul);
        classMap[(OpcodeByteValue)0x76] = typeof(Fneg);
        classMap[(OpcodeByteValue)0x72] = typeof(Frem);
        classMap[(OpcodeByteValue)0xAE] = typeof(Freturn);
        classMap[(OpcodeByteValue)0x38] = typeof(Fstore);
        classMap[(OpcodeByteValue)0x43] = typeof(Fstore_0);
        classMap[(OpcodeByteValue)0x44] = typeof(Fstore_1);
        classMap[(OpcodeByteValue)0x45] = typeof(Fstore_2);
        classMap[(OpcodeByteValue)0x46] = typeof(Fstore_3);
        classMap[(OpcodeByteValue)0x66] = typeof(Fsub);
        classMap[(OpcodeByteValue)0xB4] = typeof(Getfield);
        classMap[(OpcodeByteValue)0xB2] = typeof(Getstatic);
        classMap[(OpcodeByteValue)0xA7] = typeof(Goto);
        classMap[(OpcodeByteValue)0xC8] = typeof(Goto_w);
        classMap[(OpcodeByteValue)0x91] = typeof(I2b);
        classMap[(OpcodeByteValue)0x92] = typeof(I2c);
        classMap[(OpcodeByteValue)0x87] = typeof(I2d);
        classMap[(OpcodeByteValue)0x86] = typeof(I2f);
        classMap[(OpcodeByteValue)0x85] = typeof(I2l);
        classMap[(OpcodeByteValue)0x93] = typeof(I2s);
        classMap[(OpcodeByteValue)0x60] = typeof(Iadd);
        classMap[(OpcodeByteValue)0x2E] = typeof(Iaload);
        classMap[(OpcodeByteValue)0x7E] = typeof(Iand);
        classMap[(OpcodeByteValue)0x4F] = typeof(Iastore);
        classMap[(OpcodeByteValue)0x03] = typeof(Iconst_0);
        classMap[(OpcodeByteValue)0x04] = typeof(Iconst_1);
        classMap[(OpcodeByteValue)0x05] = typeof(Iconst_2);
        classMap[(OpcodeByteValue)0x06] = typeof(Iconst_3);
        classMap[(OpcodeByteValue)0x07] = typeof(Iconst_4);
        classMap[(OpcodeByteValue)0x08] = typeof(Iconst_5);
        classMap[(OpcodeByteValue)0x02] = typeof(Iconst_m1);
        classMap[(OpcodeByteValue)0x6C] = typeof(Idiv);
        classMap[(OpcodeByteValue)0xA5] = typeof(If_acmpeq);
        classMap[(OpcodeByteValue)0xA6] = typeof(If_acmpne);
        classMap[(OpcodeByteValue)0x9F] = typeof(If_icmpeq);
        classMap[(OpcodeByteValue)0xA2] = typeof(If_icmpge);
        classMap[(OpcodeByteValue)0xA3] = typeof(If_icmpgt);
        classMap[(OpcodeByteValue)0xA4] = typeof(If_icmple);
        classMap[(OpcodeByteValue)0xA1] = typeof(If_icmplt);
        classMap[(OpcodeByteValue)0xA0] = typeof(If_icmpne);
        classMap[(OpcodeByteValue)0x99] = typeof(Ifeq);
        classMap[(OpcodeByteValue)0x9C] = typeof(Ifge);
        classMap[(OpcodeByteValue)0x9D] = typeof(Ifgt);
        classMap[(OpcodeByteValue)0x9E] = typeof(Ifle);
        classMap[(OpcodeByteValue)0x9B] = typeof(Iflt);
        classMap[(OpcodeByteValue)0x9A] = typeof(Ifne);
        classMap[(OpcodeByteValue)0xC7] = typeof(Ifnonnull);
        classMap[(OpcodeByteValue)0xC6] = typeof(Ifnull);
        classMap[(OpcodeByteValue)0x84] = typeof(Iinc);
        classMap[(OpcodeByteValue)0x15] = typeof(Iload);
        classMap[(OpcodeByteValue)0x1A] = typeof(Iload_0);
        classMap[(OpcodeByteValue)0x1B] = typeof(Iload_1);
        classMap[(OpcodeByteValue)0x1C] = typeof(Iload_2);
        classMap[(OpcodeByteValue)0x1D] = typeof(Iload_3);
        classMap[(OpcodeByteValue)0x68] = typeof(Imul);
        classMap[(OpcodeByteValue)0x74] = typeof(Ineg);
        classMap[(OpcodeByteValue)0xC1] = typeof(Instanceof);
        classMap[(OpcodeByteValue)0xBA] = typeof(Invokedynamic);
        classMap[(OpcodeByteValue)0xB9] = typeof(Invokeinterface);
        classMap[(OpcodeByteValue)0xB7] = typeof(Invokespecial);
        classMap[(OpcodeByteValue)0xB8] = typeof(Invokestatic);
        classMap[(OpcodeByteValue)0xB6] = typeof(Invokevirtual);
        classMap[(OpcodeByteValue)0x80] = typeof(Ior);
        classMap[(OpcodeByteValue)0x70] = typeof(Irem);
        classMap[(OpcodeByteValue)0xAC] = typeof(Ireturn);
        classMap[(OpcodeByteValue)0x78] = typeof(Ishl);
        classMap[(OpcodeByteValue)0x7A] = typeof(Ishr);
        classMap[(OpcodeByteValue)0x36] = typeof(Istore);
        classMap[(OpcodeByteValue)0x3B] = typeof(Istore_0);
        classMap[(OpcodeByteValue)0x3C] = typeof(Istore_1);
        classMap[(OpcodeByteValue)0x3D] = typeof(Istore_2);
        classMap[(OpcodeByteValue)0x3E] = typeof(Istore_3);
        classMap[(OpcodeByteValue)0x64] = typeof(Isub);
        classMap[(OpcodeByteValue)0x7C] = typeof(Iushr);
        classMap[(OpcodeByteValue)0x82] = typeof(Ixor);
        classMap[(OpcodeByteValue)0xA8] = typeof(Jsr);
        classMap[(OpcodeByteValue)0xC9] = typeof(Jsr_w);
        classMap[(OpcodeByteValue)0x8A] = typeof(L2d);
        classMap[(OpcodeByteValue)0x89] = typeof(L2f);
        classMap[(OpcodeByteValue)0x88] = typeof(L2i);
        classMap[(OpcodeByteValue)0x61] = typeof(Ladd);
        classMap[(OpcodeByteValue)0x2F] = typeof(Laload);
        classMap[(OpcodeByteValue)0x7F] = typeof(Land);
        classMap[(OpcodeByteValue)0x50] = typeof(Lastore);
        classMap[(OpcodeByteValue)0x94] = typeof(Lcmp);
        classMap[(OpcodeByteValue)0x09] = typeof(Lconst_0);
        classMap[(OpcodeByteValue)0x0A] = typeof(Lconst_1);
        classMap[(OpcodeByteValue)0x12] = typeof(Ldc);
        classMap[(OpcodeByteValue)0x14] = typeof(Ldc2_w);
        classMap[(OpcodeByteValue)0x13] = typeof(Ldc_w);
        classMap[(OpcodeByteValue)0x6D] = typeof(Ldiv);
        classMap[(OpcodeByteValue)0x16] = typeof(Lload);
        classMap[(OpcodeByteValue)0x1E] = typeof(Lload_0);
        classMap[(OpcodeByteValue)0x1F] = typeof(Lload_1);
        classMap[(OpcodeByteValue)0x20] = typeof(Lload_2);
        classMap[(OpcodeByteValue)0x21] = typeof(Lload_3);
        classMap[(OpcodeByteValue)0x69] = typeof(Lmul);
        classMap[(OpcodeByteValue)0x75] = typeof(Lneg);
        classMap[(OpcodeByteValue)0xAB] = typeof(Lookupswitch);
        classMap[(OpcodeByteValue)0x81] = typeof(Lor);
        classMap[(OpcodeByteValue)0x71] = typeof(Lrem);
        classMap[(OpcodeByteValue)0xAD] = typeof(Lreturn);
        classMap[(OpcodeByteValue)0x79] = typeof(Lshl);
        classMap[(OpcodeByteValue)0x7B] = typeof(Lshr);
        classMap[(OpcodeByteValue)0x37] = typeof(Lstore);
        classMap[(OpcodeByteValue)0x3F] = typeof(Lstore_0);
        classMap[(OpcodeByteValue)0x40] = typeof(Lstore_1);
        classMap[(OpcodeByteValue)0x41] = typeof(Lstore_2);
        classMap[(OpcodeByteValue)0x42] = typeof(Lstore_3);
        classMap[(OpcodeByteValue)0x65] = typeof(Lsub);
        classMap[(OpcodeByteValue)0x7D] = typeof(Lushr);
        classMap[(OpcodeByteValue)0x83] = typeof(Lxor);
        classMap[(OpcodeByteValue)0xC2] = typeof(Monitorenter);
        classMap[(OpcodeByteValue)0xC3] = typeof(Monitorexit);
        classMap[(OpcodeByteValue)0xC5] = typeof(Multianewarray);
        classMap[(OpcodeByteValue)0xBB] = typeof(New);
        classMap[(OpcodeByteValue)0xBC] = typeof(Newarray);
        classMap[(OpcodeByteValue)0x00] = typeof(Nop);
        classMap[(OpcodeByteValue)0x57] = typeof(Pop);
        classMap[(OpcodeByteValue)0x58] = typeof(Pop2);
        classMap[(OpcodeByteValue)0xB5] = typeof(Putfield);
        classMap[(OpcodeByteValue)0xB3] = typeof(Putstatic);
        classMap[(OpcodeByteValue)0xA9] = typeof(Ret);
        classMap[(OpcodeByteValue)0xB1] = typeof(Return);
        classMap[(OpcodeByteValue)0x35] = typeof(Saload);
        classMap[(OpcodeByteValue)0x56] = typeof(Sastore);
        classMap[(OpcodeByteValue)0x11] = typeof(Sipush);
        classMap[(OpcodeByteValue)0x5F] = typeof(Swap);
        classMap[(OpcodeByteValue)0xAA] = typeof(Tableswitch);
        classMap[(OpcodeByteValue)0xC4] = typeof(Wide);
    }

    /// <summary>
    /// Only the low 8 bits of value are used, so 0x1B2 selects the same class as 0xB2. Every mapped
    /// class needs a public parameterless constructor, or GetConstructor returns null and the
    /// null-forgiving call fails.
    /// </summary>
    public static Opcode NewInstance(int value)
    {
        Type opClass;
        classMap.TryGetValue((OpcodeByteValue)(byte)value, out opClass);

        Type[] constr_params=new Type[]{};

        Object[] constr_args=new Object[]{};

        // Unmapped bytes such as 0xCB throw ArgumentException instead of returning null.
        if(opClass==null)
        {
            throw new ArgumentException("Invalid opcode value was input. No matching opcodes were found.");
        }
        return (Opcode)opClass.GetConstructor(constr_params)!.Invoke(constr_args);            
    }
}
}
