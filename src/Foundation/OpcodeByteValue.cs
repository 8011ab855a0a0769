using System;
using System.Linq;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// This enumeration serves as the internal type defining the structure of the opcode. A method
    /// can be used to coerce a string representation or numeric representation to the correct 
    /// type. This enumerated type is not compatible with Linux's X86-64 Assembly Instruction Set
    /// </summary>
    public enum OpcodeByteValue : byte
    {
        NOP = 0x00,            // (0): No operation  
        ACONST_NULL = 0x01,     // (1) Push null  
        ICONST_M1 = 0x02,       // (2) Push int constant -1 from constant pool -1  
        ICONST_0 = 0x03,        // (3) Push int literal 0 from constant pool 0  
        ICONST_1 = 0x04,        // (4) Push int literal 1 from constant pool 1  
        ICONST_2 = 0x05,        // (5) Push int literal 2 from constant pool 2  
        ICONST_3 = 0x06,        // (6) Push int literal 3 from constant pool 3  
        ICONST_4 = 0x07,        // (7) Push int literal 4 from constant pool 4      
        ICONST_5 = 0x08,        // (8) Push int literal 5 from constant pool 5    
        LCONST_0 = 0x09,        // (9) Push long literal 0 from constant pool 0  
        LCONST_1 = 0x0a,        // (10) Push long literal 1 from constant pool 1  
        FCONST_0 = 0x0b,        // (11) Push float 0 from constant pool 0  
        FCONST_1 = 0x0c,        // (12) Push float 1 from constant pool 1  
        FCONST_2 = 0x0d,        // (13): Push float 2 from constant pool 2  
        DCONST_0 = 0x0e,        // (14): Push double 0 from constant pool 0  
        DCONST_1 = 0x0f,        // (15): Push double 1 from constant pool 1  
        BIPUSH = 0x10,         // (16) Push byte
        SIPUSH = 0x11,         // (17) Push short  
        /// <summary>
        /// LDC has a one-byte pool index. LDC_W takes a two-byte index, and LDC2_W loads long or
        /// double, which fill two stack slots.
        /// </summary>
        LDC = 0x12,             // (18) Load constant
        LDC_W = 0x13,           // (19) Load wide constant
        LDC2_W = 0x14,          // (20) Load wide constant
        ILOAD = 0x15,           // (21) Load integer
        LLOAD = 0x16,           // (22) Load long
        FLOAD = 0x17,           // (23) Load float  
        DLOAD = 0x18,           // (24) Load double
        ALOAD = 0x19,           // (25) Load reference
        ILOAD_0 = 0x1a,         // (26) Load integer from local variable 0 
        ILOAD_1 = 0x1b,         // (27) Load integer from local variable 1 
        ILOAD_2 = 0x1c,         // (28) Load integer from local variable 2
        ILOAD_3 = 0x1d,         // (29) Load integer from local variable 3 
        LLOAD_0 = 0x1e,         // (30) Load long from local variable 0
        LLOAD_1 = 0x1f,         // (31) Load long from local variable 1
        LLOAD_2 = 0x20,         // (32) Load long from local variable 2  
        LLOAD_3 = 0x21,         // (33) Load long from local variable 3 
        FLOAD_0 = 0x22,         // (34) Load float from local variable 0 
        FLOAD_1 = 0x23,         // (35) Load float from local variable 1 
        FLOAD_2 = 0x24,         // (36) Load float from local variable 2 
        FLOAD_3 = 0x25,         // (37) Load float from local variable 3 
        DLOAD_0 = 0x26,         // (38) Load double from local variable 0 
        DLOAD_1 = 0x27,         // (39) Load double from local variable 1 
        DLOAD_2 = 0x28,         // (40) Load double from local variable 2 
        DLOAD_3 = 0x29,         // (41) Load double from local variable 3
        ALOAD_0 = 0x2a,          // (42) Load reference from local variable 0
        ALOAD_1 = 0x2b,          // (43) Load reference from local variable 1        
        ALOAD_2 = 0x2c,          // (44) Load reference from local variable 2        
        ALOAD_3 = 0x2d,          // (45) Load reference from local variable 3        
        IALOAD = 0x2e,           // (46) Load int from arrayrefindex
        LALOAD = 0x2f,           // (47) Load long from arrayrefindex
        FALOAD = 0x30,           // (48) Load float from arrayrefindex
        DALOAD = 0x31,           // (49) Load double from arrayrefindex
        AALOAD = 0x32,           // (50) Load reference from arrayrefindex        
        BALOAD = 0x33,           // (51) Load byte or boolean from arrayrefindex        
        CALOAD = 0x34,           // (52) Load char from arrayrefindex        
        SALOAD = 0x35,           // (53) Load short from arrayrefindex        
        ISTORE = 0x36,           // (54) Store int into local variable
        LSTORE = 0x37,           // (55) Store long into local variable
        FSTORE = 0x38,           // (56) Store float into local variable
        DSTORE = 0x39,           // (57) Store double into local variable...       
        ASTORE = 0x3a,          // (58)	Store reference into local variable
        ISTORE_0 = 0x3b,        // (59)	Store int into local variable 0        
        ISTORE_1 = 0x3c,        // (60)	Store int into local variable 1        
        ISTORE_2 = 0x3d,        // (61)	Store int into local variable 2        
        ISTORE_3 = 0x3e,        // (62)	Store int into local variable 3        
        LSTORE_0 = 0x3f,        // (63)	Store long into local variable 0
        LSTORE_1 = 0x40,        // (64)	Store long into local variable 1
        LSTORE_2 = 0x41,        // (65)	Store long into local variable 2        
        LSTORE_3 = 0x42,        // (66)	Store long into local variable 3        
        FSTORE_0 = 0x43,        // (67)	Store float into local variable 0        
        FSTORE_1 = 0x44,        // (68)	Store float into local variable 1        
        FSTORE_2 = 0x45,        // (69)	Store float into local variable 2        
        FSTORE_3 = 0x46,        // (70)	Store float into local variable 3        
        DSTORE_0 = 0x47,        // (71)	Store double into local variable 0
        DSTORE_1 = 0x48,        // (72)	Store double into local variable 1
        DSTORE_2 = 0x49,        // (73)	Store double into local variable 2      
        DSTORE_3 = 0x4a,        // (74)	Store double into local variable 3      
        ASTORE_0 = 0x4b,        // (75)	Store reference into local variable 0
        ASTORE_1 = 0x4c,        // (76)	Store reference into local variable 1        
        ASTORE_2 = 0x4d,        // (77)	Store reference into local variable 2        
        ASTORE_3 = 0x4e,        // (78)	Store reference into local variable 3        
        IASTORE = 0x4f,         // (79)	Store into int array
        LASTORE = 0x50,         // (80)	Store into long array
        FASTORE = 0x51,         // (81)	Store into float array
        DASTORE = 0x52,         // (82)	Store into double array     
        AASTORE = 0x53,         // (83)	Store into reference array       
        BASTORE = 0x54,         // (84)	Store into byte or boolean array      
        CASTORE = 0x55,         // (85)	Store into char array      
        SASTORE = 0x56,         // (86)	Store into short array      
        POP = 0x57,             // (87)	Pop the top operand stack value   
        POP2 = 0x58,            // (88)	Pop the top one or two operand stack values 
        DUP = 0x59,             // (89)	Duplicate the top stack value 
        DUP_X1 = 0x5a,          // (90) Duplicate the top operand stack value and insert two values down
        DUP_X2 = 0x5b,          // (91) Duplicate the top operand stack value and insert two or three values down   
        DUP2 = 0x5c,            // (92) Duplicate the top one or two operand stack values       
        DUP2_X1 = 0x5d,         // (93) Duplicate the top one or two operand stack values and insert two or three values down    
        DUP2_X2 = 0x5e,         // (94) Duplicate the top one or two operand stack values and insert two, three, or four values down     
        SWAP = 0x5f,            // (95) Swap the top two operand stack values     
        IADD = 0x60,            // (96) Add int
        LADD = 0x61,            // (97) Add long
        FADD = 0x62,            // (98) Add float
        DADD = 0x63,            // (99) Add double
        ISUB = 0x64,           // (100) Subtract int
        LSUB = 0x65,           // (101) Subtract long 
        FSUB = 0x66,           // (102) Subtract float 
        DSUB = 0x67,           // (103) Subtract double
        IMUL = 0x68,           // (104) Multiply int
        LMUL = 0x69,           // (105) Multiply long    
        FMUL = 0x6a,           // (106) Multiply float    
        DMUL = 0x6b,           // (107) Multiply double       
        IDIV = 0x6c,           // (108) Divide int        
        LDIV = 0x6d,           // (109) Divide long        
        FDIV = 0x6e,           // (110) Divide float
        DDIV = 0x6f,           // (111) Divide double        
        IREM = 0x70,           // (112) Remainder int        
        LREM = 0x71,           // (113) Remainder long        
        FREM = 0x72,           // (114) Remainder float        
        DREM = 0x73,           // (115) Remainder double        
        INEG = 0x74,           // (116) Negate int        
        LNEG = 0x75,           // (117) Negate long        
        FNEG = 0x76,           // (118) Negate float        
        DNEG = 0x77,           // (119) Negate double        
        ISHL = 0x78,           // (120) Shift left int        
        LSHL = 0x79,           // (121) Shift left long        
        ISHR = 0x7a,           // (122) Arithmetic shift right int        
        LSHR = 0x7b,           // (123) Arithmetic shift right long       
        IUSHR = 0x7c,          // (124) Logical shift right int        
        LUSHR = 0x7d,          // (125) Logical shift right long        
        IAND = 0x7e,           // (126) Boolean AND int        
        LAND = 0x7f,           // (127) Boolean AND long        
        IOR = 0x80,            // (128) Boolean OR int        
        LOR = 0x81,            // (129) Boolean OR long        
        IXOR = 0x82,           // (130) Boolean XOR int        
        LXOR = 0x83,           // (131) Boolean XOR long        
        IINC = 0x84,           // (132) Increment local variable by constant      
        I2L = 0x85,            // (133) Convert int to long        
        I2F = 0x86,            // (134) Convert int to float        
        I2D = 0x87,            // (135) Convert int to double        
        L2I = 0x88,            // (136) Convert long to int        
        L2F = 0x89,            // (137) Convert long to float        
        L2D = 0x8a,            // (138) Convert long to double        
        F2I = 0x8b,            // (139) Convert float to int        
        F2L = 0x8c,            // (140) Convert float to long        
        F2D = 0x8d,            // (141) Convert float to double        
        D2I = 0x8e,            // (142) Convert double to int        
        D2L = 0x8f,            // (143) Convert double to long        
        D2F = 0x90,            // (144) Convert double to float        
        I2B = 0x91,            // (145) Convert int to byte        
        I2C = 0x92,            // (146) Convert int to char        
        I2S = 0x93,            // (147) Convert int to short        
        LCMP = 0x94,           // (148) Push 0 if the two longs are the same, 1 if value 1 is greater, -1 otherwise        
        /// <summary>
        /// The L and G variants differ only when an operand is NaN: L pushes -1 and G pushes 1.
        /// </summary>
        FCMPL = 0x95,          // (149) Compare float
        FCMPG = 0x96,          // (150) Compare float
        DCMPL = 0x97,          // (151) Compare double
        DCMPG = 0x98,          // (152) Compare double
        IFEQ = 0x99,           // (153) Branch if int comparison with zero succeeds
        IFNE = 0x9a,           // (154) Branch if int comparison with zero succeeds
        IFLT = 0x9b,           // (155) Branch if int comparison with zero succeeds
        IFGE = 0x9c,           // (156) Branch if int comparison with zero succeeds
        IFGT = 0x9d,           // (157) Branch if int comparison with zero succeeds
        IFLE = 0x9e,           // (158) Branch if int comparison with zero succeeds
        IF_ICMPEQ = 0x9f,      // (159) Branch if int comparison succeeds
        IF_ICMPNE = 0xa0,      // (160) Branch if int comparison succeeds
        IF_ICMPLT = 0xa1,      // (161) Branch if int comparison succeeds
        IF_ICMPGE = 0xa2,      // (162) Branch if int comparison succeeds
        IF_ICMPGT = 0xa3,      // (163) Branch if int comparison succeeds
        IF_ICMPLE = 0xa4,      // (164) Branch if int comparison succeeds
        IF_ACMPEQ = 0xa5,      // (165) Branch if reference comparison succeeds
        IF_ACMPNE = 0xa6,      // (166) Branch if reference comparison succeeds
        GOTO = 0xa7,               // (167) Branch always
        JSR = 0xa8,                // (168) Jump subroutine                         
        RET = 0xa9,                // (169) Return from subroutine              
        /// <summary>
        /// Switch operands are padded to a four-byte boundary measured from the start of the method
        /// code.
        /// </summary>
        TABLESWITCH = 0xaa,        // (170) Access jump table by index and jump              
        LOOKUPSWITCH = 0xab,       // (171) Access jump table by key match and jump              
        IRETURN = 0xac,            // (172) Return int from method              
        LRETURN = 0xad,            // (173) Return long from method              
        FRETURN = 0xae,            // (174) Return float from method              
        DRETURN = 0xaf,            // (175) Return double from method              
        ARETURN = 0xb0,            // (176) Return reference from method              
        RETURN = 0xb1,             // (177) Return void from method              
        GETSTATIC = 0xb2,          // (178) Get a static field value of a class    
        PUTSTATIC = 0xb3,          // (179) Set static field in class            
        GETFIELD = 0xb4,           // (180) Fetch field from object            
        PUTFIELD = 0xb5,           // (181) Set field in object            
        INVOKEVIRTUAL = 0xb6,      // (182) Invoke instance method, dispatch based on class            
        INVOKESPECIAL = 0xb7,      // (183) Invoke instance method directly
        INVOKESTATIC = 0xb8,       // (184) Invoke a class (static) method            
        INVOKEINTERFACE = 0xb9,    // (185) Invoke interface method and dispatch based on interface            
        INVOKEDYNAMIC = 0xba,      // (186) Invoke a dynamically computed method - (JDK7)
        NEW = 0xbb,                // (187) Create a new object            
        NEWARRAY = 0xbc,           // (188) Create new array            
        ANEWARRAY = 0xbd,          // (189) Create new array of reference            
        ARRAYLENGTH = 0xbe,        // (190) Get the length of an array            
        ATHROW = 0xbf,             // (191) Throw exception or error            
        CHECKCAST = 0xc0,          // (192) Check whether object is of given type            
        INSTANCEOF = 0xc1,         // (193) Determine if object is of given type            
        MONITORENTER = 0xc2,       // (194) Enter monitor for object            
        MONITOREXIT = 0xc3,        // (195) Exit monitor for object        
        /// <summary>
        /// WIDE is a prefix and changes the operand size of the opcode that follows.
        /// </summary>
        WIDE = 0xc4,               // (196) Extend access to local variable by index.
        MULTIANEWARRAY = 0xc5,     // (197) Create a new array of reference of multiple dimension
        IFNULL = 0xc6,             // (198) Branch if reference is null            
        IFNONNULL = 0xc7,          // (199) Branch if reference is not null            
        GOTO_W = 0xc8,             // (200) Branch always (wide index)            
        JSR_W = 0xc9,              // (201) Jump subroutine (wide index)            
        /// <summary>
        /// 0xca and up are not valid in class files. They are listed so every byte 0 to 255 casts
        /// to a named member.
        /// </summary>
        BREAKPOINT = 0xca,         // (202) Debugger breakpoint        
        OPCODE_203 = 0xcb,         // CJVM - Merged non-standard opcodes into defined block...
        OPCODE_204 = 0xcc,         // CJVM
        OPCODE_205 = 0xcd,         // CJVM        
        OPCODE_206 = 0xce,         // CJVM
        OPCODE_207 = 0xcf,         // CJVM
        OPCODE_208 = 0xd0,         // CJVM
        OPCODE_209 = 0xd1,         // CJVM
        OPCODE_210 = 0xd2,         // CJVM        
        OPCODE_211 = 0xd3,         // CJVM        
        OPCODE_212 = 0xd4,         // CJVM        
        OPCODE_213 = 0xd5,         // CJVM        
        OPCODE_214 = 0xd6,         // CJVM        
        OPCODE_215 = 0xd7,         // CJVM        
        OPCODE_216 = 0xd8,         // CJVM        
        OPCODE_217 = 0xd9,         // CJVM        
        OPCODE_218 = 0xda,         // CJVM        
        OPCODE_219 = 0xdb,         // CJVM        
        OPCODE_220 = 0xdc,         // CJVM        
        OPCODE_221 = 0xdd,         // CJVM        
        OPCODE_222 = 0xde,         // CJVM        
        OPCODE_223 = 0xdf,         // CJVM        
        OPCODE_224 = 0xe0,         // CJVM        
        OPCODE_225 = 0xe1,         // CJVM        
        OPCODE_226 = 0xe2,         // CJVM        
        OPCODE_227 = 0xe3,         // CJVM        
        OPCODE_228 = 0xe4,         // CJVM        
        OPCODE_229 = 0xe5,         // CJVM        
        OPCODE_230 = 0xe6,         // CJVM        
        OPCODE_231 = 0xe7,         // CJVM        
        OPCODE_232 = 0xe8,         // CJVM        
        OPCODE_233 = 0xe9,         // CJVM        
        OPCODE_234 = 0xea,         // CJVM        
        OPCODE_235 = 0xeb,         // CJVM        
        OPCODE_236 = 0xec,         // CJVM        
        OPCODE_237 = 0xed,         // CJVM        
        OPCODE_238 = 0xee,         // CJVM        
        OPCODE_239 = 0xef,         // CJVM        
        OPCODE_240 = 0xf0,         // CJVM        
        OPCODE_241 = 0xf1,         // CJVM        
        OPCODE_242 = 0xf2,         // CJVM        
        OPCODE_243 = 0xf3,         // CJVM        
        OPCODE_244 = 0xf4,         // CJVM        
        OPCODE_245 = 0xf5,         // CJVM        
        OPCODE_246 = 0xf6,         // CJVM        
        OPCODE_247 = 0xf7,         // CJVM        
        OPCODE_248 = 0xf8,         // CJVM        
        OPCODE_249 = 0xf9,         // CJVM        
        OPCODE_250 = 0xfa,         // CJVM        
        OPCODE_251 = 0xfb,         // CJVM        
        OPCODE_252 = 0xfc,         // CJVM        
        OPCODE_253 = 0xfd,         // CJVM
        IMPDEP1 = 0xfe,            // (254) Implementation dependent (cache and lock manager)            
        IMPDEP2 = 0xff,            // (255) Implementation dependent (cache and lock manager)     
    }
}
