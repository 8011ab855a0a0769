/*
 * Type codes valued as their JVM descriptor characters, plus 'T' for type variables; NONE has
 * value zero.
 */
namespace RENSAREN.VALMELOR.LookingGlass
{
    public enum DescriptorCode
    {
        NONE = (int)'\0',
        OBJECT = (int)'L',
        BOOLEAN = (int)'Z',
        BYTE = (int)'B',
        CHAR = (int)'C',
        DOUBLE = (int)'D',
        FLOAT = (int)'F',
        INTEGER = (int)'I',
        LONG = (int)'J',
        SHORT = (int)'S',
        VOID = (int)'V',
        TYPEVAR = (int)'T'
    }
}
