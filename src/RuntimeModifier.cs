/*
 * Tests JVM access flag bits: each Is* method masks its argument with one constant and reports
 * whether the bit is set. Several constants share a bit because the meaning depends on whether a
 * class, method, field, module or requires entry is being read. Example: 0x0029 makes IsPublic and
 * IsStatic true, and its 0x0020 bit also makes IsSuper, IsSynchronized, IsOpen and IsTransitive
 * true. The caller must know which kind of item the flags came from.
 */
namespace RENSAREN.VALMELOR.LookingGlass;
public class RuntimeModifier {
    public static bool IsPublic(int mod) {
        return (mod & PUBLIC) != 0;
    }
    public static bool IsPrivate(int mod) {
          return (mod & PRIVATE) != 0;
  }
  public static bool IsProtected(int mod) {
          return (mod & PROTECTED) != 0;
  }
  public static bool IsStatic(int mod) {
          return (mod & STATIC) != 0;
  }
  public static bool IsFinal(int mod) {
          return (mod & FINAL) != 0;
  }
  public static bool IsSynchronized(int mod) {
          return (mod & SYNCHRONIZED) != 0;
  }
  public static bool IsVolatile(int mod) {
          return (mod & VOLATILE) != 0;
  }
  public static bool IsTransient(int mod) {
          return (mod & TRANSIENT) != 0;
  }
  public static bool IsNative(int mod) {
          return (mod & NATIVE) != 0;
  }
  public static bool IsInterface(int mod) {
          return (mod & INTERFACE) != 0;
  }
  public static bool IsAbstract(int mod) {
          return (mod & ABSTRACT) != 0;
  }
  public static bool IsStrict(int mod) {
          return (mod & STRICT) != 0;
  }
  public static bool IsVararg(int mod) {
          return (mod & VARARG) != 0;
  }
  public static bool IsSynthetic(int mod) {
          return (mod & SYNTHETIC) != 0;
  }
  public static bool IsAnnotation(int mod) {
          return (mod & ANNOTATION) != 0;
  }
  public static bool IsEnum(int mod) {
          return (mod & ENUM) != 0;
  }
  public static bool IsBridge(int mod) {
          return (mod & BRIDGE) != 0;
  }
  /// <summary>
  /// Masks with MANDATED, which has the same 0x8000 value as MODULE, so the result matches a MODULE
  /// test.
  /// </summary>
  public static bool IsModule(int mod) {
          return (mod & MANDATED) != 0;
  }
  public static bool IsMandated(int mod) {
          return (mod & MANDATED) != 0;
  }
  public static bool IsOpen(int mod) {
          return (mod & OPEN) != 0;
  }
  public static bool IsTransitive(int mod) {
          return (mod & TRANSITIVE) != 0;
  }
  public static bool IsStaticPhase(int mod) {
          return (mod & STATIC_PHASE) != 0;
  }
  public static bool IsSuper(int mod) {
          return (mod & SUPER) != 0;
  }
  public const int PUBLIC = 0x0001;
  public const int PRIVATE = 0x0002;
  public const int PROTECTED = 0x0004;
  public const int STATIC = 0x0008;
  public const int FINAL = 0x0010;
  /// <summary>
  /// SUPER, SYNCHRONIZED, OPEN and TRANSITIVE are one bit; so are VOLATILE, BRIDGE and
  /// STATIC_PHASE, VARARG and TRANSIENT, and MODULE and MANDATED.
  /// </summary>
  public const int SUPER = 0x0020;
  public const int SYNCHRONIZED = 0x0020;
  public const int OPEN = 0x0020;
  public const int TRANSITIVE = 0x0020;
  public const int VOLATILE = 0x0040;
  public const int BRIDGE = 0x0040;
  public const int STATIC_PHASE = 0x0040;
  public const int VARARG = 0x0080;
  public const int TRANSIENT = 0x0080;
  public const int NATIVE = 0x0100;
  public const int INTERFACE = 0x0200;
  public const int ABSTRACT = 0x0400;
  public const int STRICT = 0x0800;
  public const int SYNTHETIC = 0x1000;
  public const int ANNOTATION = 0x2000;
  public const int ENUM = 0x4000;
  public const int MODULE = 0x8000;
  public const int MANDATED = 0x8000;
}
