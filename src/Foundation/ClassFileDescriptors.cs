/*
 * Parses and rebuilds JVM type descriptors such as "[Ljava/lang/String;" and method descriptors
 * such as "(IJ)D", and reports how many stack slots their values take. ClassFileBaseDescriptor
 * splits one type into array depth, type code and class name; the field, argument and return
 * subclasses only choose a default type. ClassFileMethodDescriptor splits a method descriptor into
 * argument descriptors and a return descriptor, and Opcode uses its FindAllocationCount to get the
 * stack effect of invoke instructions. Both kinds can be moved into another package with Repackage
 * and turned back into descriptor text with ToString.
 */
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation;

public class ClassFileBaseDescriptor
{
   int dimensions;
   char typeCode = 'V';
   /// <summary>
   /// Kept in internal slash form. The ClassName property converts between slash form and dotted
   /// form in both directions.
   /// </summary>
   string className;
   public ClassFileBaseDescriptor()
   {
   }
   /// <summary>
   /// Each leading '[' adds one array dimension, and the first other character becomes the type
   /// code. For 'L', the rest of the text, minus a trailing ';', is the class name. Example:
   /// "[[Ljava/lang/String;" gives 2 dimensions, 'L' and "java/lang/String". Text made only of '['
   /// characters keeps type code 'V'.
   /// </summary>
   public ClassFileBaseDescriptor(string define)
   {
      int pos = 0;
      string temp = null;
      this.dimensions = 0;
      this.typeCode = 'V';
      this.className = null;
      for(pos = 0; pos < define.Length; pos++)
      {
         if(define[pos] == '[')
         {
            this.dimensions++;
         }
         else
         {
            this.typeCode = define[pos];
            break;
         }
      }//end for
      if(this.typeCode == 'L')
      {
         temp = define.Substring(pos+1);
         if(temp.EndsWith(";"))
         {
            this.className = temp.Substring(0, temp.Length-1);
         }
         else
         {
            this.className = temp;
         }
      }//end if
   }
   public int Dimensions
   {
      get{ return this.dimensions; }
      set{ this.dimensions = value; }
   }
   public char TypeCode
   {
      get{ return this.typeCode; }
      set{ this.typeCode = value; }
   }
   public string ClassName
   {
      // Returns the dotted form, such as "java.lang.String", or null when the type has no class
      // name.
      get
      {
         string returned_value = "";
         if(this.className == null)
         {
            returned_value = this.className;
         }
         else
         {
            returned_value = this.className.Replace('/', '.');
         }
         return returned_value;
      }
      set
      {
         if(value != null)
         {
            this.className = value.Replace('.', '/');
         }
         else
         {
            this.className = null;
         }
      }
      
   }
   public string PackageName
   {
      // Everything before the last dot of the dotted class name, so "java.lang.String" gives
      // "java.lang". It is empty for a class with no package and for types with no class name.
      get
      {
         string returned_value = ClassName;
         int dot_pos = 0;
         if(returned_value == null || returned_value.Length == 0)
         {
            return "";
         }
         dot_pos = returned_value.LastIndexOf(".");
         if(dot_pos == -1)
         {
            return "";
         }
         else
         {
            return returned_value.Substring(0, dot_pos);
         }
      }
      set
      {
         // Keeps the last dot and the simple name and puts the new package in front of them. With
         // class "a.b.C" and value "x.y", removing the old prefix leaves ".C", and the result is
         // "x.y.C". A class name with no dot is left unchanged.
         string temp = ClassName;
         StringBuilder builder = new StringBuilder(temp);
         int dot_pos = temp.LastIndexOf(".");
         if(dot_pos == -1)
         {
            return;
         }
         builder.Remove(0, dot_pos);
         builder.Insert(0, value);
         ClassName = builder.ToString();
      }
   }
   public int AllocationCount
   {
      get
      {
         // Stack slots of one value: long ('J') and double ('D') take two unless they are arrays,
         // which take one reference slot. 'V' takes none, and every other type takes one.
         int allocation = 1; 
         if(this.dimensions == 0)
         {
            if(this.typeCode == 'J' || this.typeCode == 'D')
            {
               allocation = 2;
            }
         }
         if(this.typeCode == 'V')
         {
            allocation = 0;
         }
         return allocation;
      }
   }
   public override string ToString()
   {
      StringBuilder returned_value = new StringBuilder();
      int arg_index = 0;
      for(arg_index = 0; arg_index < this.Dimensions; arg_index++)
      {
         returned_value.Append('[');
      }
      // Rebuilds the descriptor in slash form and always adds ';' after a class name, even if the
      // parsed text had none.
      returned_value.Append(this.typeCode);
      if(this.typeCode == 'L')
      {
         returned_value.Append(this.className);
         returned_value.Append(";");
      }
      return returned_value.ToString();
   }
   ///<summary>
   /// For a given map of repackages see if the field being examined is in that package.
   /// If it is replace it with the package to repackage to.
   ///</summary>
   /// <param name = "map">A dictionary where the keys are old package names
   /// and the values are new package names</param>
   /// 
   public void Repackage(Dictionary<string, string> map)
   {
      // The map's keys are matched against the dotted package name, for example "a.b". A match
      // moves the class into the mapped package through the PackageName setter.
      string packageName = this.PackageName;

      //see if we have this package in our map
      string rep;
      if (map.TryGetValue(packageName, out rep))
      {
         //we are going to repackage this so
         this.PackageName=rep;
      }

   }
   /// <summary>
   /// Equality and the hash both use the descriptor text from ToString, whatever the subclass. So a
   /// field descriptor and an argument descriptor that both read "I" compare equal and hash alike.
   /// </summary>
   public override bool Equals(object obj)
   {
      bool returned_value = false;
      if(obj is ClassFileBaseDescriptor)
      {
         returned_value = this.ToString().Equals(obj.ToString());
      }
      return returned_value;
   }
   public override int GetHashCode()
   {
      return (this.ToString()).GetHashCode();
   }
}

