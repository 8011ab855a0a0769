/*
 * Special JVM method names for instance constructors and static initializers.
 */
namespace RENSAREN.VALMELOR.LookingGlass
{
    public static class Constants
    {
        public const string CONSTRUCTOR_NAME = "<init>";
        public const string STATIC_INIT_NAME = "<clinit>";
    }
}
