/*
 * Signature parsed from internal or source-view text, clearable, with an Active flag and
 * Representation string.
 */
namespace RENSAREN.VALMELOR.LookingGlass
{
    public interface ISignature
    {
        void InternalFormatParse(string definition);
        void SourceViewFormatParse(string sourceView);
        void Clear();
        bool Active { get; set; }
        string Representation { get; set; }
    }
}
