/*
 * Parses and prints JVM descriptors. BaseDescriptor splits one field descriptor into array depth,
 * type code and class name, and rebuilds it in ToString; ReturnsDescriptor and MethodArgument are
 * its return and parameter forms. MethodDescriptor cuts a "(params)return" string into a list of
 * MethodArgument and one ReturnsDescriptor, then prints them back. It also renames packages
 * through a Hashtable with Repackage and computes the net slot count of a call.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

// Used to generate all descriptors
namespace RENSAREN.VALMELOR.LookingGlass
{
    public class BaseDescriptor
    {
        
        private int        dimensions = 0;
        private char       typeCode   = 'V';
        /// <summary>
        /// Stored in slash form; ClassName converts to and from dotted form, and null stays null.
        /// </summary>
        private string     className  = null;

        public int Dimensions { get { return dimensions; } set { dimensions = value; } }
        public char TypeCode { get { return typeCode; } set { typeCode = value; } }
        public string ClassName
        { 
            get 
            {
                string name = "";
                if (className == null)
                   name = className;
                else
                   name = className.Replace('/', '.');
                return name;
            } 

            set
            {
                if (value != null)
                    className = value.Replace('.', '/');
                else
                    className = null;
            }
        }

        /// <summary>
        /// Example: class name "java/lang/String" reads as "java.lang"; a name with no dot, or no
        /// class name at all, gives an empty string.
        /// </summary>
        public string PackageName
        {
            get
            {
                string cname = ClassName;

                if (cname == null || cname.Length == 0)
                   return "";

                int pointpos = cname.LastIndexOf(".");

                if (pointpos == -1)
                {
                    return "";
                }

                return cname.Substring(0, pointpos);
            }

            // Example: "com.a.Foo" set to "org.b" keeps ".Foo" and yields "org.b.Foo". A name with
            // no dot, or no name, is left unchanged.
            set
            {
                string      cname = ClassName;
                StringBuilder  buf = new StringBuilder(cname);

                int pointpos = cname == null ? -1 : cname.LastIndexOf(".");


                if (pointpos == -1)
                {
                    return;
                }
                else
                {
                    buf.Remove(0, pointpos);
                    buf.Insert(0, value);
                }

                ClassName = buf.ToString();
            }
        }

        /// <summary>
        /// Slot count of one value: 2 for a non-array long or double, 0 for void, and 1 for
        /// everything else, so any array, even "[J", counts as 1.
        /// </summary>
        [XmlIgnore]
        public int AllocationCount
        {
            get
            {
                int count = 1;

                if (dimensions == 0)
                {
                    if (typeCode == 'J' || typeCode == 'D')
                    {
                        count = 2;
                    }

                    if (typeCode == 'V')
                       count = 0;
                }

                return count;
            }
        }
       
        public BaseDescriptor() { }

        /// <summary>
        /// Leading '[' characters set the depth, and the first other character becomes the type
        /// code; for 'L', the rest minus a final ';' is the class name. Example:
        /// "[[Ljava/lang/String;" gives depth 2, code 'L' and name "java/lang/String". An empty
        /// string leaves a void descriptor.
        /// </summary>
        public BaseDescriptor(string define)
        {
            int cnt = 0;
            string remain = null;

            dimensions  = 0;
            typeCode    = 'V';
            className   = null;

            for (cnt = 0; cnt < define.Length; cnt++)
            {
                if (define[cnt] == '[')
                {
                    dimensions++;
                }
                else
                {
                    typeCode = define[cnt];
                    break;
                }
            }

            if (typeCode == 'L')
            {
                remain = define.Substring(cnt + 1);

                if (remain.EndsWith(";"))
                {
                    className = remain.Substring(0, remain.Length - 1);
                }
                else
                {
                    className = remain;
                }
            }
        }

        public override string ToString()
        {
            StringBuilder b = new StringBuilder();
            
            for (int cnt = 0; cnt < dimensions; cnt++)
            {
                b.Append('[');
            }

            b.Append(typeCode);
            if (typeCode == 'L')
            {
                b.Append(className);
                b.Append(";");
            }
            
            return b.ToString();
        }


        /// <summary>
        /// Example: with "com.a" mapped to "org.b", "Lcom/a/Foo;" becomes "Lorg/b/Foo;". Packages
        /// absent from the map, including the empty package of primitives, are left as they are,
        /// since a Hashtable returns null for a missing key.
        /// </summary>
        public void Repackage(Hashtable map)
        {
            string pkgname = PackageName;
            string reponame = (string)map[pkgname];

            if (reponame != null)
            {
                PackageName = reponame;
            }
        }

        /// <summary>
        /// Compares printed forms, so a ReturnsDescriptor and a MethodArgument with the same text
        /// are equal; GetHashCode uses the same text to stay consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            var result = false;

            if (obj is BaseDescriptor)
            {
                result = ToString().Equals(obj.ToString());
            }

            return result;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }

    public class ReturnsDescriptor : BaseDescriptor
    {
        /// <summary>
        /// A default return is void, matching the initial value held by MethodDescriptor.
        /// </summary>
        public ReturnsDescriptor()
            : base("V")
        {
        }

        public ReturnsDescriptor(string definition)
            : base(definition) 
        {
        }
    }

    public class MethodDescriptor
    {
        private ReturnsDescriptor          returns    = new ReturnsDescriptor();
        private List<MethodArgument>       parameters = new List<MethodArgument>();

        public MethodDescriptor()  {}

        /// <summary>
        /// Parameters lie between the first '(' and the last ')', and the return type is everything
        /// after that ')'.
        /// </summary>
        public MethodDescriptor(string descriptor)
        {
            int     start     = descriptor.IndexOf("(");
            int     end       = descriptor.LastIndexOf(")");

            string  args      = null;
            string  rets      = null;
            StringBuilder buf = new StringBuilder();
            bool  inClassName = false;

            if (descriptor == null || descriptor.Length == 0)
            {
                throw new ArgumentException("Descriptor must not be null and must have non-zero length.");
            }

            if (start == -1 || end == -1)
            {
                throw new ArgumentException("Illegal descriptor format.");
            }

            args = GlassUtils.Substring(descriptor, start + 1, end);
            rets = descriptor.Substring(end + 1);

            returns = new ReturnsDescriptor(rets);

            if (args.Length > 0)
            {
                char item;

                // Characters accumulate until a type code ends a parameter. Inside an 'L' class
                // name no code ends it, and the ';' check runs before the Done check, so the ';'
                // itself closes the name. Example: "I[JLjava/lang/String;" yields "I", "[J" and
                // "Ljava/lang/String;". Any text left in buf when the loop ends is not added.
                for (int j = 0; j < args.Length; j++)
                {
                    item = args[j];

                    if (item == 'L')
                    {
                        inClassName = true;
                    }

                    if (item == ';')
                    {
                        inClassName = false;
                    }

                    buf.Append(item);
                    if (inClassName == false && Done(item))
                    {
                        AddParameter(buf.ToString());
                        buf.Length = 0;
                    }
                }
            }
        }

        public void AddParameter(string parmdesc)
        {
            parameters.Add(new MethodArgument(parmdesc));
        }

        public void AddParameter(MethodArgument ma)
        {
            parameters.Add(ma);
        }

        public void ClearParameters()
        {
            parameters.Clear();
        }

        public ReturnsDescriptor GetReturns()
        {
            return returns;
        }

        public void SetReturns(ReturnsDescriptor returns)
        {
            this.returns = returns;
        }

        /// <summary>
        /// Returns the live list, so callers that modify it change this descriptor.
        /// </summary>
        public List<MethodArgument> GetParameters()
        {
            return parameters;
        }

        public void SetParameters(List<MethodArgument> parameters)
        {
            this.parameters = parameters;
        }

        private static char[] codes = new char[] {'B', 'C', 'D', 'F', 'I', 'J', 'S', 'Z', 'V', ';'};

        public override string ToString()
        {
            StringBuilder  buf = new StringBuilder();
            MethodArgument arg = null;

            buf.Append("(");
            for (int cnt = 0; cnt < parameters.Count; cnt++)
            {
                arg = parameters[cnt];
                buf.Append(arg.ToString());
            }
            buf.Append(")");

            buf.Append(GetReturns().ToString());

            return buf.ToString();
        }

        /// <summary>
        /// Renames packages in every parameter and in the return, using the same map.
        /// </summary>
        public void Repackage(Hashtable map)
        {
            for (int cnt = 0; cnt < parameters.Count; cnt++)
            {
                parameters[cnt].Repackage(map);
            }

            returns.Repackage(map);
        }

        /// <summary>
        /// Net change in slots for a call: the return's slots, minus each parameter's slots, minus
        /// one more when not static. Example: "(JI)D" non-static gives 2 - 3 - 1 = -2.
        /// </summary>
        public int FindAllocationCount(bool staticFlag)
        {
            var count = 0;
            var creditcount = GetReturns().AllocationCount;
            var debitcount = 0;
            
            foreach (BaseDescriptor desc in GetParameters())
            {
              debitcount -= desc.AllocationCount;
            }

            count = creditcount + debitcount;

            if (staticFlag == false)
                count--;

            return count;
        }

        /// <summary>
        /// 'L' and '[' are absent from codes, so they never end a parameter on their own.
        /// </summary>
        private bool Done(char code)
        {
            bool val = false;

            for (int cnt = 0; cnt < codes.Length; cnt++)
            {
                if (code == codes[cnt])
                {
                    val = true;
                    break;
                }
            }

            return val;
        }
    }

    public class MethodArgument : BaseDescriptor
    {
        public MethodArgument() : base("I") {}

        public MethodArgument(string definition)
            : base(definition) { }
    }
}
