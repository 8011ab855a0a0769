using System;
using System.Collections.Generic;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass {
	/// <summary>
	/// Useful class utilities class, identifying numerous elements of language
	/// syntax for translations that can be applied by authors and parsers.  This module
	/// serves as a focus point for class model utilities.
	/// </summary>
	public class GlassUtils {
		/// <summary>
		/// Maps one-letter descriptor codes to type names, for example "I" to "int".
		/// </summary>
		private static Dictionary<string,string> typecodes;
		private static HashSet<string> primitives;
		private static Dictionary<byte, string> arrayTypes;
		/// <summary>
		/// Reverse of arrayTypes, used to find the newarray code from a type name.
		/// </summary>
		private static Dictionary<string, byte> inverseArrayTypes;

		/// <summary>
		/// Literal <c>0</c> unknown or variable type indicator value.
		/// </summary>
		public const byte BAD_TYPE = 0;

		/// <summary>
		/// Literal <c>4</c> boolean type indicator value.
		/// </summary>
		public const byte BOOLEAN_TYPE = 4;

		/// <summary>
		/// Literal <c>5</c> character array type indicator value.
		/// </summary>
		public const byte CHAR_TYPE = 5;

		/// <summary>
		/// Literal <c>6</c> float array type indicator value.
		/// </summary>
		public const byte FLOAT_TYPE = 6;

		/// <summary>
		/// Literal <c>7</c> double array type indicator value.
		/// </summary>
		public const byte DOUBLE_TYPE = 7;

		/// <summary>
		/// Literal <c>8</c> byte array type indicator value.
		/// </summary>
		public const byte BYTE_TYPE = 8;

		/// <summary>
		/// Literal <c>9</c> short array type indicator value.
		/// </summary>
		public const byte SHORT_TYPE = 9;

		/// <summary>
		/// Literal <c>10</c> integer array type indicator value.
		/// </summary>
		public const byte INT_TYPE = 10;

		/// <summary>
		/// Literal <c>11</c> long array type indicator value.
		/// </summary>
		public const byte LONG_TYPE = 11;

		static GlassUtils() {
			typecodes = new Dictionary<string,string>();
			primitives = new HashSet<string>();
			arrayTypes = new Dictionary<byte,string>();
			inverseArrayTypes = new Dictionary<string,byte>();

			// setup the type codes
			typecodes["B"]="byte";
			typecodes["C"]="char";
			typecodes["D"]="double";
			typecodes["F"]="float";
			typecodes["I"]="int";
			typecodes["J"]="long";
			typecodes["S"]="short";
			// "Z" maps to "boolean", the name the array tables use.
			typecodes["Z"]="boolean";
			typecodes["V"]="void";

			// setup the primitives
			primitives.Add("byte");
			primitives.Add("char");
			primitives.Add("double");
			primitives.Add("float");
			primitives.Add("int");
			primitives.Add("long");
			primitives.Add("short");
			primitives.Add("boolean");

			// setup the array codes
			arrayTypes[BYTE_TYPE]="byte";
			arrayTypes[CHAR_TYPE]="char";
			arrayTypes[DOUBLE_TYPE]="double";
			arrayTypes[FLOAT_TYPE]="float";
			arrayTypes[INT_TYPE]="int";
			arrayTypes[LONG_TYPE]="long";
			arrayTypes[SHORT_TYPE]="short";
			arrayTypes[BOOLEAN_TYPE]="boolean";

			inverseArrayTypes["boolean"]=BOOLEAN_TYPE;
			inverseArrayTypes["char"]=CHAR_TYPE;
			inverseArrayTypes["float"]=FLOAT_TYPE;
			inverseArrayTypes["double"]=DOUBLE_TYPE;
			inverseArrayTypes["byte"]=BYTE_TYPE;
			inverseArrayTypes["short"]=SHORT_TYPE;
			inverseArrayTypes["int"]=INT_TYPE;
			inverseArrayTypes["long"]=LONG_TYPE;
		}

		/// <summary>
		/// Mapping method to take in a mapped descriptor or a VM shortened typecode,
		/// and maps to a verification category for a stack map.
		/// </summary>
		public static VerificationCategory DetermineCategory(VariableModel vm) {
			return DetermineCategory(vm.Descripter);
		}
		
		/// <summary>
		/// Mapping method to take in a mapped descriptor or a VM shortened typecode,
		/// and maps to a verification category for a stack map.
		/// </summary>
		public static VerificationCategory DetermineCategory(BaseDescriptor desc) {
			VerificationCategory cat = VerificationCategory.NA;
			// An array of any element type is a reference.
			char typeCode = desc.Dimensions > 0 ? 'L' : desc.TypeCode;
			switch(typeCode) {
				case 'L':
					cat=VerificationCategory.Object;
					break;
				case 'B':
				case 'C':
				case 'I':
				case 'S':
				case 'Z':
					// Byte, char, int, short and boolean share the integer verification category.
					cat=VerificationCategory.Integer;
					break;
				case 'V':
					// A void code maps to Uninitialized rather than throwing.
					cat=VerificationCategory.Uninitialized;
					break;
				case 'J':
					cat=VerificationCategory.Long;
					break;
				case 'D':
					cat=VerificationCategory.Double;
					break;
				case 'F':
					cat=VerificationCategory.Float;
					break;
				default:
					// Any code outside the known set is rejected rather than given a default
					// category.
					throw new InvalidOperationException("Invalid variable type code found for added variable: " + typeCode);
			}
			return cat;
		}
		
		/// <summary>
		/// Searches the internal database for a given type by name and finds its
		/// controlling array type code.
		/// </summary>
		/// <param name="name">the name of the type to scan</param>
		/// <returns>a literal constant <c>U1</c> unsigned byte indicator for the
		/// new array opcode</returns>
		public static byte LookupArrayType(string name) {
			// Unknown names return BAD_TYPE (0), which is never a valid array code.
			byte type = BAD_TYPE;
			if(inverseArrayTypes.ContainsKey(name)) {
				type = inverseArrayTypes[name];
			}
			return type;
		}

		/// <summary>
		/// Retrieves the underlying tables associating array type codes with the classes
		/// they descibe.
		/// </summary>
		/// <returns>a dictionary object mapping codes to type names</returns>
		public static Dictionary<byte, string> GetArrayTypes() {
			// Returns the shared table itself, so changes made by a caller affect every later
			// lookup.
			return arrayTypes;
		}
		
		/// <summary>
		/// Retrieves the underlying tables associating array type codes with the classes
		/// they descibe.
		/// </summary>
		/// <returns>a dictionary object mapping type names to codes</returns>
		public static Dictionary<string, byte> GetInverseArrayTypes() {
			return inverseArrayTypes;
		}

		/// <summary>
		/// Converts an internalized class name '/' into a normalized class name
		/// by converting all '/' into '.'.
		/// </summary>
		/// <param name="jinternal">the jvm internal form</param>
		/// <returns>the author's normalized form</returns>
		public static String ExternalClassName(String jinternal) {
			StringBuilder sb=new StringBuilder(jinternal);
			for(int x=0;x<sb.Length;x++) {
				// Only '/' changes; '$' in nested names is kept, so "java/util/Map$Entry" becomes
				// "java.util.Map$Entry".
				if(sb[x]=='/') {
					sb[x]='.';
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts a normalized class name '.' into an internalized class name
		/// by converting all '.' into '/'.
		/// </summary>
		/// <param name="external">the author's normalized form</param>
		/// <returns>the jvm internal form</returns>
		public static String InternalClassName(String external) {
			StringBuilder sb=new StringBuilder(external);
			for(int x=0;x<sb.Length;x++) {
				if(sb[x]=='.') {
					sb[x]='/';
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts a fully specified class identifier for a type defined in this assembly,
		/// and reduces it to just a class name portion under namespacing.
		/// </summary>
		/// <param name="fullyQualifiedName">the fully qualified type associated to this assembly</param>
		/// <returns>pivot's type not in a namespace, namespace erasure</returns>
		public static string FindSimpleClassName(string fullyQualifiedName) {
			// With no '.', LastIndexOf returns -1 and the whole name is returned.
			int index=fullyQualifiedName.LastIndexOf(".");
			return fullyQualifiedName.Substring(index+1);
		}

		/// <summary>
		/// Determines whether or not the input type is a type for a primitive
		/// data type within the VM.
		/// </summary>
		/// <param name="typeName">a single token name representing a type name</param>
		/// <returns>true is it resolves to a primitive type id, otherwise false</returns>
		public static bool IsPrimitiveType(string typeName) {
			bool flag=false;
			if(primitives.Contains(typeName)) {
				flag=true;
			}
			return flag;
		}

		/// <summary>
		/// Converts a normalized class name '.' into an internalized class name
		/// by converting all '.' into '/'.
		/// </summary>
		/// <param name="className">the class name in normalized form</param>
		/// <returns>the class name in internalized JVM form</returns>
		public static string GetInternalClassName(string className) {
			StringBuilder sb=new StringBuilder();
			// A null name gives an empty string instead of throwing.
			if(className!=null) {
				sb.Append(className.Replace('.','/'));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts an internalized class name '/' into a normalized class name
		/// by converting all '/' into '.'.
		/// </summary>
		/// <param name="className">the class name in internalized form</param>
		/// <returns>the class name in normalized form</returns>
		public static string GetNormalClassName(string className) {
			StringBuilder sb=new StringBuilder();
			if(className!=null) {
				sb.Append(className.Replace('/', '.'));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Using a class descriptor find the class definition and return a properly
		/// constructed class object to the caller.
		/// </summary>
		/// <param name="descriptor"></param>
		/// <returns>a constructed class object from the input descriptor</returns>
		public static Class FindClassFromDescriptor(string descriptor) {
			Class clazz=null;
			// The dimension count is the index after the last '[', so "[[I" gives 2 and "I" gives
			// 0.
			int dimensions = descriptor.LastIndexOf("[")+1;
			string dkind = descriptor.Substring(dimensions);
			string tcode = dkind, kind = dkind.Substring(0,1), specClassName = null;
			if(kind.Equals("L")) {
				if(dkind.EndsWith(";")) {
					// For "Ljava/lang/String;" both the leading L and trailing ';' are removed,
					// giving "java/lang/String".
					tcode = dkind.Substring(1, dkind.Length-2);
				}
				else {
					tcode = dkind.Substring(1, dkind.Length-1);
				}
			}
			specClassName = GetNormalClassName(tcode);

			// if it has an 'L' prefix, it is a complete class, otherwise it can be handled by the typecodes
			if(kind.Equals("L")) {
				// create a class reference object
				clazz = Class.ForName(specClassName);
			}
			else {
				// use the typecode definition to provide the name of the class
				String name;
				// An unknown code leaves name null and Class.ForName receives null.
				typecodes.TryGetValue(kind, out name);
				clazz = Class.ForName(name);
			}
			
			// Dimensions are set on the returned object so array types reuse the element class.
			clazz.Dimensions = dimensions;
			return clazz;
		}

		/// <summary>
		/// Automatically builds method descriptor instance from a pair array of strings
		/// representing the instrinsic types in the input and return sections of the
		/// descriptor that should be translated.
		/// </summary>
		/// <param name="parenSection">the input section</param>
		/// <param name="rettype">the return section</param>
		/// <returns>a completely resolved method descriptor</returns>
		public static String GenMethodDescriptor(String parenSection, String rettype) {
			return DescriptorGenerator.DecodeMethod(parenSection, rettype);
		}

		/// <summary>
		/// Generates a descriptor from the input section of the method descriptor that
		/// forms the declarations of types within the input.
		/// </summary>
		/// <param name="completeTypeText">the text of the class descriptor</param>
		/// <returns>the machine form of the section redifined</returns>
		public static String GenDescriptor(String completeTypeText) {
			return DescriptorGenerator.Decode(completeTypeText);
		}

		/// <summary>
		/// Generates a descriptor from the input class type name and the dimensionality
		/// of the arrangement of the content.
		/// </summary>
		/// <example><c>GenerateDescriptor("[Ljava/lang/String;")=="[Ljava/lang/String;"</c>
		/// translates to a string descriptor that is expanded.</example>
		/// <param name="type">the class of the object that a descriptor is being generated for</param>
		/// <returns>the new descriptor for this object</returns>
		public static String GenDescriptor(Class type) {
			return DescriptorGenerator.Generate(type);
		}

		/// <summary>
		/// Generates a descriptor from the input class type name and the dimensionality
		/// of the arrangement of the content.
		/// </summary>
		/// <example><c>GenerateDescriptor("java/lang/String", 1)=="[Ljava/lang/String;"</c></example>
		/// <param name="type">the name of the java class</param>
		/// <param name="dim">the dimensionality of the object</param>
		/// <returns>the new descriptor for this object</returns>
		public static String GenDescriptor(String type, int dim) {
			String desc = null;

			// The conversion runs before the null check and returns an empty string for null, so
			// the check below still decides on the original argument.
			String intype = GetInternalClassName(type);
			if(type!=null) {
				desc=DescriptorGenerator.Decode(intype, dim);
			}
			else {
				throw new ArgumentException("Null type passed into GenDescriptor.");
			}
			return desc;
		}

		/// <summary>
		/// Performs a lookup on <c>arrayTypes</c> on the input code to determine the 
		/// structural array type name.
		/// </summary>
		/// <param name="arrayCode">the array type value</param>
		/// <returns>the structural array type name</returns>
		public static string FindArrayType(byte arrayCode) {
			string name = null;
			arrayTypes.TryGetValue(arrayCode, out name);
			return name;
		}

		/// <summary>
		/// Finds the named type from the input.
		/// </summary>
		/// <param name="descriptor">the descriptor, that will need to be translated</param>
		/// <returns>the translated array type</returns>
		public static String FindType(string descriptor) {
			string type = null;
			string specClassName = null;
			// Only the text after the last '[' names the element type, so "[[Ljava/lang/String;"
			// gives "java.lang.String".
			int bracketIndex = descriptor.LastIndexOf("[");
			if(bracketIndex!= -1) {
				type = descriptor.Substring(bracketIndex+1);
			}
			else {
				type = descriptor;
			}
			// The ';' is removed before the L check so object types come out without it.
			if(type.EndsWith(";")) {
				type = type.Substring(0, type.Length-1);
			}
			if(type.StartsWith("L")){
				specClassName = type.Substring(1).Replace('/', '.');
			}
			else {
				// Unknown codes leave the result null.
				typecodes.TryGetValue(type, out specClassName);
			}
			return specClassName;
		}

		/// <summary>
		/// Finds the code view identifying code locations they have provided in the method.
		/// </summary>
		/// <param name="mdescriptor">the input library logic</param>
		/// <returns>the source view of the logic</returns>
		public static String FindCodeView2(string mdescriptor) {
			string mdesc = mdescriptor;
			StringBuilder sb = new StringBuilder();
			List<MethodArgument>args = null;
			int xc = 0;
			int yc = 0;
			int dimensions = 0;

			// A descriptor ending in ')' has no return type, so "V" is added to make it parseable.
			if(mdescriptor.EndsWith(")")) {
				mdesc += "V";
			}

			MethodDescriptor mtype = new MethodDescriptor(mdesc);
			args = mtype.GetParameters();
			sb.Append("(");
			for(xc=0;xc < args.Count;xc++) {
				if(xc>0) {
					sb.Append(",");
				}
				// Each array argument is written as the element type followed by one "[]" per
				// dimension, for example "[[I" becomes "int[][]".
				sb.Append(FindType(args[xc].ToString()));
				dimensions = FindDimension(args[xc].ToString());
				for(yc=0;yc<dimensions;yc++) {
					sb.Append("[]");
				}
			}
			sb.Append(")");
			return sb.ToString();
		}

        public static String FindCodeView(string mdescriptor) {
			return FindSourceView(mdescriptor, false);
		}

        /// <summary>
        /// Finds the source view from the method descriptor listed here provided.  The source view
        /// provides an idea at a high level what the source logic within the method looks like 
        /// from source code evaluation.
        /// </summary>
        /// /// <param name="mdescriptor">descriptor</param>
        /// <param name="drawEllipsis">last class</param>
        /// <returns></returns>
        public static String FindSourceView(string mdescriptor, bool drawEllipsis) {
			string mdesc = mdescriptor;
			StringBuilder sb = new StringBuilder();
			List<MethodArgument>args = null;
			int xc = 0;
			int yc = 0;
			int dimensions = 0;
			bool isLast = false;

			if(mdescriptor.EndsWith(")")) {
				mdesc += "V";
			}

			MethodDescriptor mtype = new MethodDescriptor(mdesc);
			args = mtype.GetParameters();
			sb.Append("(");
			for(xc=0;xc < args.Count;xc++) {
				// isLast is only set on the last argument, so only that one can be drawn with an
				// ellipsis.
				if(xc==args.Count-1){
					isLast=true;
				}

				if(xc>0) { 
					// Each earlier argument's variable name is written before the separator,
					// giving "(int var1, String var2)".
					sb.Append(" var"); sb.Append(xc); 
					sb.Append(", ");
				}
				sb.Append(FindType(args[xc].ToString()));
				dimensions = FindDimension(args[xc].ToString());
				for(yc=0;yc<dimensions;yc++) {
					// With drawEllipsis, only the final dimension of the last argument becomes
					// "...", so "[[I" shows as "int[]...".
					if(isLast && drawEllipsis && yc==dimensions-1) {
						sb.Append("...");
					}
					else {
						sb.Append("[]");
					}
				}
				// A space follows array types so the variable name written next is kept apart from
				// the brackets.
				if(dimensions > 0) {
					sb.Append(" ");
				}
			}
			if(args.Count>0) {
				// The last argument's name is written after the loop, numbered by the argument
				// count.
				sb.Append(" var");
				sb.Append(args.Count);
			}
			sb.Append(")");
			return sb.ToString();
		}

		/// <summary>
		/// Finds the source view form from the field list here provided.  The source view provides an idea of
		/// what the a fields are in terms of source evaluation and frame of reference.
		/// </summary>
		/// <param name="descriptor">descriptor</param>
		/// <returns></returns>
		public static String FindFieldSourceView(string descriptor) {
			int dimensions = FindDimension(descriptor);
			string type = FindType(descriptor);
			StringBuilder sb = new StringBuilder();

			int xc = 0;
			sb.Append(type);
			for(xc=0;xc<dimensions;xc++) {
				sb.Append("[]");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Finds a type kind definition array dimensionality placements.
		/// </summary>
		/// <param name="descriptor">descriptor</param>
		/// <returns></returns>
		public static int FindDimension(string descriptor) {
			int xc=0;
			int dimensions = 0;
			// A null or empty descriptor has zero dimensions.
			if(descriptor!=null && descriptor.Length>0) {
				for(xc=0;xc<descriptor.Length;xc++) {
					// Only leading '[' characters count; a bracket later in the text is not
					// counted.
					if(descriptor[xc]!='[') {
						break;
					}
					dimensions++;
				}
			}
			return dimensions;
		}

        /// <summary>
        /// Adjusts a type to match with a type code based on appropriate reduction.
        /// </summary>
        /// <param name="descriptor">the descriptor</param>
        /// <param name="instruction">the instruction</param>
        /// <returns>the new descriptor</returns>
        public static string AdjustInstruction(string descriptor, string instruction) {
            //prepare
            char typecode = 'V';
            MethodArgument arg = new MethodArgument(descriptor);
            // Any array is a reference, so it uses the 'a' prefix whatever its element type.
            if (arg.Dimensions > 0) {
                typecode = 'L';
            }
            else {
                typecode = arg.TypeCode;
            }
            return AdjustInstruction(typecode, instruction);
        }

		/// <summary>
		/// Adjusts a type to match with a type code based on appropriate reduction.
		/// </summary>
		/// <param name="typecode">the descriptor</param>
		/// <param name="instruction">the instruction</param>
		/// <returns>the new descriptor</returns>
		public static string AdjustInstruction(char typecode, string instruction) {
			// Void and unknown codes add no prefix, so the instruction text is returned unchanged.
			string prefix = "";
			switch(typecode) {
				case 'L':
					prefix = "a";
					break;
				case 'B':
				case 'C':
				case 'I':
				case 'S':
				case 'Z':
					// Byte, char, short and boolean share the int prefix, so "load" becomes
					// "iload".
					prefix = "i";
					break;
				case 'V':
					prefix = "";
					break;
				case 'J':
					prefix = "l";
					break;
				case 'D':
					prefix = "d";
					break;
				case 'F':
					prefix = "f";
					break;
			}
			StringBuilder sb = new StringBuilder(prefix);
			sb.Append(instruction);
			return sb.ToString();
		}
		
		/// <summary>
		/// Adjusts a type code to match with a type code based on appropriate reduction.
		/// </summary>
		/// <param name="descriptor">the descriptor</param>
		/// <returns>the new descriptor</returns>
		public static char InstructionSelector(string descriptor) {
			char typecode = 'V';
			MethodArgument arg = new MethodArgument(descriptor);
			if(arg.Dimensions>0) {
				typecode='L';
			}
			else {
				typecode = arg.TypeCode;
			}
			return InstructionSelector(typecode);
		}

		/// <summary>
		/// Adjusts a type code to match with an instruction base prefix.
		/// </summary>
		/// <param name="typecode">the typecode</param>
		/// <returns>the new descriptor</returns>
		public static char InstructionSelector(char typecode) {
			// '\0' is returned for void and for any unknown code.
			char selected = '\0';
			switch(typecode) {
				case 'L':
					selected = 'a';
					break;
				case 'B':
				case 'C':
				case 'I':
				case 'S':
				case 'Z':
					selected = 'i';
					break;
				case 'V':
					selected = '\0';
					break;
				case 'J':
					selected = 'l';
					break;
				case 'D':
					selected = 'd';
					break;
				case 'F':
					selected = 'f';
					break;
			}
			return selected;
		}

        /// <summary>
        /// Performs substring just like in Java, where the endIndex is exclusive
        /// </summary>
        /// <param name="input">the text</param>
        /// <param name="startIndex">the inclusive start</param>
        /// <param name="endIndex">the exclusive ending</param>
        /// <returns>the substring of this being requested</returns>
        public static string Substring(string input, int startIndex, int endIndex) {
            // The end is exclusive, so Substring("abcdef", 1, 3) returns "bc".
            return input.Substring(startIndex, endIndex - startIndex);
        }
    }
}
