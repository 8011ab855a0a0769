/*
 * Models a local variable or parameter: name, scope, slot id, kind, type descriptor, optional
 * generic signature, code range and flags, all exposed as XML attributes. Descriptor and signature
 * are held as objects but serialized through string properties that rebuild them on read. An id of
 * -1 marks a slot number still to be assigned. The model converts into a verification type for
 * stack map frames and gives a key of name and scope for lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public class VariableModel : AnnotationHolder, HasVerificationType, ICloneable
    {
        #region DuplicationAndCloning
        public VariableModel Duplicate()
        {
            return (VariableModel)Clone();
        }

        /// <summary>
        /// Copies into a new instance, rebuilding descriptor and signature from their text so the
        /// copy shares neither object. Annotation entries are shared but held in a new list. A
        /// variable without a descriptor throws here, on the ToString call. variableType is copied
        /// to the field directly, bypassing the setter, so an Unknown kind is copied without the
        /// setter's exception.
        /// </summary>
        public object Clone()
        {
            VariableModel return_obj = new VariableModel();
            return_obj.Descripter = new BaseDescriptor(this.Descripter.ToString());
            return_obj.Name = this.Name;
            return_obj.Scope = this.Scope;
            return_obj.Signature = null;
            if (this.Signature != null)
            {
                return_obj.Signature = new VariableSignature(this.Signature.ToString());
            }
            return_obj.variableType = this.VariableType;
            return_obj.StartPC = this.StartPC;
            return_obj.LastPC = this.LastPC;
            return_obj.TableIndex = this.TableIndex;
            return_obj.Id = this.Id;
            return_obj.AutoAssignId = this.AutoAssignId;
            return_obj.isFinal = this.isFinal;
            return_obj.isSynthetic = this.isSynthetic;
            return_obj.isMandated = this.isMandated;
            if (this.Annotations != null && this.Annotations.Count > 0)
            {
                return_obj.Annotations = new List<AnnotationEntry>();
                return_obj.Annotations.AddRange(this.Annotations);
            }
            return return_obj;

        }
        #endregion //DuplicationAndCloning

        /// <summary>
        /// Produces name, scope, id, kind and descriptor joined by colons, with ":" and the
        /// signature added only when one is set.
        /// </summary>
        public override string ToString()
        {
            StringBuilder return_obj = new StringBuilder();
            return_obj.Append(this.Name);
            return_obj.Append(":");
            return_obj.Append(this.Scope);
            return_obj.Append(":");
            return_obj.Append(this.Id);
            return_obj.Append(":");
            return_obj.Append(this.VariableType);
            return_obj.Append(":");
            return_obj.Append(this.Descripter);

            if (this.signature != null)
            {
                return_obj.Append(":");
                return_obj.Append(this.Signature);
            }

            return return_obj.ToString();
        }

        /// <summary>
        /// -1 means no slot id is assigned yet. AutoAssignId and Id share this field.
        /// </summary>
        private int id = -1;
        [XmlAttribute(AttributeName = "auto_assign")]
        public bool AutoAssignId
        {
            get { return id == -1; }
            // Setting true resets id to -1. Setting false leaves id as it is, so the flag turns
            // off only once a real Id is set.
            set
            {
                if (value == true)
                {
                    this.id = -1;
                }
            }
        }

        public void AddAnnotation(AnnotationEntry annotation)
        {
            annotations.Add(annotation);
        }

        public void RemoveAnnotation(AnnotationEntry annotation)
        {
            annotations.Remove(annotation);
        }

        private string name;
        [XmlAttribute(AttributeName = "name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private int scope;
        [XmlAttribute(AttributeName = "scope")]
        public int Scope
        {
            get { return scope; }
            set { scope = value; }
        }

        /// <summary>
        /// The XML form of Descripter. Reading it needs a descriptor set, and writing it builds a
        /// new BaseDescriptor from the text.
        /// </summary>
        [XmlAttribute(AttributeName = "descriptor")]
        public string DescriptorString
        {
            get { return descripter.ToString(); }
            set { descripter = new BaseDescriptor(value); }
        }

        private BaseDescriptor descripter;
        [XmlIgnore]
        public BaseDescriptor Descripter
        {
            get { return descripter; }
            set { descripter = value; }
        }

        [XmlIgnore]
        public VerificationTypeModel VerificationTypeModel
        {
            // Builds a new model on each read, so changes made to it are not seen here.
            get
            {
                return new VerificationTypeModel(
                    GlassUtils.DetermineCategory(this)
                    , this);
            }
        }

        [XmlAttribute(AttributeName = "signature")]
        public string SignatureString
        {
            get
            {
                String return_obj = null;
                if (this.Signature != null)
                {
                    return_obj = this.Signature.ToString();
                }
                return return_obj;
            }
            set
            {
                // A null text clears the signature instead of building an empty one, so the
                // attribute is left out when written back.
                if (value != null)
                {
                    this.Signature = new VariableSignature(value);
                }
                else
                {
                    this.Signature = null;
                }
            }
        }

        private VariableSignature signature;
        [XmlIgnore]
        public VariableSignature Signature
        {
            get { return this.signature; }
            set { this.signature = value; }
        }

        [XmlIgnore]
        public bool GenericType
        {
            // True only when a signature exists and reports itself active.
            get
            {
                bool return_obj = false;
                if (this.signature != null)
                {
                    return_obj = this.signature.Active;
                }
                return return_obj;
            }
        }

        [XmlIgnore]
        public string SourceView
        {
            get
            {
                String return_obj = string.Empty;
                if (this.GenericType == true)
                {
                    return_obj = this.Signature.SourceView;
                }
                else
                {
                    return_obj = GlassUtils.FindFieldSourceView(this.DescriptorString);
                }
                return return_obj;
            }
        }

        [XmlAttribute(AttributeName = "id")]
        public int Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// Internal so VerificationTypeModel can store Unknown without the setter's exception.
        /// </summary>
        internal VariableType variableType;
        [XmlAttribute(AttributeName = "variable_type")]
        public VariableType VariableType
        {
            get { return this.variableType; }
            // Unknown is rejected, and This forces the name "this" and slot 0, overwriting any
            // name and id set before.
            set
            {
                if (value == VariableType.Unknown)
                {
                    throw new InvalidOperationException("A variable can only have a type of Unknown when it is not fully initialized.");
                }

                if (value == VariableType.This)
                {
                    this.Name = "this";
                    this.Id = 0;
                }

                this.variableType = value;
            }
        }

        [XmlIgnore]
        public VariableKey Key
        {
            // Built fresh from name and scope on each read. Slot id and code range play no part.
            get { return new VariableKey(this.Name, this.Scope); }
        }

        private List<AnnotationEntry> annotations = new List<AnnotationEntry>();
        [XmlArray(ElementName = "Annotations")]
        public List<AnnotationEntry> Annotations
        {
            get { return annotations; }
            set { annotations = value; }
        }

        [XmlAttribute(AttributeName = "start")]
        public int StartPC { get; set; }

        [XmlAttribute(AttributeName = "last")]
        public int LastPC { get; set; }

        /// <summary>
        /// The variable's place in the LocalVariableTable it was read from, or -1 when no table
        /// named it.
        /// </summary>
        [XmlAttribute(AttributeName = "tableIndex")]
        public int TableIndex { get; set; } = -1;

        /// <summary>
        /// For example, StartPC 4 and LastPC 20 give 16.
        /// </summary>
        [XmlIgnore]
        public int Length { get { return this.LastPC - this.StartPC; } }

        private bool isFinal = false;
        [XmlAttribute(AttributeName = "final")]
        public bool Final
        {
            get { return isFinal; }
            set { isFinal = value; }
        }

        private bool isSynthetic = false;
        [XmlAttribute(AttributeName = "synthetic")]
        public bool Synthetic
        {
            get { return isSynthetic; }
            set { isSynthetic = value; }
        }

        private bool isMandated = false;
        [XmlAttribute(AttributeName = "mandated")]
        public bool Mandated
        {
            get { return isMandated; }
            set { isMandated = value; }
        }
    }
}
