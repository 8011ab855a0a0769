import java.util.List;

/** Interface methods called with invokestatic and invokespecial, and frames with an uninitialized object or 'this'. */
public class Calls {
    interface Greeter {
        static String hello(String who) { return "hello " + who; }
        private String mark() { return "!"; }
        default String shout(String who) { return hello(who) + mark(); }
    }

    static class Loud implements Greeter {
        public String shout(String who) { return Greeter.super.shout(who).toUpperCase(); }
    }

    static class Box {
        final int v;
        Box(int v) { this.v = v; }
        Box(boolean one) { this(one ? 1 : 2); }
    }

    public static void main(String[] args) {
        System.out.println(List.of("a", "b"));
        System.out.println(new Loud().shout("x"));
        System.out.println(new Box(args.length > 0 ? 1 : 2).v + " " + new Box(args.length == 0).v);
    }
}
