import java.util.*;

/** Visible, invisible, parameter and type-use annotations; generics; lambdas; string concatenation; branches; an instance constant. */
@Note(value = "cls", level = 2, tags = {"x"})
@Hidden(3)
public class Annotated<T extends Comparable<T>> extends @Note("sup") Object {
    @Note @Hidden
    private List<@Note("elem") String> names = new ArrayList<>();

    @Deprecated
    private T best;

    final int width = 3;

    @Deprecated
    @Hidden(7)
    public @Note("ret") String greet(@Note("p") String who, @Hidden int times, T other) throws @Note("ex") IllegalStateException {
        @Note("local") String s = (@Note("cast") String) (Object) "";
        for (int i = 0; i < times; i++) {
            s = s + who + i;
        }
        if (other != null && (best == null || other.compareTo(best) > 0)) {
            best = other;
        }
        return s;
    }

    /** Two generic locals with one name and slot, told apart by their ranges. */
    static int sizes(boolean list) {
        if (list) {
            List<String> l = new ArrayList<>();
            return l.size();
        }
        Set<Integer> l = new HashSet<>();
        return l.size();
    }

    public static void main(String[] args) {
        Annotated<String> a = new Annotated<>();
        a.names.add("z");
        a.names.add("b");
        a.names.sort((x, y) -> x.compareTo(y));
        java.util.function.Function<String, Integer> len = String::length;
        Runnable r = () -> System.out.println("run " + args.length);
        r.run();
        System.out.println(a.greet("w", 2, "q") + " " + a.names + " " + a.best + len.apply("abc"));
    }
}
