import java.lang.annotation.*;

/** Annotation type with defaults; runtime visible. */
@Retention(RetentionPolicy.RUNTIME)
@Target({ElementType.TYPE, ElementType.FIELD, ElementType.METHOD, ElementType.PARAMETER, ElementType.TYPE_USE})
public @interface Note {
    String value() default "none";
    int level() default 1;
    ElementType kind() default ElementType.FIELD;
    Class<?> type() default Object.class;
    String[] tags() default {"a", "b"};
    Retention meta() default @Retention(RetentionPolicy.CLASS);
}
