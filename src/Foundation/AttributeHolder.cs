using System;
using System.Linq;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// All Attribute class instances are equipped to provide code representation. A class collection of
    /// attributes are needed to support the highly-recursive, one-to-one 'containment' diagram. Class
    /// collections of attributes are inherited by; 
    /// 
    ///     ClassModel
    ///     FieldModel
    ///     MethodModel
    ///     CodeAttributeModel
    ///     AnnotationModel
    ///     
    /// (1) AttributeHolder usage
    /// 
    ///     Several attribute collectors take attribute types belonging to the same part of the
    ///     "containment" diagram. These will use; SignatureHolder, CodeHolder, AnnotationHolder,
    ///     SeClassMethodhHolder, BootstrapMethodHolder, ExceptionTableHolder.
    ///     
    /// (2) SignatureHolder usage
    /// 
    ///     Generally, a structure defined by the JVM DBF can be polymorphically described by a signature.
    ///     This means that the underlying structure allows for the definition to take place at runtime. In
    ///     most cases the constraints on typing are relaxed to allow for descriptor polymorphysim (a useful
    ///     form of load time type checking) rather than true polymorphism (which is implemented in Jasmin
    ///     and reliable for the most part. The BCE, requires type definitions in order to mritely some
    ///     work ... but whatever we want to write in Jasmin will still verify... after we're done with type
    ///     polymorphism we need to go to the lower strata, ie draw inspiration from Jasmin templates.
    /// </summary>
    public interface AttributeHolder
    {
        /// <summary>
        /// Attributes is an array, so adding or removing presumably replaces the array rather than
        /// growing it in place.
        /// </summary>
        void AddAttribute(AttributeInfo attr);
        void RemoveAttribute(AttributeInfo rattinfo);
        /// <summary>
        /// Looks up by attribute name. What happens on no match or on duplicate names is left to
        /// implementers.
        /// </summary>
        AttributeInfo FindAttribute(string name);
        void RemoveAttributeByName(string name);
        AttributeInfo[] Attributes { get; set; }
    }

}
