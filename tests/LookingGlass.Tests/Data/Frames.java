// Methods whose stack map frames the writer must generate right: each case once made a frame
// that the JVM rejected.
public class Frames {
    // A long stored over a slot pair whose upper slot held a reference.
    static String longOverReference(int k) {
        { Object a = "a"; Object b = "b"; if (k > 50) return a.toString() + b; }
        long x = k;
        String s = "";
        for (int i = 0; i < k; i++) s += x;
        return s;
    }

    // A long[] parameter takes one slot.
    static boolean isClear(long[] bits, int i) {
        return (bits[i >> 6] & (1L << i)) == 0;
    }

    // An element loaded from an array typed by checkcast keeps the element class.
    static int fromCastArray(Object o, int i) {
        String[] a = (String[]) o;
        String s = i < a.length ? a[i] : null;
        return s == null ? -1 : s.length();
    }

    // A try range that starts at a branch target right after a throw.
    static int rangeAfterThrow(Object o) {
        String s;
        if (o instanceof String) s = (String) o;
        else throw new IllegalArgumentException();
        try { return Integer.parseInt(s); } catch (RuntimeException e) { return s.length(); }
    }

    // A handler that ends in athrow, with a later "aload; areturn" of a slot that held an Object in its range.
    static String handlerEndsInThrow(Object lock, int k) {
        { Object o = lock; synchronized (o) { k++; } }
        String r = "v" + k;
        return r;
    }

    // The returned slot is unset over the guarded range and set in the handler.
    static Object assignedInHandler(String s) {
        Object r;
        try { String t = s.trim(); r = t; } catch (RuntimeException e) { r = "none"; }
        return r;
    }

    // The returned slot holds a narrower class than the return type over the guarded range.
    static CharSequence narrowerInHandler(String s, int k) {
        String r = s;
        try { r = s.substring(k); } catch (RuntimeException e) { r = r.trim(); }
        return r;
    }

    // Two different reference arrays join to an array, not to java/lang/Object.
    static int joinedArrays(int k) {
        Object[] a = k > 0 ? new String[1] : new Integer[2];
        return a.length;
    }

    public static void main(String[] args) {
        System.out.println(longOverReference(3) + " " + longOverReference(60));
        System.out.println(isClear(new long[] { 5L }, 0) + " " + isClear(new long[] { 5L }, 1));
        System.out.println(fromCastArray(new String[] { "abc" }, 0) + " " + fromCastArray(new String[0], 0));
        System.out.println(rangeAfterThrow("12") + " " + rangeAfterThrow("x"));
        System.out.println(handlerEndsInThrow(new Object(), 1));
        System.out.println(assignedInHandler("  a ") + " " + assignedInHandler(null));
        System.out.println(narrowerInHandler(" ab ", 1) + "|" + narrowerInHandler(" ab ", 9) + "|");
        System.out.println(joinedArrays(1) + " " + joinedArrays(0));
    }
}
