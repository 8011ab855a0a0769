import java.lang.annotation.*;

/** Annotation type kept in the class file only (runtime invisible). */
@Retention(RetentionPolicy.CLASS)
@Target({ElementType.TYPE, ElementType.FIELD, ElementType.METHOD, ElementType.PARAMETER, ElementType.TYPE_USE})
public @interface Hidden {
    int value() default 0;
}
