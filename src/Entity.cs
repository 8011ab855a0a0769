/*
 * Models a named class member whose access and other flags live in one integer bit set. Each flag
 * is exposed as a bool property that XML serialization reads and writes as an attribute. Every
 * bool setter goes through SetModifier, so the integer and the attributes stay in step, while the
 * raw Modifiers value itself is kept out of the XML. Annotation lists are held alongside and
 * serialized as elements. RenderModifiersString turns the set bits back into words, and ToString
 * and subclasses build on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public class Entity : AnnotationHolder
    {
        private static bool direct = false;
        public static bool Direct
        {
            get { return Entity.direct; }
            set { Entity.direct = value; }
        }
        /// <summary>
        /// Backs FieldType. It starts true, and subclasses may override the property.
        /// </summary>
        private bool field = true;
        /// <summary>
        /// Copies only the modifier bits and the name. Annotations, type annotations and this
        /// instance's FieldType and ClassType flags stay as they were.
        /// </summary>
        public void Absorb(Entity source)
        {
            this.Modifiers = source.Modifiers;
            this.Name = source.Name;
        }


        public void AddAnnotation(AnnotationEntry annotation)
        {
            annotations.Add(annotation);
        }

        /// <summary>
        /// List.Remove drops only the first equal entry and does nothing when none matches.
        /// </summary>
        public void RemoveAnnotation(AnnotationEntry annotation)
        {
            annotations.Remove(annotation);
        }

        public void AddTypeAnnotation(TypeAnnotationEntry annotation)
        {
            typeAnnotations.Add(annotation);
        }

        public void RemoveTypeAnnotation(TypeAnnotationEntry annotation)
        {
            typeAnnotations.Remove(annotation);
        }

        private List<AnnotationEntry> annotations = new List<AnnotationEntry>();
        [XmlArray(ElementName = "Annotations")]
        public List<AnnotationEntry> Annotations
        {
            get { return annotations; }
            // AddAnnotation and RemoveAnnotation work on whatever list was last assigned here.
            set { annotations = value; }
        }

        private List<TypeAnnotationEntry> typeAnnotations = new List<TypeAnnotationEntry>();
        [XmlArray(ElementName = "TypeAnnotations")]
        public List<TypeAnnotationEntry> TypeAnnotations
        {
            get { return typeAnnotations; }
            set { typeAnnotations = value; }
        }

        private String name;
        [XmlAttribute(AttributeName = "name")]
        public virtual String Name
        {
            get { return name; }
            set { name = value; }
        }

        [XmlIgnore]
        public virtual bool FieldType
        {
            get { return field; }
            set { field = value; }
        }

        private bool clazz = false;
        [XmlIgnore]
        public virtual bool ClassType
        {
            get { return clazz; }
            set { clazz = value; }
        }

        /// <summary>
        /// Holds one bit per flag. Each bool property below tests or changes its own
        /// RuntimeModifier bit through this value.
        /// </summary>
        protected int modifiers = 0;
        [XmlIgnore]
        public virtual int Modifiers
        {
            get { return modifiers; }
            set { modifiers = value; }
        }

        [XmlAttribute(AttributeName = "final")]
        public virtual bool Final
        {
            get { return RuntimeModifier.IsFinal(modifiers); }
            set { this.SetModifier(value, RuntimeModifier.FINAL); }
        }

        [XmlAttribute(AttributeName = "private")]
        public virtual bool Private
        {
            get { return RuntimeModifier.IsPrivate(modifiers); }
            // Setting true also clears the public and protected bits, so at most one of the three
            // access bits stays set. Setting false clears only the private bit. For example,
            // Public = true followed by Private = true leaves only the private bit among the
            // three.
            set
            {
                this.SetModifier(value, RuntimeModifier.PRIVATE);
                if (value == true)
                {
                    this.SetModifier(false, RuntimeModifier.PUBLIC);
                    this.SetModifier(false, RuntimeModifier.PROTECTED);
                }
            }
        }

        [XmlAttribute(AttributeName = "protected")]
        public virtual bool Protected
        {
            get { return RuntimeModifier.IsProtected(modifiers); }
            // Same rule as Private: true clears public and private, false clears only protected.
            set
            {
                this.SetModifier(value, RuntimeModifier.PROTECTED);
                if (value == true)
                {
                    this.SetModifier(false, RuntimeModifier.PUBLIC);
                    this.SetModifier(false, RuntimeModifier.PRIVATE);
                }
            }
        }

        [XmlAttribute(AttributeName = "public")]
        public virtual bool Public
        {
            get { return RuntimeModifier.IsPublic(modifiers); }
            // Same rule as Private: true clears protected and private, false clears only public.
            set
            {
                this.SetModifier(value, RuntimeModifier.PUBLIC);
                if (value == true)
                {
                    this.SetModifier(false, RuntimeModifier.PROTECTED);
                    this.SetModifier(false, RuntimeModifier.PRIVATE);
                }
            }
        }

        [XmlAttribute(AttributeName = "static")]
        public virtual bool Static
        {
            get { return RuntimeModifier.IsStatic(modifiers); }
            set { this.SetModifier(value, RuntimeModifier.STATIC); }
        }

        [XmlAttribute(AttributeName = "synthetic")]
        public bool Synthetic
        {
            get { return RuntimeModifier.IsSynthetic(modifiers); }
            set { this.SetModifier(value, RuntimeModifier.SYNTHETIC); }
        }


        /// <summary>
        /// Sets or clears every bit of focus in modifiers and leaves all other bits untouched. For
        /// example, with modifiers 0b0110 and focus 0b0100, flag false gives 0b0010 and flag true
        /// gives 0b0110 again.
        /// </summary>
        protected void SetModifier(bool flag, int focus)
        {
            if (flag == true)
            {
                modifiers |= focus;
            }
            else
            {
                modifiers &= ~focus;
            }
        }


        /// <summary>
        /// Writes the flags in a fixed order: public, protected, private, static, final, synthetic.
        /// The separator goes only between words, so nothing comes before the first or after the
        /// last, and an entity with none of these bits yields an empty string. With public and
        /// static set and "," the result is "public,static".
        /// </summary>
        public virtual string RenderModifiersString(String sepStr)
        {
            StringBuilder buf = new StringBuilder();
            bool addSep = false;
            if (Public)
            {
                buf.Append("public");
                addSep = true;
            }
            if (Protected)
            {
                if (addSep == true)
                {
                    buf.Append(sepStr);
                }
                buf.Append("protected");
                addSep = true;
            }
            if (Private)
            {
                if (addSep == true)
                {
                    buf.Append(sepStr);
                }
                buf.Append("private");
                addSep = true;
            }
            if (Static)
            {
                if (addSep == true)
                {
                    buf.Append(sepStr);
                }
                buf.Append("static");
                addSep = true;
            }
            if (Final)
            {
                if (addSep == true)
                {
                    buf.Append(sepStr);
                }
                buf.Append("final");
                addSep = true;
            }
            if (Synthetic)
            {
                if (addSep == true)
                {
                    buf.Append(sepStr);
                }
                buf.Append("synthetic");
                addSep = true;
            }
            return buf.ToString();
        }

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();

            // AppendLine ends the name line, so the output has two lines, such as "Name: x" and
            // then "Modifiers: public,final".
            buf.AppendLine("Name: " + this.Name);
            buf.Append("Modifiers: ");
            buf.Append(this.RenderModifiersString(","));

            return buf.ToString();
        }
    }
}
