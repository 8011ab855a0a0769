/*
 * Builds JVM type and method descriptors from Java-style source names and from .NET values. Text
 * names flow through Decode: the one-argument overload strips brackets and spaces, counts '[' as
 * array depth and turns dots into slashes. The two-argument overload then maps primitive names
 * through the parallel names and codes arrays, or wraps any other name as "L...;". Generate works
 * from a Class or a runtime value instead, and reuses typemap for primitive names.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public class DescriptorGenerator
    {
        private static string[] names;
        private static string[] codes;
        private static Dictionary<string, string> typemap;

        static DescriptorGenerator()
        {
            // names and codes are parallel arrays and must keep the same length and order; "bool"
            // and "boolean" both map to "Z".
            names = new string[] { "byte", "char", "double", "float", "int", "long", "short", "boolean", "bool", "void" };
            codes = new string[] { "B", "C", "D", "F", "I", "J", "S", "Z", "Z", "V" };

            typemap = new Dictionary<string,string>();
            for (int cnt = 0; cnt < names.Length; cnt++)
            {
              typemap[names[cnt]] = codes[cnt];
            }
        }

        /// <summary>
        /// Takes an end index rather than a length, and the end index is exclusive.
        /// </summary>
        private static string Substring(string input, int startIndex, int endIndex)
        {
            return input.Substring(startIndex, endIndex - startIndex);
        }

        public static string DecodeMethod(string section)
        {
            return DecodeMethod(section, "void");
        }

        /// <summary>
        /// Example: "(int, java.lang.String[])" with "void" splits into "int" and "
        /// java.lang.String[]" and yields "(I[Ljava/lang/String;)V". Blank pieces are skipped, so
        /// "()" gives "()V".
        /// </summary>
        public static string DecodeMethod(string section, string rettype)
        {
            var start = 0;
            var end = section.Length;

            if (section.EndsWith(")"))
                end--;

            if (section.StartsWith("("))
                start++;

            return Decode(Substring(section, start, end).Split(','), rettype);
        }

        public static string Decode(string[] args, string rettype)
        {
            StringBuilder buf = new StringBuilder();

            buf.Append("(");
            for (int cnt = 0; cnt < args.Length; cnt++)
            {
                if (args[cnt].Trim().Length != 0)
                {
                    buf.Append(Decode(args[cnt]));
                }
            }
            buf.Append(")");

            buf.Append(Decode(rettype));

            return buf.ToString();
        }

        public static string Decode(string simple)
        {
            int     darray = 0;
            char        code;
            StringBuilder buf = new StringBuilder();

            // Brackets may appear anywhere and each '[' adds one dimension, so "int[][]" becomes
            // "int" with depth 2, which gives "[[I".
            for (int cnt = 0; cnt < simple.Length; cnt++)
            {
                code = simple[cnt];
                
                if (code == '[')
                    darray++;
                
                switch (code)
                {
                case '[' : continue;
                case ']' : continue;
                case ' ' : continue;
                case '.' : buf.Append('/'); continue;
                }

                buf.Append(code);
            }

            return Decode(buf.ToString(), darray);
        }

        /// <summary>
        /// Does no dot-to-slash conversion itself, so a direct call with "java.lang.String" yields
        /// "Ljava.lang.String;".
        /// </summary>
        public static string Decode(string basetype, int dimensions)
        {
            int i = 0;
            string code = null;
            StringBuilder buf = new StringBuilder();

            for (i = 0; i < names.Length; i++)
            {
                if (names[i].Equals(basetype))
                {
                    code = codes[i];
                    break;
                }
            }

            if (code == null)
            {
                code = "L" + basetype.ToString() + ";";
            }

            for (i = 0; i < dimensions; i++)
            {
                buf.Append("[");
            }

            buf.Append(code);

            return buf.ToString();
        }

        public static string Generate(object obj)
        {
            string clazz = null;

            if (obj == null)
                return Generate(Class.ForName("java.lang.Object"));
            
            // Uses the short .NET type name without its namespace, and only System.String is
            // mapped to a Java name; a StringBuilder, for example, gives "LStringBuilder;". A null
            // value is described as java.lang.Object.
            clazz = obj.GetType().Name;

            if (obj.GetType().FullName.Equals("System.String"))
               clazz = "java.lang.String";

            return Generate(Class.ForName(clazz));
        }

        public static string Generate(Class type)
        {
            StringBuilder buf = new StringBuilder();

            var finalname = new StringBuilder(type.Name);

            string final = null;

            // Primitive names, including "void" and "bool", return their single letter here,
            // before any array or class handling.
            if (typemap.ContainsKey(type.Name))
                final = typemap[type.Name];
            else
                final = null;

            if (final != null)
                return final;


            // Names already in bracketed form, as Class.Name produces for arrays, are only
            // converted to slashes; for example, "[Ljava.lang.String;" becomes
            // "[Ljava/lang/String;".
            if (finalname[0] == '[')
            {
                for (int cnt = 0; cnt < finalname.Length; cnt++)
                {
                   if (finalname[cnt] == '.')
                   {
                      finalname[cnt] = '/';
                   }
                }

                return finalname.ToString();
            }
 
            buf.Append("L");
            for (int cnt = 0; cnt < finalname.Length; cnt++)
            {
                if (finalname[cnt] == '.')
                {
                    finalname[cnt] = '/';
                }
            }
            buf.Append(finalname);
            buf.Append(";");

            return buf.ToString();
        }

        /// <summary>
        /// These overloads ignore the value and return the code for its static type; ushort shares
        /// "S" with short.
        /// </summary>
        public static string Generate(byte input)
        {
            return "B";
        }

        public static string Generate(char input)
        {
            return "C";
        }

        public static string Generate(double input)
        {
            return "D";
        }

        public static string Generate(float input)
        {
            return "F";
        }

        public static string Generate(int input)
        {
            return "I";
        }

        public static string Generate(long input)
        {
            return "J";
        }

        public static string Generate(ushort input)
        {
            return "S";
        }

        public static string Generate(short input)
        {
            return "S";
        }

        public static string Generate(bool input)
        {
            return "Z";
        }
    }
}
