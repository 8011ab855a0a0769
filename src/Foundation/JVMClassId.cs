/*
 * Wraps one class name and derives other forms of it on each read: slash form, field descriptor,
 * relative .class path, a class$ field name and the simple name. Nothing is cached, so setting
 * FullClassName changes every derived value.
 */
namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public class JVMClassId
    {
        private string fullClassName;

        public JVMClassId(string fullClassName) { this.fullClassName = fullClassName; }

        public JVMClassId(BCEClass clazz) { fullClassName = clazz.Name; }

        public string FullClassName
        {
            get
            {
                return fullClassName;
            }

            set { fullClassName = value; }
        }

        public string InternalClassName { get { return BCEUtils.InternalClassName(fullClassName); } }

        public string AsFieldDescriptor { get { return BCEUtils.GenDescriptor(fullClassName); } }

        public string NormalSubpath
        {
            get
            {
                char delim = Path.DirectorySeparatorChar;
                // With '/' as the separator, "a.b.C" gives "a/b/C.class".
                return InternalClassName.Replace('/', delim) + ".class";
            }
        }

        /// <summary>
        /// "a.b.C" gives "class$a$b$C".
        /// </summary>
        public string InternalAccessField { get { String cname = InternalClassName.Replace('/', '$'); return "class$" + cname; } }

        public string SimpleName { get { return BCEUtils.FindSimpleClassName(fullClassName); } }
    }
}
