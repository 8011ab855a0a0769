/** Kept frames that lie further than 63 bytes apart once the code is written again with ldc_w for ldc. */
public class Far {
    static String last = "";

    static String m(String s) { last = last + s.length(); return s; }

    static void pad() {
        m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p");
        m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p");
        m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p");
        m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p");
        m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p");
        m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p");
        m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p");
        m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p");
        m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p");
        m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p"); m("p");
    }

    public static void main(String[] args) {
        pad();
        try {
            m("a0"); m("a1"); m("a2"); m("a3"); m("a4"); m("a5"); m("a6"); m("a7"); m("a8");
        } catch (RuntimeException e) {
            throw new Error(e);
        }
        System.out.println(last);
    }
}
