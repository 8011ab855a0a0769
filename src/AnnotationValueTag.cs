/*
 * Annotation element value kinds, each valued as its one-character tag, with lowercase tags for
 * class, enum and string.
 */
namespace RENSAREN.VALMELOR.LookingGlass
{
    public enum AnnotationValueTag : int
    {
        AnnotationTag = '@',
        ArrayTag = '[',
        ByteTag = 'B',
        CharTag = 'C',
        DoubleTag = 'D',
        FloatTag = 'F',
        IntegerTag = 'I',
        LongTag = 'J',
        ShortTag = 'S',
        BooleanTag = 'Z',
        ClassTag = 'c',
        EnumTag = 'e',
        StringTag = 's',
    }
}
