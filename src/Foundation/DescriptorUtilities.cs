/*
 * Turns Java-style type names and comma-separated parameter lists into JVM descriptor strings.
 * DecodeMethod strips the outer parentheses and splits on commas, then passes each piece to
 * Decode(String). Decode(String) counts brackets, drops spaces and turns dots into slashes, and
 * Decode(String, int) then picks a one-letter code or wraps the name in L...;. The Generate
 * overloads build descriptors from runtime values or BCEClass names, sharing the same names/codes
 * tables through typemap.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
public class DescriptorUtilities
{
    /// <summary>
    /// Parallel to codes: names[i] maps to codes[i], so both arrays must keep the same length and
    /// order; boolean and bool both give Z.
    /// </summary>
    private static string[] names = new string[]{"byte", "char", "double", "float", "int", "long", "short", "boolean", "bool", "void"};
    
    private static string[] codes = new string[]{"B", "C", "D", "F", "I", "J", "S", "Z", "Z", "V"};
    
    /// <summary>
    /// Filled once by the static constructor from names and codes; Generate(BCEClass) looks names
    /// up here, while Decode(String, int) scans the arrays directly.
    /// </summary>
    private static Dictionary<string, string> typemap = new Dictionary<string, string>();

    static DescriptorUtilities()
    {
        for (int i = 0; i < names.Length; i++)
        {
            typemap[names[i]] = codes[i];
        }        
    }

    public static String DecodeMethod(String section)
    {
        return DecodeMethod(section, "void");
    }

    /// <summary>
    /// Example: "(int, java.lang.String[])" with rettype "void" loses one leading "(" and one
    /// trailing ")", splits into "int" and " java.lang.String[]", and yields
    /// "(I[Ljava/lang/String;)V".
    /// </summary>
    public static String DecodeMethod(String section, String rettype)
    {
        int start = 0;
        int end = section.Length;
        if (section.EndsWith(")")) 
        {
            end--;            
        }
        if (section.StartsWith("(")) 
        {
            start++;
        }
        return Decode(BCEUtils.Substring(section, start, end).Split(','), rettype);
    }

    public static String Decode(String[] args, String rettype)
    {
        StringBuilder sb = new StringBuilder();

        sb.Append("(");

        // Blank pieces are skipped, so "()" gives "()" followed by the return code, and a trailing
        // comma adds nothing.
        for (int i = 0; i < args.Length; i++) 
        {
            if (args[i].Trim().Length == 0) 
            {
                // Ignore the arg
            } 
            else 
            {
                sb.Append(Decode(args[i]));
            }
        }

        sb.Append(")");

        sb.Append(Decode(rettype));

        return sb.ToString();
    }

    /// <summary>
    /// Brackets are counted wherever they appear, not paired: "int[]" and "int[" both give one
    /// dimension and so "[I".
    /// </summary>
    public static String Decode(String simple)
    {
        int dimensions = 0;

        StringBuilder fbuffer = new StringBuilder();

        for (int i = 0; i < simple.Length; i++) 
        {
            char c = simple[i];

            if (c == '[')
                dimensions++;

            switch(c)
            {
                case '[':
                case ']':
                    continue;
            }

            switch(c)
            {
                case ' ':
                    // Remove spaces
                    continue;
                // Dots become slashes, so "java.lang.String[][]" reaches the next overload as
                // "java/lang/String" with 2 dimensions and comes back as "[[Ljava/lang/String;".
                case '.':                
                    fbuffer.Append('/');
                    continue;
            }            

            
            fbuffer.Append(c);
        }

        return Decode(fbuffer.ToString(), dimensions);
    }

    /// <summary>
    /// Any basetype not found in names, including an empty one, is treated as a class name and
    /// wrapped as L...;, with one '[' prefixed per dimension.
    /// </summary>
    public static String Decode(String basetype, int dimensions)
    {
        int pos = 0;

        String type = null;

        StringBuilder buffer = new StringBuilder();                

        for (pos = 0; pos < names.Length; pos++) 
        {
            if (names[pos].Equals(basetype)) 
            {
                type = codes[pos];
                break;
            }
        }        

        if (type == null) 
        {
            type = "L" + basetype.ToString() + ";";
        }

        for (pos = 0; pos < dimensions; pos++) 
        {
            buffer.Append("[");
        }

        buffer.Append(type);

        return buffer.ToString();
    }

    /// <summary>
    /// Null maps to java.lang.Object. Type.Name carries no namespace, so other runtime types reach
    /// BCEClass.ForName by their short name; System.String is the one type remapped to a full Java
    /// name.
    /// </summary>
    public static String Generate(Object obj) 
    {
        String typename = null;

        if (obj == null) 
        {
            return Generate(BCEClass.ForName("java.lang.Object"));
        }

        typename = obj.GetType().Name;

        if (obj.GetType().FullName.Equals("System.String")) 
        {
            // Special case
            typename = "java.lang.String";
        }

        return Generate(BCEClass.ForName(typename));
    }

    /// <summary>
    /// A primitive name returns its single letter. A name starting with '[' is returned with dots
    /// turned into slashes and no L...; wrapper. Any other name becomes L, the slashed name, then
    /// ;. The name must be non-empty because its first character is read.
    /// </summary>
    public static String Generate(BCEClass type)
    {
        StringBuilder buffer = new StringBuilder();
        
        int pos = 0;

        StringBuilder typeBuilder = new StringBuilder(type.Name);
        String scalar = null;

        if (typemap.ContainsKey(type.Name)) 
        {
            scalar = typemap[type.Name];
        } 
        else
        {
            scalar = null;
        }

        if (scalar != null) 
        {
            return scalar;
        } 
        
        if (typeBuilder[0] == '[') 
        {
            // It's an array!
            for (pos = 0; pos < typeBuilder.Length; pos++) 
            {
                char c = typeBuilder[pos];
                if (c == '.') 
                {
                    typeBuilder[pos] = '/';
                }
            }
            return typeBuilder.ToString();
        }

        buffer.Append("L");

        for (pos = 0; pos < typeBuilder.Length; pos++) 
        {
            char c = typeBuilder[pos];
            if (c == '.') 
            {
                typeBuilder[pos] = '/';
            }
        }        
        
        buffer.Append(typeBuilder);

        buffer.Append(";");

        return buffer.ToString();
    }

    /// <summary>
    /// These overloads ignore the value and return the code for the argument's static type; ushort
    /// shares S with short.
    /// </summary>
    public static String Generate(byte input)
    {
        return "B";
    }

    public static String Generate(char input)
    {
        return "C";
    }

    public static String Generate(double input)
    {
        return "D";
    }

    public static String Generate(float input)
    {
        return "F";
    }

    public static String Generate(int input)
    {
        return "I";
    }

    public static String Generate(long input)
    {
        return "J";
    }

    public static String Generate(ushort input)
    {
        return "S";
    }

    public static String Generate(short input)
    {
        return "S";
    }

    public static String Generate(Boolean input)
    {
        return "Z";
    }
}
}
