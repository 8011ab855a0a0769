/*
 * Base for all class-file constant pool entries. It holds the tag byte and the resolved flag,
 * defines the standard tag values, and turns a tag into a fixed-width label. Subclasses set Tag in
 * their constructor, override Output to write the tag before their payload, and implement Resolve
 * to link any pool references.
 */
using System;
using RENSAREN.IO.DataBag;

// Tag 						Value
// CONSTANT_Utf8 			1
// CONSTANT_Integer 		3
// CONSTANT_Float 			4
// CONSTANT_Long 			5
// CONSTANT_Double 			6
// CONSTANT_Class 			7
// CONSTANT_String 			8
// CONSTANT_Fieldref 		9
// CONSTANT_Methodref 		10
// CONSTANT_InterfaceMethodref 11
// CONSTANT_NameAndType 	12
// CONSTANT_MethodHandle    15
// CONSTANT_MethodType      16
// CONSTANT_Dynamic         17
// CONSTANT_InvokeDynamic   18
// CONSTANT_Module          19
// CONSTANT_Package         20

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public abstract class PoolEntry
    {
        /// <summary>
        /// Each label is padded to 16 characters so listings line up. Position i matches position i
        /// of typeTags.
        /// </summary>
        private static string[] typeStrings = new string[]
        {
            "Class           ","Field Reference ",
            "Method Reference","Int Method Ref  ",
            "String          ","Integer         ",
            "Float           ","Long            ",
            "Double          ","Name And Type   ",
			"UTF 8           ","Method Handle   ",
            "Method Type     ","InvokeDynamic   ",
            "Dynamic         ","Module          ",
            "Package         "
        };
        /// <summary>
        /// The tags in the same order as typeStrings: tag 7 is at index 0, so it maps to "Class
        /// ".
        /// </summary>
        private static byte[] typeTags = new byte[]
        {
            7,9,10,11,8,3,4,5,6,12,1,15,16,18,17,19,20
        };
        
        public const byte CONSTANT_Utf8 = 1;
        public const byte CONSTANT_Integer = 3;
        public const byte CONSTANT_Float = 4;
        public const byte CONSTANT_Long = 5;
        public const byte CONSTANT_Double = 6;
        public const byte CONSTANT_Class = 7;
        public const byte CONSTANT_String = 8;
        public const byte CONSTANT_Fieldref = 9;
        public const byte CONSTANT_Methodref = 10;
        public const byte CONSTANT_InterfaceMethodref = 11;
        public const byte CONSTANT_NameAndType = 12;
        public const byte CONSTANT_MethodHandle = 15;
        public const byte CONSTANT_MethodType = 16;
        public const byte CONSTANT_Dynamic = 17;
        public const byte CONSTANT_InvokeDynamic = 18;
        public const byte CONSTANT_Module = 19;
        public const byte CONSTANT_Package = 20;
        private byte tag;
        /// <summary>
        /// Protected so that each subclass can set it at the end of its own Resolve.
        /// </summary>
        protected bool resolved = false;
        public abstract void Resolve(PoolEntry[] pool);
        /// <summary>
        /// Writes nothing by default; each concrete entry overrides it to write its tag and data.
        /// </summary>
        public virtual void Output(PrimitiveBag pb)
        {
        }
        public byte Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }
        public String TypeDescription
        {
            get
            {
                int i = 0;
                String name = null;
                bool found = false;
                // A linear search; a tag absent from typeTags, such as 0 or 2, yields "* Unknown".
                for(i = 0; i < typeTags.Length; i++)
                {
                    if(tag == typeTags[i])
                    {
                        name = typeStrings[i];
                        found = true;
                        break;
                    }
                }
                if(!found)
                {
                    name = "* Unknown";
                }
                return name;
            }
        }
        /// <summary>
        /// Defaults to ToString, so each subclass's ToString becomes its displayed value unless it
        /// overrides this.
        /// </summary>
        public virtual String ValueView
        {
            get
            {
                return ToString();
            }
        }
    }
}
