import java.util.function.LongConsumer;

public class Joins {
    interface Sink { void begin(long size, int extra); }

    static class Counter implements Sink {
        long total;
        public void begin(long size, int extra) { total += size + extra; }
    }

    final Runnable hello;

    Joins() {
        hello = new Runnable() {
            public void run() { System.out.println("made in a constructor"); }
        };
    }

    static <T> T[] grow(T[] a, int n) {
        T[] r = a.length >= n ? a : (T[]) java.lang.reflect.Array.newInstance(a.getClass().getComponentType(), n);
        return r;
    }

    static boolean same(Object a, Object b) {
        return a == null ? b == null : a.equals(b);
    }

    static int clamp(float f) {
        int v = f < 100f ? (int) f : 100;
        double d = v > 50 ? v : 0.5;
        return v + (int) d;
    }

    static double negativeZero() {
        return -0.0;
    }

    static float negativeZeroF() {
        return -0.0f;
    }

    static int cube(int n, byte[] src) {
        short[][][] a = new short[n][n][];
        byte[] dst = new byte[src.length];
        System.arraycopy(src, 0, dst, 0, src.length);
        return a.length + dst.length;
    }

    static String parse(String s) {
        try {
            return "n" + Integer.parseInt(s.trim());
        } catch (NumberFormatException | NullPointerException e) {
            return e.getClass().getSimpleName();
        }
    }

    public static void main(String[] args) {
        new Joins().hello.run();
        System.out.println(1 / negativeZero() + " " + 1 / negativeZeroF() + " " + cube(2, new byte[3]));
        Sink sink = new Counter();
        sink.begin(40L, 2);
        System.out.println(grow(new String[] { "a" }, 3).length + " " + same(null, null) + " " + same("x", "y"));
        System.out.println(clamp(7.9f) + " " + clamp(300f) + " " + parse(" 12") + " " + parse(null) + " " + parse("z"));
        System.out.println(String[].class.getSimpleName() + " " + ((Counter) sink).total + " " + (args.length + 4294967296L));
    }
}
