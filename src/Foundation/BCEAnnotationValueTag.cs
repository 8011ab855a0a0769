/*
 * Annotation value tags valued as their tag characters, matching AnnotationValueTag member for
 * member.
 */
namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public enum BCEAnnotationValueTag : int
    {
        /// <summary>
        /// The other members need no cast, since char constants convert to int implicitly.
        /// </summary>
        AnnotationTag = (int)'@',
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
