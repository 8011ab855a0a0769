namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// The SignatureHolder states that (1) a type has a side-effect attribute and (2) it exposes
    /// whether a SERIF "CSigNode"-style FORMAL signature is in place. If this is true, then there will 
    /// be runtime execution checks to provide some level of type-safety on the underlying structures.
    /// </summary>
    public interface SignatureHolder : AttributeHolder
    {
        /// <summary>
        /// The raw signature string.
        /// </summary>
        string Signature { get; set; }
    }

}
