import java.lang.annotation.Retention;
import java.lang.annotation.RetentionPolicy;
import java.util.ArrayList;
import java.util.List;

public class XmlSample {
    public static final int LIMIT = 4;
    public static final String GREETING = "hi";
    // A byte constant is stored as an int; a string constant holds a line end.
    public static final byte SMALL = 7;
    public static final String LINES = "a\r\nb";
    // NaN as Java writes it: read as a constant here and through the field.
    public static final double NOTHING = Double.NaN;
    static long total;
    private final List<String> names = new ArrayList<>();

    @Deprecated
    public XmlSample add(String name) {
        names.add(name);
        return this;
    }

    @Note(value = Counter.class, level = Level.HIGH)
    static int divide(int a, int b) {
        try {
            return a / b;
        } catch (ArithmeticException e) {
            return -1;
        } finally {
            total++;
        }
    }

    static double average(int[] values) {
        long sum = 0;
        for (int i = 0; i < values.length; i++) {
            sum += values[i];
        }
        return values.length == 0 ? 0.0 : (double) sum / values.length;
    }

    enum Level { LOW, HIGH }

    @Retention(RetentionPolicy.RUNTIME)
    @interface Note {
        Class<?> value();
        Level level() default Level.LOW;
    }

    static class Counter {
        int count;
        void tick() { count++; }
    }

    public static void main(String[] args) throws Exception {
        int[] values = new int[LIMIT];
        for (int i = 0; i < values.length; i++) {
            values[i] = i * 3;
        }
        Counter c = new Counter();
        c.tick();
        System.out.println(average(values));
        System.out.println(divide(7, 2));
        System.out.println(divide(1, 0));
        System.out.println(new XmlSample().add(GREETING).names.size());
        System.out.println(total + c.count);
        System.out.println(Level.valueOf("HIGH").ordinal() + Level.values().length);
        Note note = XmlSample.class.getDeclaredMethod("divide", int.class, int.class).getAnnotation(Note.class);
        System.out.println(note.value().getSimpleName());
        System.out.println(note.level());
        System.out.println(Double.doubleToRawLongBits(NOTHING) + " " + Double.doubleToRawLongBits(XmlSample.class.getField("NOTHING").getDouble(null)));
    }
}
