/*
 * Kinds a template argument can take, with Constant at zero.
 */
namespace RENSAREN.VALMELOR.LookingGlass
{
    public enum TemplateArgumentTypes
    {
        Constant,
        Variable,
        Field,
        Static,
        Class,
        ClassMethod,
        InstanceMethod
    }
}
