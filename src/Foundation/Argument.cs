/*
 * Holds one operand of a bytecode instruction: its numeric Value, the byte Width it takes when
 * written, a label or other text in Data, and flags that say what kind of operand it is. Opcode
 * builds these through its AddArg helpers. It adds up Width to size the instruction and writes
 * each Value in that many bytes. ToString gives the operand's text for an instruction listing, and
 * View can replace that text completely.
 */
namespace RENSAREN.VALMELOR.LookingGlass.Foundation;

public class Argument
{
   private bool fieldIndexFlag;
   private bool destinationFlag;
   private bool constantFlag;
   private bool stringFlag;
   private bool classFlag;
   private bool fieldFlag;
   private bool methodFlag;
   private bool integerFlag;
   private int value;
   private string name;
   /// <summary>
   /// Set on operands whose value is not final yet, such as branch destinations created with a zero
   /// placeholder. Opcode.WriteArgs copies this flag onto the instruction when it writes the
   /// operand.
   /// </summary>
   private bool pleaseRefine;
   private int type;
   private string data;
   private string toClass;
   private string returnType;
   private string fieldType;
   private string paramsTypes;
   private string view;
   /// <summary>
   /// Width starts at one byte. The Opcode helpers set it to 1, 2 or 4, and Opcode writes nothing
   /// for an operand of any other width, although that width still counts toward the instruction
   /// size.
   /// </summary>
   private int width = 1;
   public Argument()
   {}
   public int Type
   {
      get{ return this.type; }
      set{ this.type = value; }
   }
   public bool PleaseRefine
   {
      get{ return this.pleaseRefine; }
      set{ this.pleaseRefine = value; }
   }
   public bool DestinationFlag
   {
      get{ return this.destinationFlag; }
      set{ this.destinationFlag = value; }
   }
   public bool FieldIndexFlag
   {
      get{ return this.fieldIndexFlag; }
      set{ this.fieldIndexFlag = value; }
   }
   public bool ConstantFlag
   {
      get{ return this.constantFlag; }
      set{ this.constantFlag = value; }
   } 
   public bool StringFlag
   {
      get{ return this.stringFlag; }
      set{ this.stringFlag = value; }
   } 
   public bool ClassFlag
   {
      get{ return this.classFlag; }
      set{ this.classFlag = value; }
   } 
   public bool FieldFlag
   {
      get{ return this.fieldFlag; }
      set{ this.fieldFlag = value; }
   } 
   public bool MethodFlag
   {
      get{ return this.methodFlag; }
      set{ this.methodFlag = value; }
   } 
   public bool IntegerFlag
   {
      get{ return this.integerFlag; }
      set{ this.integerFlag = value; }
   } 
   public string Name
   {
      get{ return this.name; }
      set{ this.name=value; }
   }
   public int Value
   {
      get{ return this.value; }
      set{ this.value=value; }
   }
   public int Width
   {
      get{ return this.width; }
      set{ this.width=value; }
   }
   public string Data
   {
      get{ return this.data; }
      set{ this.data=value; }
   }
   public string ReturnType
   {
      get{ return this.returnType; }
      set{ this.returnType=value; }
   }
   public string FieldType
   {
      get{ return this.fieldType; }
      set{ this.fieldType=value; }
   }
   
   public string ParamsTypes
   {
      get{ return this.paramsTypes; }
      set{ this.paramsTypes=value; }
   }
   public string ToClass
   {
      get{ return this.toClass; }
      set{ this.toClass=value; }
   }
   public string View
   {
      get{ return this.view; }
      set{ this.view=value; }
   }
   /// <summary>
   /// A non-null View is returned as it is. Otherwise a field index operand prints with a leading
   /// '#', so a value of 12 shows as "#12". Every other operand, destinations included, prints its
   /// bare value.
   /// </summary>
   public override string ToString()
   {
      string returned_value = "";
      if(this.view != null)
      {
         return this.view;
      }
      if(this.DestinationFlag)
      {
         returned_value = "";
      }
      if(this.FieldIndexFlag)
      {
         returned_value = "#";
      }
      return returned_value + this.value;
   }
}
