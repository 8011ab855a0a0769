namespace RENSAREN.VALMELOR.LookingGlass
{
    // Treat as final. Only here to enable array-like extension
    public interface HasVerificationType
    {
        /// <summary>
        /// Only a getter is declared, so implementers expose the verification type read-only.
        /// </summary>
        VerificationTypeModel VerificationTypeModel { get; }
    }

}
