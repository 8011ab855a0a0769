/*
 * Defines one Opcode subclass per JVM instruction, each passing its OpcodeByteValue to the base
 * constructor, plus the zero-size GroupStart and GroupEnd markers. Lookupswitch and Tableswitch
 * override ToString to print their arguments over several lines, using a shared column layout of
 * indent, optional program counter, labels and mnemonic. BCEClass models a class or array type as
 * a root type name plus a dimension count. Its Name property converts that pair to and from
 * descriptor strings such as "[I" or "[Ljava.lang.String;". Its static constructor builds the
 * primitive instances and two lookup tables once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
 namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Each plain subclass adds nothing beyond the instruction byte it passes to Opcode.
	/// </summary>
	public class Goto : Opcode {
		public Goto() : base(OpcodeByteValue.GOTO) { }
	}

	public class Goto_w : Opcode {
		public Goto_w() : base(OpcodeByteValue.GOTO_W) { }
	}

	/// <summary>
	/// GroupEnd and GroupStart stand for no instruction byte: their size is 0, so Output writes nothing.
	/// </summary>
	public class GroupEnd : Opcode {
		public GroupEnd() : base(OpcodeByteValue.NOP) { Size = 0; }
	}

	public class GroupStart : Opcode {
		public GroupStart() : base(OpcodeByteValue.NOP) { Size = 0; }
	}

	public class I2b : Opcode {
		public I2b() : base(OpcodeByteValue.I2B) { }
	}

	public class I2c : Opcode {
		public I2c() : base(OpcodeByteValue.I2C) { }
	}

	public class I2d : Opcode {
		public I2d() : base(OpcodeByteValue.I2D) { }
	}

	public class I2f : Opcode {
		public I2f() : base(OpcodeByteValue.I2F) { }
	}

	public class I2l : Opcode {
		public I2l() : base(OpcodeByteValue.I2L) { }
	}

	public class I2s : Opcode {
		public I2s() : base(OpcodeByteValue.I2S) { }
	}

	public class Iadd : Opcode {
		public Iadd() : base(OpcodeByteValue.IADD) { }
	}

	public class Iaload : Opcode {
		public Iaload() : base(OpcodeByteValue.IALOAD) { }
	}

	public class Iand : Opcode {
		public Iand() : base(OpcodeByteValue.IAND) { }
	}

	public class Iastore : Opcode {
		public Iastore() : base(OpcodeByteValue.IASTORE) { }
	}

	public class Iconst_0 : Opcode {
		public Iconst_0() : base(OpcodeByteValue.ICONST_0) { }
	}

	public class Iconst_1 : Opcode {
		public Iconst_1() : base(OpcodeByteValue.ICONST_1) { }
	}

	public class Iconst_2 : Opcode {
		public Iconst_2() : base(OpcodeByteValue.ICONST_2) { }
	}

	public class Iconst_3 : Opcode {
		public Iconst_3() : base(OpcodeByteValue.ICONST_3) { }
	}

	public class Iconst_4 : Opcode {
		public Iconst_4() : base(OpcodeByteValue.ICONST_4) { }
	}

	public class Iconst_5 : Opcode {
		public Iconst_5() : base(OpcodeByteValue.ICONST_5) { }
	}

	public class Iconst_m1 : Opcode {
		public Iconst_m1() : base(OpcodeByteValue.ICONST_M1) { }
	}

	public class Idiv : Opcode {
		public Idiv() : base(OpcodeByteValue.IDIV) { }
	}

	public class If_acmpeq : Opcode {
		public If_acmpeq() : base(OpcodeByteValue.IF_ACMPEQ) { }
	}

	public class If_acmpne : Opcode {
		public If_acmpne() : base(OpcodeByteValue.IF_ACMPNE) { }
	}

	public class If_icmpeq : Opcode {
		public If_icmpeq() : base(OpcodeByteValue.IF_ICMPEQ) { }
	}

	public class If_icmpge : Opcode {
		public If_icmpge() : base(OpcodeByteValue.IF_ICMPGE) { }
	}

	public class If_icmpgt : Opcode {
		public If_icmpgt() : base(OpcodeByteValue.IF_ICMPGT) { }
	}

	public class If_icmple : Opcode {
		public If_icmple() : base(OpcodeByteValue.IF_ICMPLE) { }
	}

	public class If_icmplt : Opcode {
		public If_icmplt() : base(OpcodeByteValue.IF_ICMPLT) { }
	}

	public class If_icmpne : Opcode {
		public If_icmpne() : base(OpcodeByteValue.IF_ICMPNE) { }
	}

	public class Ifeq : Opcode {
		public Ifeq() : base(OpcodeByteValue.IFEQ) { }
	}

	public class Ifge : Opcode {
		public Ifge() : base(OpcodeByteValue.IFGE) { }
	}

	public class Ifgt : Opcode {
		public Ifgt() : base(OpcodeByteValue.IFGT) { }
	}

	public class Ifle : Opcode {
		public Ifle() : base(OpcodeByteValue.IFLE) { }
	}

	public class Iflt : Opcode {
		public Iflt() : base(OpcodeByteValue.IFLT) { }
	}

	public class Ifne : Opcode {
		public Ifne() : base(OpcodeByteValue.IFNE) { }
	}

	public class Ifnonnull : Opcode {
		public Ifnonnull() : base(OpcodeByteValue.IFNONNULL) { }
	}

	public class Ifnull : Opcode {
		public Ifnull() : base(OpcodeByteValue.IFNULL) { }
	}

	public class Iinc : Opcode {
		public Iinc() : base(OpcodeByteValue.IINC) { }
	}

	public class Iload : Opcode {
		public Iload() : base(OpcodeByteValue.ILOAD) { }
	}

	public class Iload_0 : Opcode {
		public Iload_0() : base(OpcodeByteValue.ILOAD_0) { }
	}

	public class Iload_1 : Opcode {
		public Iload_1() : base(OpcodeByteValue.ILOAD_1) { }
	}

	public class Iload_2 : Opcode {
		public Iload_2() : base(OpcodeByteValue.ILOAD_2) { }
	}

	public class Iload_3 : Opcode {
		public Iload_3() : base(OpcodeByteValue.ILOAD_3) { }
	}

	public class Imul : Opcode {
		public Imul() : base(OpcodeByteValue.IMUL) { }
	}

	public class Ineg : Opcode {
		public Ineg() : base(OpcodeByteValue.INEG) { }
	}

	public class Instanceof : Opcode {
		public Instanceof() : base(OpcodeByteValue.INSTANCEOF) { }
	}

	public class Invokedynamic : Opcode {
		public Invokedynamic() : base(OpcodeByteValue.INVOKEDYNAMIC) { }
	}

	public class Invokeinterface : Opcode {
		public Invokeinterface() : base(OpcodeByteValue.INVOKEINTERFACE) { }
	}

	public class Invokespecial : Opcode {
		public Invokespecial() : base(OpcodeByteValue.INVOKESPECIAL) { }
	}

	public class Invokestatic : Opcode {
		public Invokestatic() : base(OpcodeByteValue.INVOKESTATIC) { }
	}

	public class Invokevirtual : Opcode {
		public Invokevirtual() : base(OpcodeByteValue.INVOKEVIRTUAL) { }
	}

	public class Ior : Opcode {
		public Ior() : base(OpcodeByteValue.IOR) { }
	}

	public class Irem : Opcode {
		public Irem() : base(OpcodeByteValue.IREM) { }
	}

	public class Ireturn : Opcode {
		public Ireturn() : base(OpcodeByteValue.IRETURN) { }
	}

	public class Ishl : Opcode {
		public Ishl() : base(OpcodeByteValue.ISHL) { }
	}

	public class Ishr : Opcode {
		public Ishr() : base(OpcodeByteValue.ISHR) { }
	}

	public class Istore : Opcode {
		public Istore() : base(OpcodeByteValue.ISTORE) { }
	}

	public class Istore_0 : Opcode {
		public Istore_0() : base(OpcodeByteValue.ISTORE_0) { }
	}

	public class Istore_1 : Opcode {
		public Istore_1() : base(OpcodeByteValue.ISTORE_1) { }
	}

	public class Istore_2 : Opcode {
		public Istore_2() : base(OpcodeByteValue.ISTORE_2) { }
	}

	public class Istore_3 : Opcode {
		public Istore_3() : base(OpcodeByteValue.ISTORE_3) { }
	}

	public class Isub : Opcode {
		public Isub() : base(OpcodeByteValue.ISUB) { }
	}

	public class Iushr : Opcode {
		public Iushr() : base(OpcodeByteValue.IUSHR) { }
	}

	public class Ixor : Opcode {
		public Ixor() : base(OpcodeByteValue.IXOR) { }
	}

	public class Jsr : Opcode {
		public Jsr() : base(OpcodeByteValue.JSR) { }
	}

	public class Jsr_w : Opcode {
		public Jsr_w() : base(OpcodeByteValue.JSR_W) { }
	}

	public class L2d : Opcode {
		public L2d() : base(OpcodeByteValue.L2D) { }
	}

	public class L2f : Opcode {
		public L2f() : base(OpcodeByteValue.L2F) { }
	}

	public class L2i : Opcode {
		public L2i() : base(OpcodeByteValue.L2I) { }
	}

	public class Ladd : Opcode {
		public Ladd() : base(OpcodeByteValue.LADD) { }
	}

	public class Laload : Opcode {
		public Laload() : base(OpcodeByteValue.LALOAD) { }
	}

	public class Land : Opcode {
		public Land() : base(OpcodeByteValue.LAND) { }
	}

	public class Lastore : Opcode {
		public Lastore() : base(OpcodeByteValue.LASTORE) { }
	}

	public class Lcmp : Opcode {
		public Lcmp() : base(OpcodeByteValue.LCMP) { }
	}

	public class Lconst_0 : Opcode {
		public Lconst_0() : base(OpcodeByteValue.LCONST_0) { }
	}

	public class Lconst_1 : Opcode {
		public Lconst_1() : base(OpcodeByteValue.LCONST_1) { }
	}

	public class Ldc : Opcode {
		public Ldc() : base(OpcodeByteValue.LDC) { }
	}

	public class Ldc2_w : Opcode {
		public Ldc2_w() : base(OpcodeByteValue.LDC2_W) { }
	}

	public class Ldc_w : Opcode {
		public Ldc_w() : base(OpcodeByteValue.LDC_W) { }
	}

	public class Ldiv : Opcode {
		public Ldiv() : base(OpcodeByteValue.LDIV) { }
	}

	public class Lload : Opcode {
		public Lload() : base(OpcodeByteValue.LLOAD) { }
	}

	public class Lload_0 : Opcode {
		public Lload_0() : base(OpcodeByteValue.LLOAD_0) { }
	}

	public class Lload_1 : Opcode {
		public Lload_1() : base(OpcodeByteValue.LLOAD_1) { }
	}

	public class Lload_2 : Opcode {
		public Lload_2() : base(OpcodeByteValue.LLOAD_2) { }
	}

	public class Lload_3 : Opcode {
		public Lload_3() : base(OpcodeByteValue.LLOAD_3) { }
	}

	public class Lmul : Opcode {
		public Lmul() : base(OpcodeByteValue.LMUL) { }
	}

	public class Lneg : Opcode {
		public Lneg() : base(OpcodeByteValue.LNEG) { }
	}

	public class Lookupswitch : Opcode {
		public Lookupswitch() : base(OpcodeByteValue.LOOKUPSWITCH) { }

		/// <summary>
		/// Builds a multi-line listing: an indent and optional address, then any extra labels on
		/// their own lines, then the last label in an 8-character slot, then the mnemonic on its
		/// own line, the remaining arguments and finally the default target.
		/// </summary>
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			string spc = PC.ToString();
			string label = "        ";
			int i = 0;
			string opstring = this.OpcodeString;
			int size = this.Size;
			List<Argument> args = new List<Argument>(this.Arguments);
			Argument carg = null;
			Argument defarg = null;


			// sb is empty here, so this always writes six spaces; with the space after it, any
			// address follows seven spaces.
			for(i = sb.Length ; i < 6 ; i++) {
				sb.Append(" ");
			}
			sb.Append(" ");
			if(this.Addressed) {
				sb.Append(spc);
				sb.Append(":");
			}

			// All labels but the last are written as separate "name:" lines; the last replaces the
			// blank 8-character slot so it sits just before the mnemonic.
			if(this.Labels.Count > 0) {
				StringBuilder sb2 = new StringBuilder();
				for(int j = 0 ; j < this.Labels.Count ; j++) {
					if(j < Labels.Count - 1) {
						sb2.Append(this.Labels[j]);
						sb2.Append(":\n");
					}
					else {
						label = this.Labels[j] + ":";
					}
				}
				if(sb2.Length > 0)
					sb.Append(sb2.ToString());
			}

			sb.Append(label);
			// Padding counts from the start of sb, so it only fills short prefixes. With no
			// address or extra labels, 7 + 8 characters get one more space to reach 16. With
			// address "12:" the prefix is already 7 + 3 + 8 = 18 long, so nothing is added. Extra
			// label lines also count toward the length.
			for(i = sb.Length ; i < 16 ; i++) {
				sb.Append(" ");
			}
			sb.Append(" ");

			// A zero Size prints only the prefix. args[0] is printed last as the default; the
			// listing loop starts at args[2], so args[1] is never printed, and a line ends after
			// each WIDE_LABEL argument.
			if(size > 0) {
				defarg = args[0];
				sb.Append(opstring);
				sb.Append("\n");
				for(i = 2 ; i < args.Count ; i++) {
					carg = args[i];
					sb.Append(" ");
					sb.Append(carg.ToString());
					// A case's jump target ends its line, so each key and its target share one.
					if(carg.Type == ArgumentTypes.WIDE_LABEL) {
						sb.Append("\n");
					}
				}
				// defarg is appended through its own ToString.
				sb.Append("default : ");
				sb.Append(defarg);
				sb.Append("\n");
			}
			return sb.ToString();
		}
	}

	public class Lor : Opcode {
		public Lor() : base(OpcodeByteValue.LOR) { }
	}

	public class Lrem : Opcode {
		public Lrem() : base(OpcodeByteValue.LREM) { }
	}

	public class Lreturn : Opcode {
		public Lreturn() : base(OpcodeByteValue.LRETURN) { }
	}

	public class Lshl : Opcode {
		public Lshl() : base(OpcodeByteValue.LSHL) { }
	}

	public class Lshr : Opcode {
		public Lshr() : base(OpcodeByteValue.LSHR) { }
	}

	public class Lstore : Opcode {
		public Lstore() : base(OpcodeByteValue.LSTORE) { }
	}

	public class Lstore_0 : Opcode {
		public Lstore_0() : base(OpcodeByteValue.LSTORE_0) { }
	}

	public class Lstore_1 : Opcode {
		public Lstore_1() : base(OpcodeByteValue.LSTORE_1) { }
	}

	public class Lstore_2 : Opcode {
		public Lstore_2() : base(OpcodeByteValue.LSTORE_2) { }
	}

	public class Lstore_3 : Opcode {
		public Lstore_3() : base(OpcodeByteValue.LSTORE_3) { }
	}

	public class Lsub : Opcode {
		public Lsub() : base(OpcodeByteValue.LSUB) { }
	}

	public class Lushr : Opcode {
		public Lushr() : base(OpcodeByteValue.LUSHR) { }
	}

	public class Lxor : Opcode {
		public Lxor() : base(OpcodeByteValue.LXOR) { }
	}

	public class Monitorenter : Opcode {
		public Monitorenter() : base(OpcodeByteValue.MONITORENTER) { }
	}

	public class Monitorexit : Opcode {
		public Monitorexit() : base(OpcodeByteValue.MONITOREXIT) { }
	}

	public class Multianewarray : Opcode {
		public Multianewarray() : base(OpcodeByteValue.MULTIANEWARRAY) { }
	}

	public class New : Opcode {
		public New() : base(OpcodeByteValue.NEW) { }
	}

	public class Newarray : Opcode {
		public Newarray() : base(OpcodeByteValue.NEWARRAY) { }
	}

	public class Nop : Opcode {
		public Nop() : base(OpcodeByteValue.NOP) { }
	}

	public class Pop : Opcode {
		public Pop() : base(OpcodeByteValue.POP) { }
	}

	public class Pop2 : Opcode {
		public Pop2() : base(OpcodeByteValue.POP2) { }
	}

	public class Putfield : Opcode {
		public Putfield() : base(OpcodeByteValue.PUTFIELD) { }
	}

	public class Putstatic : Opcode {
		public Putstatic() : base(OpcodeByteValue.PUTSTATIC) { }
	}

	public class Ret : Opcode {
		public Ret() : base(OpcodeByteValue.RET) { }
	}

	public class Return : Opcode {
		public Return() : base(OpcodeByteValue.RETURN) { }
	}

	public class Saload : Opcode {
		public Saload() : base(OpcodeByteValue.SALOAD) { }
	}

	public class Sastore : Opcode {
		public Sastore() : base(OpcodeByteValue.SASTORE) { }
	}

	public class Sipush : Opcode {
		public Sipush() : base(OpcodeByteValue.SIPUSH) { }
	}

	public class Swap : Opcode {
		public Swap() : base(OpcodeByteValue.SWAP) { }
	}

	public class Tableswitch : Opcode {
		public Tableswitch() : base(OpcodeByteValue.TABLESWITCH) { }

		/// <summary>
		/// Uses the same prefix layout as Lookupswitch, but the mnemonic stays on the prefix line,
		/// arguments from args[1] onward are printed, and the result has no trailing newline.
		/// </summary>
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			string spc = PC.ToString();
			string label = "        ";
			int i = 0;
			string opstring = this.OpcodeString;
			int size = this.Size;
			List<Argument> args = new List<Argument>(this.Arguments);
			Argument carg = null;
			Argument defarg = null;

			for(i = sb.Length ; i < 6 ; i++) {
				sb.Append(" ");
			}
			sb.Append(" ");
			if(this.Addressed) {
				sb.Append(spc);
				sb.Append(":");
			}

			if(this.Labels.Count > 0) {
				StringBuilder sb2 = new StringBuilder();
				for(int j = 0 ; j < this.Labels.Count ; j++) {
					if(j < Labels.Count - 1) {
						sb2.Append(this.Labels[j]);
						sb2.Append(":\n");
					}
					else {
						label = this.Labels[j] + ":";
					}
				}
				if(sb2.Length > 0)
					sb.Append(sb2.ToString());
			}

			sb.Append(label);
			for(i = sb.Length ; i < 16 ; i++) {
				sb.Append(" ");
			}
			sb.Append(" ");

			// args[0] is again held back and shown only on the final default line.
			if(size > 0) {
				defarg = args[0];
				sb.Append(opstring);
				for(i = 1 ; i < args.Count ; i++) {
					carg = args[i];
					sb.Append(" ");
					// Here the break goes before each jump target, after its leading space, so
					// each case starts a new line.
					if(carg.Type == ArgumentTypes.WIDE_LABEL) {
						sb.Append("\n");
					}
					sb.Append(carg.ToString());
				}
				// The break before default ends the last case line.
				sb.Append("\ndefault : ");
				sb.Append(defarg);
			}
			return sb.ToString();
		}
	}

	public class Wide : Opcode {
		public Wide() : base(OpcodeByteValue.WIDE) { }
	}

	/// <summary>
	/// Holds a type as rootType plus dimensions; Name is the only conversion between that pair and
	/// a descriptor string, and both Equals and GetHashCode go through Name.
	/// </summary>
	public class BCEClass {
		/// <summary>
		/// This root is used when no name is assigned; it stays unchanged if only Dimensions is
		/// set.
		/// </summary>
		private string rootType = "java.lang.Object";
		/// <summary>
		/// Set from the constructor argument's runtime type, so for every instance made by ForName
		/// it is System.String, not the named type.
		/// </summary>
		private System.Type netType = null;
		private int dimensions = 0;

		public static readonly BCEClass
			IntegerType,
			CharacterType,
			LongType,
			ShortType,
			ByteType,
			BooleanType,
			FloatType,
			DoubleType;
		/// <summary>
		/// primArrayTypes maps primitive names to one-letter descriptor codes, and
		/// reverseArrayTypes maps them back; only the Name accessors read them.
		/// </summary>
		private static Dictionary<string, string>
			primArrayTypes = null, reverseArrayTypes = null;

		/// <summary>
		/// The primitive instances are created before the tables exist. This works because their
		/// names contain no '[', so the Name setter never reads reverseArrayTypes for them.
		/// </summary>
		static BCEClass() {
			IntegerType = BCEClass.ForName("int");
			CharacterType = BCEClass.ForName("char");
			LongType = BCEClass.ForName("long");
			ShortType = BCEClass.ForName("short");
			ByteType = BCEClass.ForName("byte");
			BooleanType = BCEClass.ForName("boolean");
			FloatType = BCEClass.ForName("float");
			DoubleType = BCEClass.ForName("double");

			primArrayTypes = new Dictionary<string, string>();
			primArrayTypes["byte"] = "B";
			primArrayTypes["char"] = "C";
			primArrayTypes["double"] = "D";
			primArrayTypes["float"] = "F";
			primArrayTypes["int"] = "I";
			primArrayTypes["long"] = "J";
			primArrayTypes["short"] = "S";
			primArrayTypes["boolean"] = "Z";

			reverseArrayTypes = new Dictionary<string, string>();
			reverseArrayTypes["B"] = "byte";
			reverseArrayTypes["C"] = "char";
			reverseArrayTypes["D"] = "double";
			reverseArrayTypes["F"] = "float";
			reverseArrayTypes["I"] = "int";
			reverseArrayTypes["J"] = "long";
			reverseArrayTypes["S"] = "short";
			reverseArrayTypes["Z"] = "boolean";
		}

		/// <summary>
		/// Every call builds a new instance, so compare results with Equals rather than ==.
		/// </summary>
		public static BCEClass ForName(string cname) {
			return new BCEClass(cname);
		}

		/// <summary>
		/// Prints only the root type, so "int" and an int array of any dimension both give "class
		/// int".
		/// </summary>
		public override string ToString() {
			return "class " + this.rootType;
		}

		/// <summary>
		/// For any other object, the base reference comparison decides; two BCEClass instances are
		/// equal when their Name strings match, meaning the same root type and dimension count.
		/// </summary>
		public override bool Equals(object obj) {
			bool rvalue = base.Equals(obj);
			BCEClass c = null;
			if((obj != null) && (obj is BCEClass)) {
				c = (BCEClass)obj;
				rvalue = this.Name.Equals(c.Name);
			}
			return rvalue;
		}

		/// <summary>
		/// Hashes the same Name string that Equals compares, so equal instances hash alike.
		/// </summary>
		public override int GetHashCode() {
			return this.Name.GetHashCode();
		}

		public string RootType {
			get {
				return this.rootType;
			}
			set {
				this.rootType = value;
			}
		}

		public System.Type NetType {
			get {
				return this.netType;
			}
			set {
				this.netType = value;
			}
		}

		/// <summary>
		/// With no dimensions this returns rootType unchanged; otherwise it writes one '[' per
		/// dimension, then the primitive letter or 'L' + root + ';'. For example, root "int" with 2
		/// dimensions gives "[[I", and "java.lang.String" with 1 gives "[Ljava.lang.String;".
		/// </summary>
		public string Name {
			get {
				string name = this.rootType;
				StringBuilder sb = null;
				string widetype = null;

				if(primArrayTypes.ContainsKey(rootType)) {
					widetype = primArrayTypes[rootType];
				}
				else {
					widetype = null;
				}


				if(this.dimensions > 0) {
					sb = new StringBuilder();
					for(int i = 0 ; i < this.dimensions ; i++) {
						sb.Append("[");
					}

					if(widetype != null) {
						sb.Append(widetype);
					}
					else {
						sb.Append("L");
						sb.Append(this.rootType);
						sb.Append(";");
					}

					name = sb.ToString();
				}
				return name;
			}
			set {
				// The last '[' gives the dimension count: "[[I" has it at index 1, so there are 2
				// dimensions, and the character after the brackets, 'I', maps back to "int".
				int pos = value.LastIndexOf("[");
				char testChar = '\0';
				string primitiveName = null;
				string clippedName = null;

				// A name without '[' gives -1 + 1 = 0 and is stored whole as rootType without
				// checks.
				this.dimensions = pos + 1;
				if(dimensions > 0) {
					testChar = value[this.dimensions];
					if(reverseArrayTypes.ContainsKey(testChar.ToString())) {
						primitiveName = reverseArrayTypes[testChar.ToString()];
					}
					else {
						primitiveName = null;
					}

					if(primitiveName != null) {
						this.rootType = primitiveName;
						return;
					}

					// Object arrays need both the 'L' and the trailing ';': "[Ljava.lang.String;"
					// gives clippedName "java.lang.String;" and then rootType "java.lang.String".
					if((testChar == 'L')
						&& value.EndsWith(";")) {
						clippedName = value.Substring(this.dimensions + 1);
						this.rootType = clippedName.Substring(0, clippedName.Length - 1);
						return;
					}

					// Any other element code, such as "[Q" or an 'L' name without ';', throws
					// here; a name ending in '[' throws earlier, because value[dimensions] is past
					// the end.
					throw new ArgumentException("Invalid class name to assign: " + value);
				}
				else {
					this.rootType = value;
				}
			}
		}


		/// <summary>
		/// Setting this changes Name without touching rootType; for example, ForName("int") with
		/// Dimensions = 1 reads back as "[I".
		/// </summary>
		public int Dimensions {
			get {
				return this.dimensions;
			}
			set {
				this.dimensions = value;
			}
		}

		/// <summary>
		/// A string is parsed through the Name setter, so a descriptor string sets both rootType
		/// and dimensions; any other object supplies its .NET type's short Name as rootType, with
		/// zero dimensions.
		/// </summary>
		private BCEClass(object client) {
			if(client is string) {
				this.netType = client.GetType();
				this.Name = (string)client;
			}
			else {
				this.netType = client.GetType();
				this.rootType = this.netType.Name;
			}
		}
	}
}
