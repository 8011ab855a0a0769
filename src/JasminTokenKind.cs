/*
 * Jasmin token kinds; declared without a modifier, so internal to this assembly.
 */
namespace RENSAREN.VALMELOR.LookingGlass
{
    enum JasminTokenKind
    {
        Word,
        Directive,
        Label,
        StringLiteral,
        IntegerLiteral,
        LongLiteral,
        FloatLiteral,
        DoubleLiteral,
        Newline,
        EndOfInput
    }
}
