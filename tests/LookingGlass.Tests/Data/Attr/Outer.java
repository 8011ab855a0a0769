/** Inner, nested, anonymous and local classes; a record; a sealed interface with permitted subclasses. */
public class Outer {
    private int count = 1;

    sealed interface Shape permits Circle, Square {}
    record Circle(double r) implements Shape {}
    static final class Square implements Shape {
        final double side;
        Square(double side) { this.side = side; }
    }

    record Pair<A, B>(A first, @Note("sec") B second) {
        Pair {
            if (first == null) throw new IllegalArgumentException();
        }
    }

    class Inner {
        int get() { return count + 1; }
    }

    static class Nested {
        static String name() { return "nested"; }
    }

    static double area(Shape s) {
        if (s instanceof Circle c) return 3 * c.r() * c.r();
        return ((Square) s).side * ((Square) s).side;
    }

    public static void main(String[] args) {
        Outer o = new Outer();
        Inner in = o.new Inner();
        Runnable anon = new Runnable() {
            public void run() { System.out.println("anon " + in.get()); }
        };
        anon.run();
        class Local {
            String say() { return "local " + Nested.name(); }
        }
        System.out.println(new Local().say());
        System.out.println(area(new Circle(1)) + area(new Square(2)));
        System.out.println(new Pair<>("k", 5));
    }
}
