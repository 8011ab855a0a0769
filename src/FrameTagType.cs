/*
 * Stack map frame kinds as ordinals 0 to 6, not class-file frame_type byte values.
 */
namespace RENSAREN.VALMELOR.LookingGlass
{
    public enum FrameTagType
    {
        Same = 0,
        SameLocalsOneStackItem = 1,
        SameLocalsOneStackItemExtended = 2,
        Chop = 3,
        SameFrameExtended = 4,
        Append = 5,
        FullFrame = 6
    }
}
