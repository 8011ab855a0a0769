/*
 * Static helpers that translate between JVM descriptor or internal-name text and Java source-style
 * text. The static constructor fills four lookup tables once: descriptor letter to primitive name,
 * the set of primitive names, and the newarray type codes in both directions. FindType and
 * FindDimension each read one half of a descriptor, the element type and the count of leading
 * brackets, and FindFieldCodeView, FindCodeView and FindCodeView2 join them into readable
 * signatures. AdjustInstruction and InstructionSelector map a type code to a typed opcode prefix,
 * and the GenDescriptor overloads hand off to DescriptorUtilities.
 */
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public class BCEUtils
    {
        /// <summary>
        /// Keyed by single descriptor letters; it also maps "V" to "void", which the primitives set
        /// leaves out, so FindType("V") gives "void" while IsPrimitiveType("void") is false.
        /// </summary>
        private static Dictionary<String, String> typecodes = new Dictionary<String, String>();
        private static HashSet<String> primitives = new HashSet<String>();

        /// <summary>
        /// Keyed by the newarray type code; inverseArrayTypes holds the same eight pairs reversed.
        /// The getters hand out these same instances, so a caller that edits one changes every
        /// later lookup.
        /// </summary>
        private static Dictionary<Byte, String> arrayTypes = new Dictionary<Byte, String>();
        private static Dictionary<String, Byte> inverseArrayTypes = new Dictionary<String, Byte>();

        /// <summary>
        /// Returned by LookupArrayType for a name with no array code; neither array table has an
        /// entry for it.
        /// </summary>
        public const byte BAD_TYPE = 0x0;

        /// <summary>
        /// Codes 4 to 11 are the element-type operand values of the newarray instruction, and both
        /// array tables are built from them.
        /// </summary>
        public const byte BOOLEAN_TYPE = 0x04;
        public const byte CHAR_TYPE = 0x05;
        public const byte FLOAT_TYPE = 0x06;
        public const byte DOUBLE_TYPE = 0x07;
        public const byte BYTE_TYPE = 0x08;
        public const byte SHORT_TYPE = 0x09;
        public const byte INT_TYPE = 0x0a;
        public const byte LONG_TYPE = 0x0b;

        /// <summary>
        /// A float or double NaN as Java writes its constants (the text "NaN" keeps no sign, and
        /// .NET parses it with the sign bit set); any other value is returned as it is.
        /// </summary>
        public static object JavaNaN(object value)
        {
            if (value is double d && double.IsNaN(d)) return BitConverter.Int64BitsToDouble(0x7ff8000000000000L);
            if (value is float f && float.IsNaN(f)) return BitConverter.Int32BitsToSingle(0x7fc00000);
            return value;
        }

        /// <summary>
        /// Runs once before the first use of any member, so every lookup below sees filled tables.
        /// </summary>
        static BCEUtils()
        {
            #region JVM primitive type setup
            typecodes["B"] = "byte";
            typecodes["C"] = "char";
            typecodes["D"] = "double";
            typecodes["F"] = "float";
            typecodes["I"] = "int";
            typecodes["J"] = "long";
            typecodes["S"] = "short";
            typecodes["Z"] = "boolean";
            typecodes["V"] = "void";

            primitives.Add("byte");
            primitives.Add("char");
            primitives.Add("double");
            primitives.Add("float");
            primitives.Add("int");
            primitives.Add("long");
            primitives.Add("short");
            primitives.Add("boolean");

            //The types we allow as array suffixes
            arrayTypes[BYTE_TYPE] = "byte";
            arrayTypes[CHAR_TYPE] = "char";
            arrayTypes[DOUBLE_TYPE] = "double";
            arrayTypes[FLOAT_TYPE] = "float";
            arrayTypes[INT_TYPE] = "int";
            arrayTypes[LONG_TYPE] = "long";
            arrayTypes[SHORT_TYPE] = "short";
            arrayTypes[BOOLEAN_TYPE] = "boolean";

            inverseArrayTypes["boolean"] = BOOLEAN_TYPE;
            inverseArrayTypes["char"] = CHAR_TYPE;
            inverseArrayTypes["float"] = FLOAT_TYPE;
            inverseArrayTypes["double"] = DOUBLE_TYPE;
            inverseArrayTypes["byte"] = BYTE_TYPE;
            inverseArrayTypes["short"] = SHORT_TYPE;
            inverseArrayTypes["int"] = INT_TYPE;
            inverseArrayTypes["long"] = LONG_TYPE;
            #endregion
        }

        /// <summary>
        /// Exact, case-sensitive match on the primitive name: "int" gives INT_TYPE (0x0a), while
        /// "Int", "void" or a class name give BAD_TYPE.
        /// </summary>
        public static byte LookupArrayType(string name)
        {
            byte arrayType = BAD_TYPE;

            if (inverseArrayTypes.ContainsKey(name))
            {
                arrayType = inverseArrayTypes[name];
            }

            return arrayType;
        }

        public static Dictionary<Byte, String> GetArrayTypes()
        {
            return arrayTypes;
        }

        public static Dictionary<String, Byte> GetInverseArrayTypes()
        {
            return inverseArrayTypes;
        }

        /// <summary>
        /// Same slash-to-dot mapping as GetNormalClassName, done one character at a time:
        /// "java/util/Map$Entry" becomes "java.util.Map$Entry", with '$' left alone.
        /// </summary>
        public static String ExternalClassName(String jinternal)
        {
            // converts invariant jvm class name to java class name
            StringBuilder jexternal = new StringBuilder(jinternal);

            int chi = 0;

            for (chi = 0; chi < jexternal.Length; chi++)
            {
                if (jexternal[chi] == '/')
                {
                    jexternal[chi] = '.';
                }
            }

            return jexternal.ToString();
        }

        /// <summary>
        /// Inverse of ExternalClassName; GetInternalClassName gives the same result but turns null
        /// into an empty string.
        /// </summary>
        public static String InternalClassName(String external)
        {
            // converts java class name to invariant jvm class name
            StringBuilder jinternal = new StringBuilder(external);

            int chi = 0;

            for (chi = 0; chi < jinternal.Length; chi++)
            {
                if (jinternal[chi] == '.')
                {
                    jinternal[chi] = '/';
                }
            }

            return jinternal.ToString();
        }

        /// <summary>
        /// Keeps the text after the last dot; with no dot LastIndexOf gives -1 and Substring(0)
        /// returns the whole name, so "java.util.List" gives "List" and "int" stays "int".
        /// </summary>
        public static string FindSimpleClassName(string fullyQualifiedName)
        {
            int start = fullyQualifiedName.LastIndexOf(".");


            return fullyQualifiedName.Substring(start + 1);
        }

        /// <summary>
        /// Expects the spelled-out Java name, not a descriptor letter: "long" is true, "J" and
        /// "void" are false.
        /// </summary>
        public static Boolean IsPrimitiveType(String typeName)
        {
            bool flag = false;

            if (primitives.Contains(typeName))
            {
                flag = true;
            }

            //
            // returns true is string names
            // a primitive java type
            //
            return flag;
        }

        /// <summary>
        /// Null gives an empty string rather than null.
        /// </summary>
        public static string GetInternalClassName(string className)
        {
            StringBuilder newName = new StringBuilder();

            if (className != null)
            {
                newName.Append(className.Replace('.', '/'));
            }

            return newName.ToString();
        }

        public static string GetNormalClassName(string className)
        {
            StringBuilder newName = new StringBuilder();

            if (className != null)
            {
                newName.Append(className.Replace('/', '.'));
            }

            return newName.ToString();
        }

        /// <summary>
        /// Builds a BCEClass from a field descriptor, taking the element type after the last '['
        /// and storing the bracket count as Dimensions. For "[[Ljava/lang/String;" the last '[' is
        /// at 1, so startIndex is 2, the class part is "java/lang/String", the name
        /// "java.lang.String" and Dimensions 2; for "[I" startIndex is 1 and 'I' maps to "int". A
        /// descriptor with no '[' gets startIndex 0 and Dimensions 0.
        /// </summary>
        public static BCEClass FindClassFromDescriptor(String descriptor)
        {
            BCEClass mine = null;
            int startIndex = descriptor.LastIndexOf("[")+1;
            String subDescriptor = descriptor.Substring(startIndex);

            String cpart = subDescriptor;
            // The first character picks the branch; an empty descriptor leaves subDescriptor empty
            // and this one-character Substring throws ArgumentOutOfRangeException.
            String scut = subDescriptor.Substring(0, 1);
            String name = null;

            if (scut.Equals("L"))
            {
                // Drops the leading 'L' and, when present, the trailing ';', so
                // "Ljava/lang/Object;" and "Ljava/lang/Object" both give "java/lang/Object".
                if (subDescriptor.EndsWith(";"))
                {
                    cpart = subDescriptor.Substring(1, subDescriptor.Length - 2);
                }
                else
                {
                    cpart = subDescriptor.Substring(1, subDescriptor.Length - 1);
                }
            }

            name = BCEUtils.GetNormalClassName(cpart);

            //first character holds the descriptor for primitives
            if (scut.Equals("L"))
            {
                mine = BCEClass.ForName(name);
            }
            else
            {
                // For a primitive letter the name comes from typecodes, e.g. 'J' gives "long"; a
                // letter missing from the table leaves result null.
                string result;
                typecodes.TryGetValue(scut, out result);

                mine = BCEClass.ForName(result);
            }

            // In a well-formed descriptor every '[' comes first, so startIndex equals the number
            // of array dimensions.
            mine.Dimensions = startIndex;
            return mine;
        }

        public static String GenMethodDescriptor(String parenSection, String rettype)
        {
            return DescriptorUtilities.DecodeMethod(parenSection, rettype);
        }

        public static String GenDescriptor(String completeTypeText)
        {
            return DescriptorUtilities.Decode(completeTypeText);
        }

        public static String GenDescriptor(BCEClass type)
        {
            return DescriptorUtilities.Generate(type);
        }

        /// <summary>
        /// GetInternalClassName turns null into an empty string, so a null type passes the
        /// conversion and reaches the ArgumentException below; otherwise dots become slashes before
        /// Decode adds the dimensions.
        /// </summary>
        public static String GenDescriptor(String type, int dim)
        {
            String descriptor = null;
            String sub = BCEUtils.GetInternalClassName(type);

            if (type != null)
            {
                descriptor = DescriptorUtilities.Decode(sub, dim);
            }
            else
            {
                throw new ArgumentException("Null type passed into GenDescriptor.");
            }

            return descriptor;
        }

        public static String FindArrayType(byte arrayCode)
        {
            //
            // returns the array class member (as a string) 
            // which corresponds to the newarray operand
            //
            String memberValue = null;
            // TryGetValue leaves memberValue null for a code not in the table: 0x0a gives "int",
            // 0x03 gives null.
            arrayTypes.TryGetValue(arrayCode, out memberValue);

            return memberValue;
        }

        public static String FindType(String descriptor)
        {
            // 
            // passed a descriptor, returns the type it represents
            // for arrays, returns the element type
            //
            String output = null;
            String tmp = null;

            // Works on the element type, everything after the last '[' with any trailing ';' cut
            // off: "[[Ljava/util/List;" gives "java.util.List", "J" gives "long", "[I" gives
            // "int". Text that neither starts with 'L' nor is a known letter gives null.
            int lastBracket = descriptor.LastIndexOf("[");

            if (lastBracket != -1)
            {
                output = descriptor.Substring(lastBracket + 1);
            }
            else
            {
                output = descriptor;
            }

            if (output.EndsWith(";"))
            {
                output = output.Substring(0, output.Length - 1);
            }

            // The 'L' test comes after the ';' is removed, so the class name is everything after
            // the first character.
            if (output.StartsWith("L"))
            {
                tmp = output.Substring(1).Replace('/', '.');
            }
            else
            {
                typecodes.TryGetValue(output, out tmp);
            }

            return tmp;
        }

        //
        // this method is a convenience for when we need to know
        // the argument types of a method
        //
        public static String FindCodeView2(String mdescriptor)
        {
            // Renders only the parameter list as comma-separated type names with no spaces or
            // variable names. Each parameter's text goes through FindType and FindDimension as a
            // descriptor, so parameters "I" and "[Ljava/lang/String;" give
            // "(int,java.lang.String[])"; no parameters give "()".
            String input = mdescriptor;
            StringBuilder retv = new StringBuilder();
            List<ClassFileMethodArgument> margs = null;
            int index = 0;
            int dimension = 0;
            int typeDim = 0;

            // A parameter-only descriptor such as "(IJ)" gets a 'V' return added so
            // ClassFileMethodDescriptor receives a complete method descriptor.
            if (mdescriptor.EndsWith(")"))
            {
                input += "V";
            }

            ClassFileMethodDescriptor mdesc = new ClassFileMethodDescriptor(input);
            margs = mdesc.GetParameters();

            retv.Append("(");

            for (index = 0; index < margs.Count; index++)
            {
                if (index > 0)
                {
                    retv.Append(",");
                }

                retv.Append(BCEUtils.FindType(margs[index].ToString()));
                typeDim = BCEUtils.FindDimension(margs[index].ToString());

                for (dimension = 0; dimension < typeDim; dimension++)
                {
                    retv.Append("[]");
                }
            }

            retv.Append(")");

            return retv.ToString();
        }

        public static String FindCodeView(String mdescriptor)
        {
            return FindCodeView(mdescriptor, false);
        }

        /// <summary>
        /// Like FindCodeView2 but names parameters var1, var2 and so on, and with drawEllipsis
        /// turns the last bracket pair of the final parameter into "...". Each name is written just
        /// before the next parameter's type, the last one after the loop. For "I" and
        /// "[Ljava/lang/String;" with drawEllipsis set the output is "(int var1,
        /// java.lang.String...  var2)", since an array type is followed by a space and then "
        /// var2".
        /// </summary>
        public static String FindCodeView(String mdescriptor, Boolean drawEllipsis)
        {
            String input = mdescriptor;
            StringBuilder retv = new StringBuilder();
            List<ClassFileMethodArgument> margs = null;
            int index = 0;
            int dimension = 0;
            int typeDim = 0;
            bool lastFlag = false;

            if (mdescriptor.EndsWith(")"))
            {
                input += "V";
            }

            ClassFileMethodDescriptor mdesc = new ClassFileMethodDescriptor(input);
            margs = mdesc.GetParameters();

            retv.Append("(");

            for (index = 0; index < margs.Count; index++)
            {
                // lastFlag marks the final parameter, the only one that can be drawn with an
                // ellipsis.
                if (index == margs.Count - 1)
                {
                    lastFlag = true;
                }

                if (index > 0)
                {
                    retv.Append(" var");
                    retv.Append(index);
                    retv.Append(", ");
                }

                retv.Append(BCEUtils.FindType(margs[index].ToString()));
                typeDim = BCEUtils.FindDimension(margs[index].ToString());

                for (dimension = 0; dimension < typeDim; dimension++)
                {
                    // need to draw the ellipsis?
                    if (lastFlag && drawEllipsis)
                    {
                        // last arg of an ellipsis method draws ... instead of []
                        if (dimension == (typeDim - 1))
                        {
                            // Only the innermost pair is replaced: "[[I" as the final parameter
                            // gives "int[]...".
                            retv.Append("...");
                            continue;
                        }
                    }

                    retv.Append("[]");
                }

                if (typeDim > 0)
                {
                    retv.Append(" ");
                }
            }

            // Names the final parameter; with no parameters the result is just "()".
            if (margs.Count > 0)
            {
                retv.Append(" var");
                retv.Append(margs.Count);
            }

            retv.Append(")");

            return retv.ToString();
        }

        /// <summary>
        /// Joins the element type and the bracket count: "[[J" gives "long[][]",
        /// "Ljava/lang/String;" gives "java.lang.String".
        /// </summary>
        public static String FindFieldCodeView(String descriptor)
        {
            int dimension = BCEUtils.FindDimension(descriptor);
            String type = BCEUtils.FindType(descriptor);
            StringBuilder retv = new StringBuilder();
            int index = 0;

            retv.Append(type);

            for (index = 0; index < dimension; index++)
            {
                retv.Append("[]");
            }

            return retv.ToString();
        }

        /// <summary>
        /// Counts only leading '[' characters and stops at the first other one; null or empty gives
        /// 0, "[[I" gives 2.
        /// </summary>
        public static int FindDimension(String descriptor)
        {
            int leng = 0;
            int retv = 0;

            if (descriptor != null)
            {
                if (descriptor.Length > 0)
                {
                    for (leng = 0; leng < descriptor.Length; leng++)
                    {
                        if (descriptor[leng] != '[')
                        {
                            break;
                        }
                        else
                        {
                            retv++;
                        }
                    }
                }
            }

            return retv;
        }

        /// <summary>
        /// Prefixes an instruction stem with the letter for the descriptor's type; any array counts
        /// as a reference, so "[I" with "load" gives "aload" while "J" gives "lload".
        /// </summary>
        public static String AdjustInstruction(String descriptor, String instruction)
        {
            char firstPart = 'V';

            ClassFileMethodArgument cmarg = new ClassFileMethodArgument(descriptor);

            if (cmarg.Dimensions > 0)
            {
                firstPart = 'L';
            }
            else
            {
                firstPart = cmarg.TypeCode;
            }

            return BCEUtils.AdjustInstruction(firstPart, instruction);
        }

        /// <summary>
        /// B, C, I, S and Z all use the int form "i"; 'V' and any unlisted code leave the stem
        /// unchanged, so ('V', "return") gives "return" and ('D', "return") gives "dreturn".
        /// </summary>
        public static String AdjustInstruction(char typecode, String instruction)
        {
            String temp = "";

            switch (typecode)
            {
                case 'L':
                    temp = "a";
                    break;
                case 'B':
                    temp = "i";
                    break;
                case 'C':
                    temp = "i";
                    break;
                case 'I':
                    temp = "i";
                    break;
                case 'S':
                    temp = "i";
                    break;
                case 'Z':
                    temp = "i";
                    break;
                case 'V':
                    temp = "";
                    break;
                case 'J':
                    temp = "l";
                    break;
                case 'D':
                    temp = "d";
                    break;
                case 'F':
                    temp = "f";
                    break;
            }

            StringBuilder selector = new StringBuilder(temp);
            selector.Append(instruction);

            return selector.ToString();
        }

        /// <summary>
        /// Returns only the prefix letter, with the same array-as-reference rule as
        /// AdjustInstruction.
        /// </summary>
        public static char InstructionSelector(String descriptor)
        {
            char firstPart = 'V';

            ClassFileMethodArgument cmarg = new ClassFileMethodArgument(descriptor);

            if (cmarg.Dimensions > 0)
            {
                firstPart = 'L';
            }
            else
            {
                firstPart = cmarg.TypeCode;
            }

            return BCEUtils.InstructionSelector(firstPart);
        }

        /// <summary>
        /// Same mapping as AdjustInstruction as a single char; 'V' and unlisted codes give '\0'.
        /// </summary>
        public static char InstructionSelector(char typecode)
        {
            char temp = '\0';

            switch (typecode)
            {
                case 'L':
                    temp = 'a';
                    break;
                case 'B':
                    temp = 'i';
                    break;
                case 'C':
                    temp = 'i';
                    break;
                case 'I':
                    temp = 'i';
                    break;
                case 'S':
                    temp = 'i';
                    break;
                case 'Z':
                    temp = 'i';
                    break;
                case 'V':
                    temp = '\0';
                    break;
                case 'J':
                    temp = 'l';
                    break;
                case 'D':
                    temp = 'd';
                    break;
                case 'F':
                    temp = 'f';
                    break;
            }

            return temp;
        }

        /// <summary>
        /// Takes an end index instead of a length, end exclusive: ("abcdef", 1, 4) gives "bcd".
        /// </summary>
        public static String Substring(String input, int startIndex, int endIndex)
        {
            return input.Substring(startIndex, endIndex - startIndex);
        }
    }
}
