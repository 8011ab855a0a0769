using System;
using System.Collections.Generic;
using System.Text;
using RENSAREN.IO.DataBag;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /**
     * This class represents a FieldEditor in a file manipulation enviroment.
     *  This class maintains a list of attributes and provides methods for converting
     *  from a string descriptor to standard types.
     */ 
    public class FieldEditor : AttributeHolder, SignatureHolder
    {
        /// <summary>
        /// The index fields are 1-based constant-pool indexes, and 0 means unset; Resolve skips the
        /// pool lookup while either one is 0.
        /// </summary>
        private ushort nameIndex = 0, descriptorIndex = 0;
        private ushort attributesCount = 0;
        private AttributeInfo[] attributes = new AttributeInfo[0];
        private bool resolved = false;
        private String name = null,descriptor = null;
        private object custom = null;
        /// <summary>
        /// attributesVector is the editable list, and attributes is the array copy that Output
        /// writes. Every mutator rebuilds the array from the list so that the two stay in step.
        /// </summary>
        private List<AttributeInfo>     attributesVector = new List<AttributeInfo>();


        /**
         *  Adds an attribute to the collection of this field editor.
         *  
         *  @param attinfo The attribute to add.
         *
         */ 
        public void AddAttribute(AttributeInfo attinfo)
        {
                // After every add, the array and attributesCount are rebuilt from the list, so
                // Output always writes exactly as many attributes as the count says.
                attributesVector.Add(attinfo);
                attributes = new AttributeInfo[attributesVector.Count];
                attributesVector.CopyTo(attributes);
                // The count is cast to ushort without a check. More than 65535 attributes would
                // wrap, and the stored count would then disagree with the array length.
                attributesCount = (ushort)attributes.Length;
        }
        /**
         *  Removes an attribute to the fields collection.
         *
         *  @param rattinfo The attribute to remove.
         */  
        public void RemoveAttribute(AttributeInfo rattinfo)
        {
            // List.Remove drops only the first match and does nothing if the attribute is absent.
            // The count is rebuilt either way.
            attributesVector.Remove(rattinfo);
            attributes = new AttributeInfo[attributesVector.Count];
            attributes = attributesVector.ToArray();
            attributesCount = (ushort)attributes.Length;
        }
        /**
         *  Finds an attribute based on its name.
         *
         *  @param name The name, and Atribute name from the constant pool.
         *  @return AttributeInfo Returns null or an AttributeInfo reference if found.
         */
        public AttributeInfo FindAttribute(String name)
        {
            AttributeInfo fai = null;
            // The loop does not stop at the first hit, so when names repeat the last matching
            // attribute wins.
            foreach(AttributeInfo att in attributes)
            {
                // Attributes whose Name has not been resolved are skipped rather than compared.
                if(att.Name != null)
                {
                    if(att.Name.Equals(name))
                    {
                        fai = att;
                    }
                }
            }
            return fai;
        }
        /**
         *  Removes the attribute from the vector that has the specified name.
         *
         *  @param name Check to see if the attribute name is in this collection using the FindAttribute() method.
         */  
        public void RemoveAttributeByName(String name)
        {
            // Only one attribute is removed per call, the last one with that name, so duplicates
            // need repeated calls.
            AttributeInfo fai = FindAttribute(name);
            if(fai != null)
            {
                RemoveAttribute(fai);
            }
        }
        /**
         *  Internal implementation for outputing the attribute bytes in a PrimitiveBag.
         */  
        public void Output(PrimitiveBag pb)
        {
            int i = 0;
            // The write order is access flags, name index, descriptor index, attribute count, then
            // each attribute. Input reads the same order back, so the two must change together.
            pb.PutUnsignedShort(AccessFlags);
            pb.PutUnsignedShort(nameIndex);
            pb.PutUnsignedShort(descriptorIndex);
            pb.PutUnsignedShort(attributesCount);
            // The loop runs on attributesCount and not on attributes.Length, so the two must
            // agree. The mutators and Input keep them equal.
            for(i = 0;i < attributesCount;i++)
            {
                attributes[i].Output(pb);
            }
        }
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder asb = new StringBuilder();
            sb.Append("Name Index=" + nameIndex);
            sb.Append(",");
            sb.Append("Descriptor Index=" + descriptorIndex);
            sb.Append(",Access='");
            if(Public)
            {
                asb.Append("public ");
            }
            if(Volatile)
            {
                asb.Append("volatile ");
            }
            if(Protected)
            {
                asb.Append("protected ");
            }
            if(Private)
            {
                asb.Append("private ");
            }
            if(Final)
            {
                asb.Append("final ");
            }
            if(Static)
            {
                asb.Append("static ");
            }
            if(Transient)
            {
                asb.Append("transient ");
            }
            // The modifier words are joined and trimmed so that no space is left at the end. The
            // raw flag word follows in hex, for example 0x19.
            sb.Append(asb.ToString().Trim());
            sb.Append("'");
            sb.Append("<0x");
            sb.Append(AccessFlags.ToString("X"));
            sb.Append(">");
            return sb.ToString();
        }
        /**
         *  Internal implementation for inputing the field attributes.
         */ 
        public void Input(PrimitiveBag pb)
        {
            int i = 0;
            // The fields are read in the order Output writes them, and each is an unsigned 16-bit
            // value.
            AccessFlags = pb.GetUnsignedShort();
            nameIndex = pb.GetUnsignedShort();
            descriptorIndex = pb.GetUnsignedShort();
            attributesCount = pb.GetUnsignedShort();
            // Attributes are read as GenericAttributeInfo, so none of them come back as a typed
            // subclass here.
            attributes = new GenericAttributeInfo[attributesCount];
            for(i = 0;i < attributesCount;i++)
            {
                attributes[i] = new GenericAttributeInfo();
                attributes[i].Input(pb);
                // Input appends to the existing list and does not clear it first, so calling it
                // twice on one editor doubles the list.
                attributesVector.Add(attributes[i]);
            }
        }
        /**
         *  This method will create a new ClassFileFieldDescriptor object for you so you can
         *  start working on it.
         *
         *  @return ClassFileFieldDescriptor An object reference representing the descriptor for this field.
         */
        public ClassFileFieldDescriptor Describe()
        {
            // The descriptor string must already be set through Resolve or the Descriptor setter.
            return new ClassFileFieldDescriptor(descriptor);
        }
        /**
         *  Finally, after you are done working with your image, you can call this method
         *  to return the effects to this FieldEditor object.
         *
         *  @param descriptorDefinition The new descriptor definition to be applied to this editor object.
         */ 
        public void UseDescription(ClassFileFieldDescriptor descriptorDefinition)
        {
            // Only the descriptor string is changed here. The pool entry is updated later, when
            // Commit runs.
            Descriptor = descriptorDefinition.ToString();
        }
        /**
         *  Repackaging support, map will tell use how and what types should be modified to support a new name the changed
         *  package the language package was moved to. i.e replace java with android in every class reference in the descriptor.
         *
         *  @param map Specify the find patterns and the replace names.
         */ 
        public void Repackage(Dictionary<String,String> map)
        {
            // The steps go describe, rewrite the class names, then store the result back as the
            // descriptor string.
            ClassFileFieldDescriptor cfd = Describe();
            cfd.Repackage(map);
            UseDescription(cfd);
        }
        /// <summary>
        /// This writes the name and descriptor back into the UTF8 pool slots they point at. An
        /// index of 0 goes to pool[-1] and throws. Any other entry that shares that slot changes
        /// too.
        /// </summary>
        internal void Commit(PoolEntry[] pool)
        {
            ((UTF8PoolEntry)pool[nameIndex - 1]).Data = name;
            ((UTF8PoolEntry)pool[descriptorIndex - 1]).Data = descriptor;
            resolved = true;
        }
        public override bool Equals(object obj)
        {
            bool flag = false;
            FieldEditor fe = null;
            if(obj is FieldEditor)
            {
                fe = (FieldEditor)obj;
                // Equality requires Name and Descriptor to be non-null, or a
                // NullReferenceException is thrown. Two fields are equal only when name,
                // descriptor and all modifier bits match.
                if(fe.Name.Equals(Name))
                {
                    if(fe.Descriptor.Equals(Descriptor))
                    {
                        if(fe.Modifiers == Modifiers)
                        {
                            flag = true;
                        }
                    }
                }
            }
            return flag;
        }
        public override int GetHashCode()
        {
            // The hash uses the same three values that Equals compares, so equal fields always
            // hash the same.
            return Name.GetHashCode() + Descriptor.GetHashCode() + Modifiers;
        }
        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        public String Descriptor
        {
            get
            {
                return descriptor;
            }
            set
            {
                descriptor = value;
            }
        }
        public string Signature { get;set; }
        public bool Deprecated { get; set; }
        public ushort NameIndex
        {
            get
            {
                return nameIndex;
            }
            set
            {
                nameIndex = value;
            }
        }
        public object Custom
        {
            get
            {
                return custom;
            }
            set
            {
                custom = value;
            }
        }
        public ushort DescriptorIndex
        {
            get
            {
                return descriptorIndex;
            }
            set
            {
                descriptorIndex = value;
            }
        }
        public ushort AccessFlags
        {
            get
            {
                // Access is the only storage for the modifiers. AccessFlags, Modifiers and the
                // bool properties are all views over it.
                return (ushort)Access;
            }
            set
            {
                Access = (ModifierConstants)value;
            }
        }
        public ModifierConstants Access { get; set; }
        public bool Public
        {
            get
            {
                return FindAccess(ModifierConstants.PUBLIC);
            }
            set
            {
                DefineAccess(value, ModifierConstants.PUBLIC);
            }
        }
        public bool Static
        {
            get
            {
                return FindAccess(ModifierConstants.STATIC);
            }
            set
            {
                DefineAccess(value, ModifierConstants.STATIC);
            }
        }
        public bool Final
        {
            get
            {
                return FindAccess(ModifierConstants.FINAL);
            }
            set
            {
                DefineAccess(value, ModifierConstants.FINAL);
            }
        }
        public bool Protected
        {
            get
            {
                return FindAccess(ModifierConstants.PROTECTED);
            }
            set
            {
                DefineAccess(value, ModifierConstants.PROTECTED);
            }
        }
        public bool Volatile
        {
            get
            {
                return FindAccess(ModifierConstants.VOLATILE);
            }
            set
            {
                DefineAccess(value, ModifierConstants.VOLATILE);
            }
        }
        public bool Transient
        {
            get
            {
                return FindAccess(ModifierConstants.TRANSIENT);
            }
            set
            {
                DefineAccess(value, ModifierConstants.TRANSIENT);
            }
        }
        public bool Private
        {
            get
            {
                return FindAccess(ModifierConstants.PRIVATE);
            }
            set
            {
                DefineAccess(value, ModifierConstants.PRIVATE);
            }
        }
        public bool Synthetic
        {
            get
            {
                return FindAccess(ModifierConstants.SYNTHETIC);
            }
            set
            {
                DefineAccess(value, ModifierConstants.SYNTHETIC);
            }
        }
        public bool Enum
        {
            get
            {
                return FindAccess(ModifierConstants.ENUM);
            }
            set
            {
                DefineAccess(value, ModifierConstants.ENUM);
            }
        }
        public AttributeInfo[] Attributes
        {
            get
            {
                return attributes;
            }
            set
            {
                // Setting the array rebuilds the list and the count.
                attributes = value;
                attributesCount = (ushort)attributes.Length;
                attributesVector = new List<AttributeInfo>();
                for(int i = 0;i < attributes.Length;i++)
                {
                    attributesVector.Add(attributes[i]);
                }
            }
        }
        public int Modifiers
        {
            get
            {
                // Masking with 0xffff keeps the value in the 16-bit range of the class-file flag
                // word. For example, 0x10019 becomes 0x0019.
                return AccessFlags & (0xffff);
            }
            set
            {
                AccessFlags = (ushort)(value & 0xffff);
            }
        }
        public ClassEditor Parent { get; set; } //There can be references to the parent class often. sometimes you need it. 
        internal void Resolve(PoolEntry[] pool)
        {
            // Once the editor is resolved, later calls keep the current name and descriptor and do
            // not read the pool again.
            if(resolved)
            {
                return;
            }
            // An index of 0 means there is no pool reference yet, so the lookup is skipped and
            // resolved stays false.
            if(nameIndex == 0 || descriptorIndex == 0)
            {
                return;
            }
            // The pool array is 0-based and the indexes are 1-based, so index 1 maps to pool[0].
            // The cast throws if the slot is not a UTF8 entry.
            UTF8PoolEntry nameEntry = (UTF8PoolEntry)pool[nameIndex - 1];
            name = nameEntry.Data;
            UTF8PoolEntry descriptorEntry = (UTF8PoolEntry)pool[descriptorIndex - 1];
            descriptor = descriptorEntry.Data;
            resolved = true;
        }
        private void DefineAccess(bool flag, ModifierConstants mc)
        {
            if(flag)
            {
                // SetFlag and ClearFlag return a new value, which must be assigned back to Access.
                Access = Access.SetFlag(mc);
            }
            else
            {
                Access = Access.ClearFlag(mc);
            }
        }
        private bool FindAccess(ModifierConstants mc)
        {
            return Access.HasFlag(mc);
        }
    }
}