public class ClassFileFieldDescriptor : ClassFileBaseDescriptor
{
   /// <summary>
   /// With no descriptor given, fields and method arguments default to int ("I"), and return
   /// descriptors default to void ("V").
   /// </summary>
   public ClassFileFieldDescriptor() : base("I")
   {
   }
   public ClassFileFieldDescriptor(string definition) : base(definition)
   {
   }
}

public class ClassFileMethodArgument : ClassFileBaseDescriptor
{
   public ClassFileMethodArgument() : base("I")
   {
   }
   public ClassFileMethodArgument(string definition) : base(definition)
   {
   }
}

public class ClassFileReturnsDescriptor : ClassFileBaseDescriptor
{
   public ClassFileReturnsDescriptor() : base("V")
   {
   }
   public ClassFileReturnsDescriptor(string definition) : base(definition)
   {
   }
}

public class ClassFileMethodDescriptor
{
   /// <summary>
   /// Until a descriptor is parsed or set, the method takes no arguments and returns void.
   /// </summary>
   private ClassFileReturnsDescriptor returns = new ClassFileReturnsDescriptor();
   private List<ClassFileMethodArgument> parameters = new List<ClassFileMethodArgument>();
   /// <summary>
   /// Characters that end one argument descriptor: the primitive codes, and the ';' that closes a
   /// class name. '[' is not in the list, so array prefixes stay with the element type that follows
   /// them.
   /// </summary>
   private static char[] codes = { 'B', 'C', 'D', 'F', 'I', 'J', 'S', 'Z', 'V', ';' };
   public ClassFileMethodDescriptor()
   {
   }
   public ClassFileMethodDescriptor(string descriptor)
   {
      int beg_pos = descriptor == null ? -1 : descriptor.IndexOf("(");
      int end_pos = descriptor == null ? -1 : descriptor.LastIndexOf(")");
      string parms = null;
      string returned_type = null;
      StringBuilder builder = new StringBuilder();
      char currchar = '\0';
      int chars = 0;
      bool skip = false;
      // Null or empty text, or text missing '(' or ')', raises ArgumentException. The positions
      // are found before these checks, with -1 standing for null input.
      if(descriptor == null || descriptor.Length == 0)
      {
         throw new ArgumentException("Descriptor must not be null and must have non-zero length.");
      }
      if(beg_pos == -1 || end_pos == -1)
      {
         throw new ArgumentException("Illegal descriptor format.");
      }
      // The argument text between '(' and the last ')' is taken with BCEUtils.Substring, using
      // those two positions. The return descriptor is everything after ')'.
      parms = BCEUtils.Substring(descriptor, beg_pos + 1, end_pos);
      returned_type = descriptor.Substring(end_pos + 1);
      this.returns = new ClassFileReturnsDescriptor(returned_type);
      if(parms.Length > 0)
      {
         // Reads the argument text one character at a time. skip stays on from 'L' to ';', so
         // letters inside a class name that are also type codes do not end the argument early.
         // Example: "I[Ljava/lang/String;J" gives "I", "[Ljava/lang/String;" and "J".
         for(chars = 0; chars < parms.Length; chars++)
         {
            currchar = parms[chars];
            if(currchar == 'L')
            {
               skip = true;
            }
            if(currchar == ';')
            {
               skip = false;
            }
            builder.Append(currchar);
            if((skip == false) && this.Done(currchar))
            {
               AddParameter(builder.ToString() );
               builder.Length = 0;
            }
         }//end for
      }//end if

   }
   public void AddParameter(string parmdesc)
   {
      this.parameters.Add(new ClassFileMethodArgument(parmdesc) );
   }
   public void AddParameter(ClassFileMethodArgument ma)
   {
      this.parameters.Add(ma);
   }
   public void ClearParameters()
   {
      this.parameters.Clear();
   }
   public ClassFileReturnsDescriptor GetReturns()
   {
      return this.returns;
   }
   public void SetReturns(ClassFileReturnsDescriptor returns)
   {
      this.returns = returns;
   }
   /// <summary>
   /// Returns the live list, so adding to or removing from it changes this descriptor and its
   /// ToString output.
   /// </summary>
   public List<ClassFileMethodArgument> GetParameters()
   {
      return this.parameters;
   }
   public void SetParameters(List<ClassFileMethodArgument> parameters)
   {
      this.parameters = parameters;
   }
   public override string ToString()
   {
      StringBuilder returned_value = new StringBuilder();
      int arg_index = 0;
      ClassFileMethodArgument ma = null;
      returned_value.Append("(");
      for(arg_index = 0; arg_index < this.parameters.Count; arg_index++)
      {
         ma = this.parameters[arg_index];
         returned_value.Append(ma.ToString());
      }
      returned_value.Append(")");
      returned_value.Append(this.GetReturns().ToString());
      return returned_value.ToString();
   }
   ///<summary>
   /// For a given map of repackages see if the field being examined is in that package.
   /// If it is replace it with the package to repackage to.
   ///</summary>
   /// <param name = "map">A dictionary where the keys are old package names
   /// and the values are new package names</param>
   /// 
   public void Repackage(Dictionary<string, string> map)
   {
      int arg_index = 0;
      for(arg_index = 0; arg_index < this.parameters.Count; arg_index++)
      {
         this.parameters[arg_index].Repackage(map);
      }
      this.returns.Repackage(map);
   }
   /// <summary>
   /// Slots taken by the arguments alone, with no receiver and no return value. For example,
   /// "(IJ)V" gives 1 + 2 = 3.
   /// </summary>
   public int AllocationCount
   {
      get
      {
         int allocation = 0;
         foreach(ClassFileMethodArgument arg in this.GetParameters())
         {
            allocation+= arg.AllocationCount;
         }
         return allocation;
      }
   }
   /// <summary>
   /// Net change to the operand stack when the method is called: slots of the return value pushed,
   /// minus the argument slots popped, minus one more for the receiver when staticFlag is false.
   /// Example: "(IJ)D" called on an instance gives 2 − (1 + 2) − 1 = −2.
   /// </summary>
   public int FindAllocationCount(bool staticFlag)
   {
      int allocation = 0;
      int return_allocation = this.GetReturns().AllocationCount;
      int method_allocation = 0;
      foreach(ClassFileBaseDescriptor arg in this.GetParameters())
      {
         method_allocation-= arg.AllocationCount;
      }
      allocation = return_allocation + method_allocation;
      if(!staticFlag)
      {
         allocation--;
      }
      return allocation;
   }
   /// <summary>
   /// Linear search of codes; true when code ends an argument descriptor.
   /// </summary>
   private bool Done(char code)
   {
      int arg_index = 0;
      bool returned_value = false;
      for(arg_index = 0; arg_index < codes.Length; arg_index++)
      {
         if(code == codes[arg_index])
         {
            returned_value = true;
            break;
         }
      }
      return returned_value;
   }
}
