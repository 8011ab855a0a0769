using System;
using System.Collections.Generic;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// Represents a record component as defined in the [JVM 16 docs]
    /// (https://docs.oracle.com/javase/specs/jvms/se16/html/jvms-4.html#jvms-4.7.30).
    /// <para />
    /// This tool does not provide residual values because the information can always
    /// be obtained from the constant pool.
    /// </summary>
    // https://docs.oracle.com/javase/specs/jvms/se19/html/jvms-4.html#jvms-4.7.30
    public class RecordComponentEntry : AttributeHolder
    {
        /// <summary>
        /// Ctor. Constructs a newly initialized, blank, record component
        /// entry instance. The list of attributes is initialized as well,
        /// but is empty by default.
        /// </summary>
        public RecordComponentEntry()
        {
            // Zero leaves both indexes unset; index zero is never a valid constant pool entry, so
            // a blank entry must have real indexes assigned before it is written.
            NameIndex = 0;
            DescriptorIndex = 0;
            this.attributes = new List<AttributeInfo>();
        }

        #region Properties
        /// <summary>
        /// Returns the component attributes.
        /// </summary>
        public AttributeInfo[] Attributes
        {
            get
            {
                // Returns a copy, so editing the returned array never changes the stored list; use
                // AddAttribute or RemoveAttribute instead.
                return attributes.ToArray();
            }
            set
            {
                // Copies the incoming array into a new list, so later changes to the caller's
                // array are not seen here; a null value throws from the List constructor.
                attributes = new List<AttributeInfo>(value);
            }
        }
        #endregion

        #region Attribute Methods
        /// <summary>
        /// Adds the specified attribute to the list of component attributes.
        /// </summary>
        /// <param name="attribute">The attribute to add.</param>
        public void AddAttribute(AttributeInfo attribute)
        {
            attributes.Add(attribute);
        }

        /// <summary>
        /// Removes the specified attribute from the list of
        /// component attributes. Does nothing if the attribute
        /// isn't found in the list.
        /// </summary>
        /// <param name="attribute">The attribute to remove.</param>
        public void RemoveAttribute(AttributeInfo attribute)
        {
            attributes.Remove(attribute);
        }

        /// <summary>
        /// Finds an attribute by its attribute name. If it is not found in
        /// the attribute list, null is returned.
        /// </summary>
        /// <param name="name">The name of the attribute to find.</param>
        public AttributeInfo FindAttribute(string name)
        {
            // The field is only null if a derived or reflective path clears it, since the
            // constructor and setter always assign a list.
            if (attributes == null)
                return null;

            foreach (var attribute in attributes)
            {
                // Match is case-sensitive and ordinal via string.Equals; the first match in list
                // order wins when names repeat.
                if (attribute.Name.Equals(name))
                {
                    return attribute;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes all attributes that are of the specified
        /// name. Does nothing if none are found.
        /// </summary>
        /// <param name="name">The name of the attributes to remove.</param>
        public void RemoveAttributeByName(string name)
        {
            if (attributes == null)
                return;

            // Removes every duplicate of the name, unlike RemoveAttribute which drops only the
            // first matching instance.
            attributes.RemoveAll(attribute => attribute.Name.Equals(name));
        }
        #endregion

        /// <inheritdoc />
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("NameIndex=");
            sb.Append(NameIndex);
            sb.Append(":DescriptorIndex=");
            sb.Append(DescriptorIndex);
            sb.Append(":AttributeCount=");
            // Each Attributes read builds a fresh array, so this allocates twice just to get a
            // count.
            sb.Append(Attributes != null ? Attributes.Length : 0);

            return sb.ToString();
        }

        #region Fields
        /// <summary>
        /// This tool uses a list so dynamic list behavior can be used such as
        /// adding or removing attributes over the array approach of the JVM
        /// spec.
        /// </summary>
        private List<AttributeInfo> attributes;
        #endregion

        /// <summary>
        /// Gets/sets an index to be used for access by the constant pool
        /// to get the name of the record component.
        /// </summary>
        public ushort NameIndex { get; set; }

        /// <summary>
        /// Gets/sets an index to be used for access by the constant pool
        /// to get the descriptor of the record component.
        /// </summary>
        public ushort DescriptorIndex { get; set; }
    }
}
