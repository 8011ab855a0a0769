/*
 * Models a JVM-style class name with an optional array depth, converting between a plain element
 * name such as "int" or "java.lang.String" and the bracketed form such as "[[I" or
 * "[Ljava.lang.String;". The Name setter parses either form into rootType and dimensions. The Name
 * getter rebuilds the bracketed form from them, using the primitive letter tables that the static
 * constructor fills. Equality and hashing both go through Name, so two instances with the same
 * name and depth compare equal.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public class Class
    {
        /// <summary>
        /// Element type name in dotted form; for arrays this holds only the element, and the depth
        /// is kept in dimensions.
        /// </summary>
        private string      rootType = "java.lang.Object";
        private Type        netType;
        /// <summary>
        /// Array depth, where 0 means not an array; the Name getter writes this many '['
        /// characters.
        /// </summary>
        private int         dimensions = 0;

        private static Dictionary<string, string> primArrayTypes   = null;
        private static Dictionary<string, string> reverseArrayTypes  = null;

        /// <summary>
        /// Static field initializers run before the static constructor body, so these calls happen
        /// while both dictionaries are still null. They work only because non-array names never
        /// reach the dictionaries in the Name setter.
        /// </summary>
        public static readonly Class  IntegerType   = ForName("int");
        public static readonly Class  CharacterType = ForName("char");
        public static readonly Class  LongType      = ForName("long");
        public static readonly Class  ShortType     = ForName("short");
        public static readonly Class  ByteType      = ForName("byte");
        public static readonly Class  BooleanType   = ForName("boolean");
        public static readonly Class  FloatType     = ForName("float");
        public static readonly Class  DoubleType    = ForName("double");

        static Class()
        {
           primArrayTypes = new Dictionary<string,string>();

           primArrayTypes["byte"]    = "B";
           primArrayTypes["char"]    = "C";
           primArrayTypes["double"]  = "D";
           primArrayTypes["float"]   = "F";
           primArrayTypes["int"]     = "I";
           primArrayTypes["long"]    = "J";
           primArrayTypes["short"]   = "S";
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

        public static Class ForName(string cname)
        {
            return new Class(cname);
        }

        public override string ToString()
        {
            return "class " + rootType;
        }

        public override bool Equals(object obj)
        {
            // A non-Class argument, including null, falls back to reference equality and so gives
            // false; a Class argument is compared by Name, which includes the array depth.
            bool flag = base.Equals(obj);
            Class c = null;

            if (obj != null && obj is Class)
            {
                c = (Class)obj;
                flag = Name.Equals(c.Name);
            }

            return flag;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        public string RootType { get { return rootType; } set { rootType = value; } }
        public Type NetType { get { return netType; } set { netType = value; } }

        public string Name
        {
            get
            {
                string name = rootType;
                StringBuilder buf = null;

                string primaltype = null;
               
                if (primArrayTypes.ContainsKey(rootType))
                    primaltype = primArrayTypes[rootType];
                else
                    primaltype = null;

                // Example: rootType "int" with dimensions 2 gives "[[I"; rootType
                // "java.lang.String" with dimensions 1 gives "[Ljava.lang.String;" with its dots
                // kept. Non-arrays return rootType unchanged.
                if (dimensions > 0)
                {
                   buf = new StringBuilder();

                   for (int cnt = 0; cnt < dimensions; cnt++)
                       buf.Append("[");

                   if (primaltype != null)
                   {
                       buf.Append(primaltype);
                   }
                   else
                   {
                       buf.Append("L");
                       buf.Append(rootType);
                       buf.Append(";");
                   }

                   name = buf.ToString();
                }

                return name;
            }
            
            set
            {
                int pos = value.LastIndexOf("[");
                char letter;
                string basearrtype = null;
                string trimname    = null;

                // Every character up to the last '[' counts as array depth, so "[[I" gives pos 1
                // and dimensions 2, and the type letter is then read at index dimensions.
                dimensions = pos + 1;

                if (dimensions > 0)
                {
                    letter = value[dimensions];

                    if (reverseArrayTypes.ContainsKey(letter.ToString()))
                        basearrtype = reverseArrayTypes[letter.ToString()];
                    else
                        basearrtype = null;

                    if (basearrtype != null)
                    {
                        rootType = basearrtype;
                        return;
                    }

                    // Class element: "[Ljava.lang.String;" skips the brackets and the 'L' and
                    // drops the final ';', leaving rootType "java.lang.String". Any other letter,
                    // such as 'X', throws ArgumentException.
                    if (letter == 'L' && value.EndsWith(";"))
                    {
                        trimname = value.Substring(dimensions + 1);
                        rootType = trimname.Substring(0, trimname.Length - 1);
                        return;
                    }
                    
                    throw new ArgumentException("Invalid class name to assign: " + value);
                    
                }
                else
                {
                    rootType = value;
                    return;
                }
            }
        }

        public int Dimensions { get { return dimensions; } set { dimensions = value; } }

        /// <summary>
        /// ForName passes its string argument here, so a non-null name sets netType to
        /// System.String and goes through the Name setter. Any other object uses its .NET type, and
        /// that type's short name becomes rootType.
        /// </summary>
        private Class(object client)
        {
            if (client is string)
            {
               netType = client.GetType();
               Name    = (string)client;
            }
            else
            {
               netType = client.GetType();
               rootType = netType.Name;
            }
        }
    }
}
