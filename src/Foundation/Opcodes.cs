/*
 * Supplies the opcode tables that bytecode decoding works from and the container for its output.
 * ArgumentUtils maps each opcode that carries operands to the kinds of those operands, in the
 * order they follow the opcode, using constants inherited from ArgumentTypes. OpcodeFactory maps
 * an opcode byte to an Opcode subclass and builds a fresh instance through its parameterless
 * constructor. DisassemblyResult holds the resulting Opcode list with the exception table entries
 * and prints the opcodes one per line. Both tables are static and keyed by OpcodeByteValue, so a
 * raw value is converted to that enum before lookup.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
public class ArgumentUtils : ArgumentTypes
{
    /// <summary>
    /// Null until the first GetArgumentTypeMap call. After that, each call returns this same
    /// dictionary, so any change a caller makes to it is seen by all later callers.
    /// </summary>
    private static Dictionary<OpcodeByteValue, int[]> cachedArgTypes = null;

    public static Dictionary<OpcodeByteValue, int[]> GetArgumentTypeMap()
    {
        // Returns the cached map when one exists; otherwise builds the entries below and stores
        // them before returning.
        if(cachedArgTypes!=null){return cachedArgTypes;}
        // Only opcodes with operands get an entry. Operand-free ones such as NOP or IADD, and also
        // TABLESWITCH, LOOKUPSWITCH, WIDE and BREAKPOINT, are not keys, so the indexer throws
        // KeyNotFoundException for them and callers need TryGetValue or ContainsKey.
        Dictionary<OpcodeByteValue, int[]> dictionary = new Dictionary<OpcodeByteValue, int[]>();
        dictionary[OpcodeByteValue.BIPUSH] = new int[]{BYTE};
        dictionary[OpcodeByteValue.SIPUSH] = new int[]{SHORT};
        // LDC is the only opcode given CONSTANT; LDC_W and LDC2_W share WIDE_CONSTANT.
        dictionary[OpcodeByteValue.LDC] = new int[]{CONSTANT};
        dictionary[OpcodeByteValue.LDC_W] = new int[]{WIDE_CONSTANT};
        dictionary[OpcodeByteValue.LDC2_W] = new int[]{WIDE_CONSTANT};
        // The ten load and store opcodes with an explicit slot, plus RET below, take one VARIABLE
        // operand; the _0 to _3 forms have no entry here.
        dictionary[OpcodeByteValue.ILOAD] = new int[]{VARIABLE};
        dictionary[OpcodeByteValue.LLOAD] = new int[]{VARIABLE};
        dictionary[OpcodeByteValue.FLOAD] = new int[]{VARIABLE};
        dictionary[OpcodeByteValue.DLOAD] = new int[]{VARIABLE};
        dictionary[OpcodeByteValue.ALOAD] = new int[]{VARIABLE};
        dictionary[OpcodeByteValue.ISTORE] = new int[]{VARIABLE};
        dictionary[OpcodeByteValue.LSTORE] = new int[]{VARIABLE};
        dictionary[OpcodeByteValue.FSTORE] = new int[]{VARIABLE};
        dictionary[OpcodeByteValue.DSTORE] = new int[]{VARIABLE};
        dictionary[OpcodeByteValue.ASTORE] = new int[]{VARIABLE};
        // The array order is the operand order: for IINC a VARIABLE comes first, then a BYTE.
        dictionary[OpcodeByteValue.IINC] = new int[]{VARIABLE, BYTE};
        // Each conditional branch, GOTO and JSR, plus IFNULL and IFNONNULL further down, uses
        // LABEL; only GOTO_W and JSR_W use WIDE_LABEL.
        dictionary[OpcodeByteValue.IFEQ] = new int[]{LABEL};
        dictionary[OpcodeByteValue.IFNE] = new int[]{LABEL};
        dictionary[OpcodeByteValue.IFLT] = new int[]{LABEL};
        dictionary[OpcodeByteValue.IFGE] = new int[]{LABEL};
        dictionary[OpcodeByteValue.IFGT] = new int[]{LABEL};
        dictionary[OpcodeByteValue.IFLE] = new int[]{LABEL};
        dictionary[OpcodeByteValue.IF_ICMPEQ] = new int[]{LABEL};
        dictionary[OpcodeByteValue.IF_ICMPNE] = new int[]{LABEL};
        dictionary[OpcodeByteValue.IF_ICMPLT] = new int[]{LABEL};
        dictionary[OpcodeByteValue.IF_ICMPGE] = new int[]{LABEL};
        dictionary[OpcodeByteValue.IF_ICMPGT] = new int[]{LABEL};
        dictionary[OpcodeByteValue.IF_ICMPLE] = new int[]{LABEL};
        dictionary[OpcodeByteValue.IF_ACMPEQ] = new int[]{LABEL};
        dictionary[OpcodeByteValue.IF_ACMPNE] = new int[]{LABEL};
        dictionary[OpcodeByteValue.GOTO] = new int[]{LABEL};
        dictionary[OpcodeByteValue.JSR] = new int[]{LABEL};
        dictionary[OpcodeByteValue.RET] = new int[]{VARIABLE};
        // All four field access opcodes list FIELD_SPEC first, then CLASS.
        dictionary[OpcodeByteValue.GETSTATIC] = new int[]{FIELD_SPEC, CLASS};
        dictionary[OpcodeByteValue.PUTSTATIC] = new int[]{FIELD_SPEC, CLASS};
        dictionary[OpcodeByteValue.GETFIELD] = new int[]{FIELD_SPEC, CLASS};
        dictionary[OpcodeByteValue.PUTFIELD] = new int[]{FIELD_SPEC, CLASS};
        dictionary[OpcodeByteValue.INVOKEVIRTUAL] = new int[]{METHOD_SPEC};
        dictionary[OpcodeByteValue.INVOKESPECIAL] = new int[]{METHOD_SPEC};
        dictionary[OpcodeByteValue.INVOKESTATIC] = new int[]{METHOD_SPEC};
        // INVOKEINTERFACE and INVOKEDYNAMIC each get their own kind, while the other three invoke
        // opcodes share METHOD_SPEC.
        dictionary[OpcodeByteValue.INVOKEINTERFACE] = new int[]{INTERFACE_METHOD_SPEC};
        dictionary[OpcodeByteValue.INVOKEDYNAMIC] = new int[]{INVOKE_DYNAMIC_SPEC};
        dictionary[OpcodeByteValue.NEW] = new int[]{CLASS};
        // NEWARRAY is the only opcode given SMALL_CLASS; NEW, ANEWARRAY, CHECKCAST and INSTANCEOF
        // use CLASS.
        dictionary[OpcodeByteValue.NEWARRAY] = new int[]{SMALL_CLASS};
        dictionary[OpcodeByteValue.ANEWARRAY] = new int[]{CLASS};
        dictionary[OpcodeByteValue.CHECKCAST] = new int[]{CLASS};
        dictionary[OpcodeByteValue.INSTANCEOF] = new int[]{CLASS};
        // MULTIANEWARRAY lists CLASS, then BYTE.
        dictionary[OpcodeByteValue.MULTIANEWARRAY] = new int[]{CLASS, BYTE};
        dictionary[OpcodeByteValue.IFNULL] = new int[]{LABEL};
        dictionary[OpcodeByteValue.IFNONNULL] = new int[]{LABEL};
        dictionary[OpcodeByteValue.GOTO_W] = new int[]{WIDE_LABEL};
        dictionary[OpcodeByteValue.JSR_W] = new int[]{WIDE_LABEL};
        // Stored before returning so that later calls take the early return above.
        cachedArgTypes = dictionary;
        return dictionary;
    }
}

/// <summary>
/// Keeps the caller's lists as given, with no copy and no null check. Later changes to those lists
/// show through here, and a null list makes the getters and ToString throw.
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
    /// List.ToArray returns a new array on each call, so changing that array leaves the stored list
    /// alone, though the Opcode objects in it are shared.
    /// </summary>
    public Opcode[] GetOpcodeArray()
    {
        return opcodes.ToArray();
    }

    /// <summary>
    /// Like GetOpcodeArray, this returns a fresh array over the same ExceptionTableEntry objects.
    /// </summary>
    public ExceptionTableEntry[] GetExceptionTable()
    {
        return exceptionTable.ToArray();
    }

    /// <summary>
    /// Joins each opcode's string form with CRLF. The separator depends on sb.Length, so opcodes
    /// whose text is empty at the start add none; for example, opcodes printing "", "a" and "b"
    /// give "a\r\nb".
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

public class OpcodeFactory
{
    /// <summary>
    /// Filled once by the static constructor and only read afterwards; a value with no key here is
    /// what NewInstance rejects.
    /// </summary>
    private static Dictionary<OpcodeByteValue, Type> classMap;

    /// <summary>
    /// The static constructor runs before the first use of OpcodeFactory, so NewInstance always
    /// sees the complete map.
    /// </summary>
    static OpcodeFactory()
    {
        classMap = new Dictionary<OpcodeByteValue, Type>();

        // Each entry pairs an opcode with the Opcode subclass NewInstance builds for it. Every
        // type listed needs a public parameterless constructor and must derive from Opcode, or
        // NewInstance fails at run time rather than here.
        classMap[OpcodeByteValue.AALOAD] = typeof(Aaload);
        classMap[OpcodeByteValue.AASTORE] = typeof(Aastore);
        classMap[OpcodeByteValue.ACONST_NULL] = typeof(Aconst_null);
        classMap[OpcodeByteValue.ALOAD] = typeof(Aload);
        classMap[OpcodeByteValue.ALOAD_0] = typeof(Aload_0);
        classMap[OpcodeByteValue.ALOAD_1] = typeof(Aload_1);
        classMap[OpcodeByteValue.ALOAD_2] = typeof(Aload_2);
        classMap[OpcodeByteValue.ALOAD_3] = typeof(Aload_3);
        classMap[OpcodeByteValue.ANEWARRAY] = typeof(Anewarray);
        classMap[OpcodeByteValue.ARETURN] = typeof(Areturn);
        classMap[OpcodeByteValue.ARRAYLENGTH] = typeof(Arraylength);
        classMap[OpcodeByteValue.ASTORE] = typeof(Astore);
        classMap[OpcodeByteValue.ASTORE_0] = typeof(Astore_0);
        classMap[OpcodeByteValue.ASTORE_1] = typeof(Astore_1);
        classMap[OpcodeByteValue.ASTORE_2] = typeof(Astore_2);
        classMap[OpcodeByteValue.ASTORE_3] = typeof(Astore_3);
        classMap[OpcodeByteValue.ATHROW] = typeof(Athrow);
        classMap[OpcodeByteValue.BALOAD] = typeof(Baload);
        classMap[OpcodeByteValue.BASTORE] = typeof(Bastore);
        classMap[OpcodeByteValue.BIPUSH] = typeof(Bipush);
        classMap[OpcodeByteValue.BREAKPOINT] = typeof(Breakpoint);
        classMap[OpcodeByteValue.CALOAD] = typeof(Caload);
        classMap[OpcodeByteValue.CASTORE] = typeof(Castore);
        classMap[OpcodeByteValue.CHECKCAST] = typeof(Checkcast);
        classMap[OpcodeByteValue.D2F] = typeof(D2f);
        classMap[OpcodeByteValue.D2I] = typeof(D2i);
        classMap[OpcodeByteValue.D2L] = typeof(D2l);
        classMap[OpcodeByteValue.DADD] = typeof(Dadd);
        classMap[OpcodeByteValue.DALOAD] = typeof(Daload);
        classMap[OpcodeByteValue.DASTORE] = typeof(Dastore);
        classMap[OpcodeByteValue.DCMPG] = typeof(Dcmpg);
        classMap[OpcodeByteValue.DCMPL] = typeof(Dcmpl);
        classMap[OpcodeByteValue.DCONST_0] = typeof(Dconst_0);
        classMap[OpcodeByteValue.DCONST_1] = typeof(Dconst_1);
        classMap[OpcodeByteValue.DDIV] = typeof(Ddiv);
        classMap[OpcodeByteValue.DLOAD] = typeof(Dload);
        classMap[OpcodeByteValue.DLOAD_0] = typeof(Dload_0);
        classMap[OpcodeByteValue.DLOAD_1] = typeof(Dload_1);
        classMap[OpcodeByteValue.DLOAD_2] = typeof(Dload_2);
        classMap[OpcodeByteValue.DLOAD_3] = typeof(Dload_3);
        classMap[OpcodeByteValue.DMUL] = typeof(Dmul);
        classMap[OpcodeByteValue.DNEG] = typeof(Dneg);
        classMap[OpcodeByteValue.DREM] = typeof(Drem);
        classMap[OpcodeByteValue.DRETURN] = typeof(Dreturn);
        classMap[OpcodeByteValue.DSTORE] = typeof(Dstore);
        classMap[OpcodeByteValue.DSTORE_0] = typeof(Dstore_0);
        classMap[OpcodeByteValue.DSTORE_1] = typeof(Dstore_1);
        classMap[OpcodeByteValue.DSTORE_2] = typeof(Dstore_2);
        classMap[OpcodeByteValue.DSTORE_3] = typeof(Dstore_3);
        classMap[OpcodeByteValue.DSUB] = typeof(Dsub);
        classMap[OpcodeByteValue.NOP] = typeof(Dummy);
        classMap[OpcodeByteValue.DUP] = typeof(Dup);
        classMap[OpcodeByteValue.DUP2] = typeof(Dup2);
        classMap[OpcodeByteValue.DUP2_X1] = typeof(Dup2_x1);
        classMap[OpcodeByteValue.DUP2_X2] = typeof(Dup2_x2);
        classMap[OpcodeByteValue.DUP_X1] = typeof(Dup_x1);
        classMap[OpcodeByteValue.DUP_X2] = typeof(Dup_x2);
        classMap[OpcodeByteValue.F2D] = typeof(F2d);
        classMap[OpcodeByteValue.F2I] = typeof(F2i);
        classMap[OpcodeByteValue.F2L] = typeof(F2l);
        classMap[OpcodeByteValue.FADD] = typeof(Fadd);
        classMap[OpcodeByteValue.FALOAD] = typeof(Faload);
        classMap[OpcodeByteValue.FASTORE] = typeof(Fastore);
        classMap[OpcodeByteValue.FCMPG] = typeof(Fcmpg);
        classMap[OpcodeByteValue.FCMPL] = typeof(Fcmpl);
        classMap[OpcodeByteValue.FCONST_0] = typeof(Fconst_0);
        classMap[OpcodeByteValue.FCONST_1] = typeof(Fconst_1);
        classMap[OpcodeByteValue.FCONST_2] = typeof(Fconst_2);
        classMap[OpcodeByteValue.FDIV] = typeof(Fdiv);
        classMap[OpcodeByteValue.FLOAD] = typeof(Fload);
        classMap[OpcodeByteValue.FLOAD_0] = typeof(Fload_0);
        classMap[OpcodeByteValue.FLOAD_1] = typeof(Fload_1);
        classMap[OpcodeByteValue.FLOAD_2] = typeof(Fload_2);
        classMap[OpcodeByteValue.FLOAD_3] = typeof(Fload_3);
        classMap[OpcodeByteValue.FMUL] = typeof(Fmul);
        classMap[OpcodeByteValue.FNEG] = typeof(Fneg);
        classMap[OpcodeByteValue.FREM] = typeof(Frem);
        classMap[OpcodeByteValue.FRETURN] = typeof(Freturn);
        classMap[OpcodeByteValue.FSTORE] = typeof(Fstore);
        classMap[OpcodeByteValue.FSTORE_0] = typeof(Fstore_0);
        classMap[OpcodeByteValue.FSTORE_1] = typeof(Fstore_1);
        classMap[OpcodeByteValue.FSTORE_2] = typeof(Fstore_2);
        classMap[OpcodeByteValue.FSTORE_3] = typeof(Fstore_3);
        classMap[OpcodeByteValue.FSUB] = typeof(Fsub);
        classMap[OpcodeByteValue.GETFIELD] = typeof(Getfield);
        classMap[OpcodeByteValue.GETSTATIC] = typeof(Getstatic);
        classMap[OpcodeByteValue.GOTO] = typeof(Goto);
        classMap[OpcodeByteValue.GOTO_W] = typeof(Goto_w);
        classMap[OpcodeByteValue.I2B] = typeof(I2b);
        classMap[OpcodeByteValue.I2C] = typeof(I2c);
        classMap[OpcodeByteValue.I2D] = typeof(I2d);
        classMap[OpcodeByteValue.I2F] = typeof(I2f);
        classMap[OpcodeByteValue.I2L] = typeof(I2l);
        classMap[OpcodeByteValue.I2S] = typeof(I2s);
        classMap[OpcodeByteValue.IADD] = typeof(Iadd);
        classMap[OpcodeByteValue.IALOAD] = typeof(Iaload);
        classMap[OpcodeByteValue.IAND] = typeof(Iand);
        classMap[OpcodeByteValue.IASTORE] = typeof(Iastore);
        classMap[OpcodeByteValue.ICONST_0] = typeof(Iconst_0);
        classMap[OpcodeByteValue.ICONST_1] = typeof(Iconst_1);
        classMap[OpcodeByteValue.ICONST_2] = typeof(Iconst_2);
        classMap[OpcodeByteValue.ICONST_3] = typeof(Iconst_3);
        classMap[OpcodeByteValue.ICONST_4] = typeof(Iconst_4);
        classMap[OpcodeByteValue.ICONST_5] = typeof(Iconst_5);
        classMap[OpcodeByteValue.ICONST_M1] = typeof(Iconst_m1);
        classMap[OpcodeByteValue.IDIV] = typeof(Idiv);
        classMap[OpcodeByteValue.IF_ACMPEQ] = typeof(If_acmpeq);
        classMap[OpcodeByteValue.IF_ACMPNE] = typeof(If_acmpne);
        classMap[OpcodeByteValue.IF_ICMPEQ] = typeof(If_icmpeq);
        classMap[OpcodeByteValue.IF_ICMPGE] = typeof(If_icmpge);
        classMap[OpcodeByteValue.IF_ICMPGT] = typeof(If_icmpgt);
        classMap[OpcodeByteValue.IF_ICMPLE] = typeof(If_icmple);
        classMap[OpcodeByteValue.IF_ICMPLT] = typeof(If_icmplt);
        classMap[OpcodeByteValue.IF_ICMPNE] = typeof(If_icmpne);
        classMap[OpcodeByteValue.IFEQ] = typeof(Ifeq);
        classMap[OpcodeByteValue.IFGE] = typeof(Ifge);
        classMap[OpcodeByteValue.IFGT] = typeof(Ifgt);
        classMap[OpcodeByteValue.IFLE] = typeof(Ifle);
        classMap[OpcodeByteValue.IFLT] = typeof(Iflt);
        classMap[OpcodeByteValue.IFNE] = typeof(Ifne);
        classMap[OpcodeByteValue.IFNONNULL] = typeof(Ifnonnull);
        classMap[OpcodeByteValue.IFNULL] = typeof(Ifnull);
        classMap[OpcodeByteValue.IINC] = typeof(Iinc);
        classMap[OpcodeByteValue.ILOAD] = typeof(Iload);
        classMap[OpcodeByteValue.ILOAD_0] = typeof(Iload_0);
        classMap[OpcodeByteValue.ILOAD_1] = typeof(Iload_1);
        classMap[OpcodeByteValue.ILOAD_2] = typeof(Iload_2);
        classMap[OpcodeByteValue.ILOAD_3] = typeof(Iload_3);
        classMap[OpcodeByteValue.IMUL] = typeof(Imul);
        classMap[OpcodeByteValue.INEG] = typeof(Ineg);
        classMap[OpcodeByteValue.INSTANCEOF] = typeof(Instanceof);
        classMap[OpcodeByteValue.INVOKEDYNAMIC] = typeof(Invokedynamic);
        classMap[OpcodeByteValue.INVOKEINTERFACE] = typeof(Invokeinterface);
        classMap[OpcodeByteValue.INVOKESPECIAL] = typeof(Invokespecial);
        classMap[OpcodeByteValue.INVOKESTATIC] = typeof(Invokestatic);
        classMap[OpcodeByteValue.INVOKEVIRTUAL] = typeof(Invokevirtual);
        classMap[OpcodeByteValue.IOR] = typeof(Ior);
        classMap[OpcodeByteValue.IREM] = typeof(Irem);
        classMap[OpcodeByteValue.IRETURN] = typeof(Ireturn);
        classMap[OpcodeByteValue.ISHL] = typeof(Ishl);
        classMap[OpcodeByteValue.ISHR] = typeof(Ishr);
        classMap[OpcodeByteValue.ISTORE] = typeof(Istore);
        classMap[OpcodeByteValue.ISTORE_0] = typeof(Istore_0);
        classMap[OpcodeByteValue.ISTORE_1] = typeof(Istore_1);
        classMap[OpcodeByteValue.ISTORE_2] = typeof(Istore_2);
        classMap[OpcodeByteValue.ISTORE_3] = typeof(Istore_3);
        classMap[OpcodeByteValue.ISUB] = typeof(Isub);
        classMap[OpcodeByteValue.IUSHR] = typeof(Iushr);
        classMap[OpcodeByteValue.IXOR] = typeof(Ixor);
        classMap[OpcodeByteValue.JSR] = typeof(Jsr);
        classMap[OpcodeByteValue.JSR_W] = typeof(Jsr_w);
        classMap[OpcodeByteValue.L2D] = typeof(L2d);
        classMap[OpcodeByteValue.L2F] = typeof(L2f);
        classMap[OpcodeByteValue.L2I] = typeof(L2i);
        classMap[OpcodeByteValue.LADD] = typeof(Ladd);
        classMap[OpcodeByteValue.LALOAD] = typeof(Laload);
        classMap[OpcodeByteValue.LAND] = typeof(Land);
        classMap[OpcodeByteValue.LASTORE] = typeof(Lastore);
        classMap[OpcodeByteValue.LCMP] = typeof(Lcmp);
        classMap[OpcodeByteValue.LCONST_0] = typeof(Lconst_0);
        classMap[OpcodeByteValue.LCONST_1] = typeof(Lconst_1);
        classMap[OpcodeByteValue.LDC] = typeof(Ldc);
        classMap[OpcodeByteValue.LDC2_W] = typeof(Ldc2_w);
        classMap[OpcodeByteValue.LDC_W] = typeof(Ldc_w);
        classMap[OpcodeByteValue.LDIV] = typeof(Ldiv);
        classMap[OpcodeByteValue.LLOAD] = typeof(Lload);
        classMap[OpcodeByteValue.LLOAD_0] = typeof(Lload_0);
        classMap[OpcodeByteValue.LLOAD_1] = typeof(Lload_1);
        classMap[OpcodeByteValue.LLOAD_2] = typeof(Lload_2);
        classMap[OpcodeByteValue.LLOAD_3] = typeof(Lload_3);
        classMap[OpcodeByteValue.LMUL] = typeof(Lmul);
        classMap[OpcodeByteValue.LNEG] = typeof(Lneg);
        // LOOKUPSWITCH, TABLESWITCH and WIDE have classes here but no entry in the ArgumentUtils
        // operand map.
        classMap[OpcodeByteValue.LOOKUPSWITCH] = typeof(Lookupswitch);
        classMap[OpcodeByteValue.LOR] = typeof(Lor);
        classMap[OpcodeByteValue.LREM] = typeof(Lrem);
        classMap[OpcodeByteValue.LRETURN] = typeof(Lreturn);
        classMap[OpcodeByteValue.LSHL] = typeof(Lshl);
        classMap[OpcodeByteValue.LSHR] = typeof(Lshr);
        classMap[OpcodeByteValue.LSTORE] = typeof(Lstore);
        classMap[OpcodeByteValue.LSTORE_0] = typeof(Lstore_0);
        classMap[OpcodeByteValue.LSTORE_1] = typeof(Lstore_1);
        classMap[OpcodeByteValue.LSTORE_2] = typeof(Lstore_2);
        classMap[OpcodeByteValue.LSTORE_3] = typeof(Lstore_3);
        classMap[OpcodeByteValue.LSUB] = typeof(Lsub);
        classMap[OpcodeByteValue.LUSHR] = typeof(Lushr);
        classMap[OpcodeByteValue.LXOR] = typeof(Lxor);
        classMap[OpcodeByteValue.MONITORENTER] = typeof(Monitorenter);
        classMap[OpcodeByteValue.MONITOREXIT] = typeof(Monitorexit);
        classMap[OpcodeByteValue.MULTIANEWARRAY] = typeof(Multianewarray);
        classMap[OpcodeByteValue.NEW] = typeof(New);
        classMap[OpcodeByteValue.NEWARRAY] = typeof(Newarray);
        classMap[OpcodeByteValue.NOP] = typeof(Nop);
        classMap[OpcodeByteValue.POP] = typeof(Pop);
        classMap[OpcodeByteValue.POP2] = typeof(Pop2);
        classMap[OpcodeByteValue.PUTFIELD] = typeof(Putfield);
        classMap[OpcodeByteValue.PUTSTATIC] = typeof(Putstatic);
        classMap[OpcodeByteValue.RET] = typeof(Ret);
        classMap[OpcodeByteValue.RETURN] = typeof(Return);
        classMap[OpcodeByteValue.SALOAD] = typeof(Saload);
        classMap[OpcodeByteValue.SASTORE] = typeof(Sastore);
        classMap[OpcodeByteValue.SIPUSH] = typeof(Sipush);
        classMap[OpcodeByteValue.SWAP] = typeof(Swap);
        classMap[OpcodeByteValue.TABLESWITCH] = typeof(Tableswitch);
        classMap[OpcodeByteValue.WIDE] = typeof(Wide);
    }

    /// <summary>
    /// The value is converted to OpcodeByteValue through byte, so in the default unchecked context
    /// only the low eight bits count: value and value + 256 select the same entry.
    /// </summary>
    public static Opcode NewInstance(int value)
    {
        Type opClass;
        // On a miss, TryGetValue leaves opClass null, which the check below turns into an
        // ArgumentException.
        classMap.TryGetValue((OpcodeByteValue)(byte)value, out opClass);

        // An empty type list asks GetConstructor for the public parameterless constructor, and the
        // empty argument array matches it.
        Type[] constr_params=new Type[]{};

        Object[] constr_args=new Object[]{};

        if(opClass==null)
        {
            throw new ArgumentException("Invalid opcode value was input. No matching opcodes were found.");
        }
        // Each call builds a new instance by reflection. If the mapped type has no public
        // parameterless constructor, GetConstructor returns null and the call throws
        // NullReferenceException. A type not derived from Opcode throws InvalidCastException at
        // the cast.
        return (Opcode)opClass.GetConstructor(constr_params)!.Invoke(constr_args);            
    }
}
}
