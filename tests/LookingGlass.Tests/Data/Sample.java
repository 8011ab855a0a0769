import java.util.function.IntSupplier;

public class Sample implements IntSupplier {
    public static final int INT_CONST = 42;
    public static final long LONG_CONST = 1234567890123L;
    public static final float FLOAT_CONST = 1.5f;
    public static final double DOUBLE_CONST = 2.25;
    public static final String STRING_CONST = "hello";
    static int counter;
    private int value;

    public Sample(int value) {
        this.value = value;
        counter++;
    }

    public int getAsInt() {
        return value;
    }

    static String name(int day) {
        switch (day) {
            case 0: return "zero";
            case 1: return "one";
            case 2: return "two";
            default: return "many";
        }
    }

    static int sparse(int key) {
        switch (key) {
            case 10: return 1;
            case 1000: return 2;
            case 100000: return 3;
            default: return 0;
        }
    }

    static int divide(int a, int b) {
        try {
            return a / b;
        } catch (ArithmeticException e) {
            return -1;
        } finally {
            counter++;
        }
    }

    static double sum(int[] numbers) {
        long total = 0;
        double scale = 0.5;
        for (int i = 0; i < numbers.length; i++) {
            total += numbers[i];
        }
        return total * scale;
    }

    public static void main(String[] args) {
        int[] numbers = new int[5];
        for (int i = 0; i < numbers.length; i++) {
            numbers[i] = i * INT_CONST;
        }
        System.out.println(sum(numbers));
        System.out.println(name(1) + " " + name(7));
        System.out.println(sparse(1000) + " " + sparse(5));
        System.out.println(divide(7, 2) + " " + divide(1, 0));
        System.out.println(new Sample(3).getAsInt() + " " + counter);
        System.out.println(LONG_CONST + " " + FLOAT_CONST + " " + DOUBLE_CONST + " " + STRING_CONST);
    }
}
