/*
 * Integer codes for the kinds of operand an instruction can take, such as byte, short, label, wide
 * label, class, constant or method spec. 0 marks an unknown kind.
 */
namespace RENSAREN.VALMELOR.LookingGlass.Foundation;

public class ArgumentTypes
{
   public const int UNKNOWN = 0;
   public const int VARIABLE = 1;
   public const int BYTE = 2;
   public const int SHORT = 3;
   public const int INTEGER = 4;
   public const int LABEL = 5;
   public const int WIDE_LABEL = 6;
   public const int METHOD_SPEC = 7;
   public const int INTERFACE_METHOD_SPEC = 8;
   public const int FIELD_SPEC = 9;
   public const int CLASS = 10;
   public const int SMALL_CLASS = 11;
   public const int CONSTANT = 12;
   public const int WIDE_CONSTANT = 13;
   public const int KEY = 14;
   public const int INVOKE_DYNAMIC_SPEC = 15;
}
