/*
 * Tests ClassEditor by reading class files that are either committed or compiled with javac,
 * changing them, and writing them back. Each test builds its own editor, from bytes in the
 * constructor or through Input, and writes it with Output, Bytes or WriteToDirectory; one test
 * goes through ModelFileIO instead. Results are checked by comparing disassembly text, by javap
 * accepting the bytes, or by running the written class on the JVM and comparing what it prints. A
 * JDK tool that exits with an error fails the test through TestData.Run.
 */
using RENSAREN.VALMELOR.LookingGlass;
using RENSAREN.VALMELOR.LookingGlass.Foundation;
using Xunit;

namespace LookingGlass.Tests
{
    public class ClassEditorTests
    {
        [Fact]
        public void InputOutputInputKeepsTheClass()
        {
            byte[] original = File.ReadAllBytes(TestData.Path("Sample.class"));
            ClassEditor first = new ClassEditor();
            first.Input(original);
            MemoryStream written = new MemoryStream();
            // Output fills the stream, so the second editor reads exactly the bytes the first one
            // produced, and comparing their listings checks a read-write-read cycle.
            first.Output(written);

            ClassEditor second = new ClassEditor();
            second.Input(written.ToArray());

            // Disassembled labels are numbered on from one listing to the next.
            Func<ClassEditor, string> shown = ce => System.Text.RegularExpressions.Regex.Replace(ce.ToString(), "label_[0-9]+(:?) *", "label$1 ");
            // The regex turns both "label_12: " and "label_40" into "label: " and "label ", so
            // only instructions and operands are compared.
            Assert.Equal(shown(first), shown(second));
            Assert.Contains("Sample", second.ToString());
            // javap accepting the written bytes as class Sample shows that the output is a class
            // file the JDK can parse, not only one this library reads back.
            Assert.Contains("class Sample", TestData.Javap(written.ToArray()));
        }

        [Fact]
        public void TruncatedClassThrowsArgumentException()
        {
            byte[] original = File.ReadAllBytes(TestData.Path("Sample.class"));
            // The first half of the file stands for cut-off input; Assert.Throws needs exactly
            // ArgumentException, not a subclass or some other exception.
            Assert.Throws<ArgumentException>(() => new ClassEditor().Input(original[..(original.Length / 2)]));
        }

        [Fact]
        public void ALargeClassReadAndWrittenSharesItsConstantsAndRuns()
        {
            // 20 methods of 500 System.out.print("a"); each: a pool entry per use would pass 65535
            string body = string.Concat(Enumerable.Repeat(" System.out.print(\"a\");", 500));
            // main calls m0 and m19, which print 500 "a" each, so a correct copy prints exactly
            // 1000 characters and both the first and the last method must survive.
            string source = "public class Big { public static void main(String[] a) { m0(); m19(); }\n"
                + string.Concat(Enumerable.Range(0, 20).Select(i => "static void m" + i + "() {" + body + " }\n")) + "}";
            string original = Path.Combine(TestData.Compile("Big", source), "Big.class");
            string dir = TestData.TempDir();
            // The class is loaded and saved through ModelFileIO into a fresh directory, and only
            // that directory is on the JVM's class path.
            ModelFileIO.Instance.SaveBinary(Path.Combine(dir, "Big.class"), ModelFileIO.Instance.LoadBinary(original));

            Assert.Equal(new string('a', 1000), TestData.Run("java", "-cp", dir, "Big"));
        }

        [Fact]
        public void SignatureSetOnAReadClassReplacesItsSignature()
        {
            // The written directory comes first on the class path, so the rewritten Annotated
            // shadows the original, while the rest of the Attr directory still supplies the other
            // classes.
            ClassEditor ce = new ClassEditor(File.ReadAllBytes(TestData.Path("Attr/Annotated.class")));
            // A generic signature that declares T bounded by Comparable<T>; the class must still
            // load and run, with main's output starting with "run 0".
            ce.Signature = "<T::Ljava/lang/Comparable<TT;>;>Ljava/lang/Object;";
            string dir = TestData.TempDir();
            ce.WriteToDirectory(dir);
            Assert.StartsWith("run 0", TestData.Run("java", "-cp", dir + Path.PathSeparator + TestData.Path("Attr"), "Annotated"));
        }

        [Theory]
        [InlineData("class")]
        [InlineData("method")]
        [InlineData("field")]
        public void AShorterAttributeArrayIsWritten(string holder)
        {
            ClassEditor ce = new ClassEditor(File.ReadAllBytes(TestData.Path("Sample.class")));
            // The holder is the class itself, the main method or the first field, so one theory
            // covers all three places that keep attributes.
            AttributeHolder h = holder == "class" ? ce : holder == "method" ? ce.Methods.Single(m => m.Name == "main") : ce.Fields[0];
            // Dropping the first attribute shortens the array, so the attribute count written must
            // agree with the attributes written for javap to parse the bytes.
            h.Attributes = h.Attributes[1..];
            Assert.Contains("class Sample", TestData.Javap(ce.Bytes));
        }

        [Fact]
        public void RepackageRenamesTheClassesInAnnotations()
        {
            // Mark's Class-valued element appears as a default in Mark, on App, on the nested Box
            // and on a record component, so class names sit in annotation values across several
            // class files.
            string dir = TestData.Compile("App", "package w; import java.lang.annotation.*;\n"
                + "@Retention(RetentionPolicy.RUNTIME) @Target({ ElementType.TYPE, ElementType.RECORD_COMPONENT }) @interface Mark { Class<?> of() default Util.class; }\n"
                + "class Util { @Mark static class Box {} }\n"
                + "record Rec(@Mark(of = Util.Box.class) Util u) {}\n"
                + "@Mark(of = Util.Box.class) public class App { public static void main(String[] a) {\n"
                + "  System.out.print(App.class.getAnnotation(Mark.class).of().getName() + \" \" + Util.Box.class.getAnnotation(Mark.class).of().getName()\n"
                + "    + \" \" + Rec.class.getRecordComponents()[0].getAnnotation(Mark.class).of().getName()); } }");
            string written = TestData.TempDir();
            foreach (string name in new[] { "App", "Mark", "Util", "Util$Box", "Rec" })
            {
                ClassEditor ce = new ClassEditor(File.ReadAllBytes(Path.Combine(dir, "w", name + ".class")));
                // Maps package w to v.moved. Every file is rewritten, and its javap output must
                // contain no descriptor still starting with Lw/.
                ce.Repackage(new Dictionary<string, string> { ["w"] = "v.moved" });
                ce.WriteToDirectory(written);
                Assert.DoesNotContain("Lw/", TestData.Javap(ce.Bytes));
            }

            // -Xverify:all verifies the rewritten classes. The three names come from App's
            // annotation, Box's annotation, which uses the default Util.class, and the record
            // component's annotation.
            Assert.Equal("v.moved.Util$Box v.moved.Util v.moved.Util$Box", TestData.Run("java", "-Xverify:all", "-cp", written, "v.moved.App"));
        }

        [Fact]
        public void RemoveConstantKeepsTheEntriesALambdaUses()
        {
            string dir = TestData.Compile("Lam", "public class Lam { public static void main(String[] a) { Runnable r = () -> {}; r.run(); } }");
            ClassEditor ce = new ClassEditor(File.ReadAllBytes(Path.Combine(dir, "Lam.class")));
            // Constant pool indices start at 1, so this collects the entries numbered 1 through
            // ConstantsCount.
            PoolEntry[] pool = Enumerable.Range(1, ce.ConstantsCount).Select(ce.GetConstant).ToArray();
            // The lambda's invokedynamic entry refers to a NameAndType, and a method handle entry
            // refers to a method; both stay in use, so RemoveConstant must refuse them and return
            // false.
            Assert.False(ce.RemoveConstant(pool.OfType<InvokeDynamicPoolEntry>().Single().NameAndTypeIndex));
            Assert.False(ce.RemoveConstant(pool.OfType<MethodHandlePoolEntry>().First().ReferenceIndex));
        }

        [Fact]
        public void AClassReadWithItsOpcodesIsWrittenBackAndRuns()
        {
            string dir = TestData.Compile("Gen", "public class Gen { public static void main(String[] a) { java.util.function.IntUnaryOperator f = x -> x * 3;\n"
                + "  int s = 0; for (int i = 0; i < 3; i++) s += f.applyAsInt(i); switch (s) { case 8: s = 1; break; case 9: s = 2; break; case 10: s = 3; } System.out.print(s); } }");
            // The flag is set before Input so the code is decoded into opcodes while reading. With
            // f(x) = 3x the loop gives s = 0 + 3 + 6 = 9, and case 9 sets s to 2.
            ClassEditor ce = new ClassEditor { GenerateOpcodesOnInput = true };
            ce.Input(File.ReadAllBytes(Path.Combine(dir, "Gen.class")));
            string written = TestData.TempDir();
            ce.WriteToDirectory(written);
            Assert.Equal("2", TestData.Run("java", "-Xverify:all", "-cp", written, "Gen"));
        }

        [Fact]
        public void MethodsReadWithCodeHaveACodeAttribute()
        {
            ClassEditor ce = new ClassEditor(File.ReadAllBytes(TestData.Path("Sample.class")));
            // Each method read from Sample must report a Code attribute.
            Assert.All(ce.Methods, m => Assert.True(m.HasCodeAttribute));
        }

        [Fact]
        public void RenamingTheClassAndSuperLeavesTheirStringLiterals()
        {
            string dir = TestData.Compile("Hello", "class Base {} class Other {}\n"
                + "public class Hello extends Base { public static void main(String[] a) { System.out.print(\"Hello\"); System.out.print(\"Base\"); } }");
            ClassEditor ce = new ClassEditor(File.ReadAllBytes(Path.Combine(dir, "Hello.class")));
            ce.ClassName = "Renamed";
            // Only the class and superclass references change. The string literals "Hello" and
            // "Base" can share their UTF-8 entries with those names, yet the program must still
            // print "HelloBase".
            ce.SuperClassName = "Other";
            ce.WriteToDirectory(dir);
            Assert.Equal("HelloBase", TestData.Run("java", "-cp", dir, "Renamed"));
        }

        [Fact]
        public void EqualMethodsReadTwiceHashAlike()
        {
            byte[] bytes = File.ReadAllBytes(TestData.Path("Sample.class"));
            // The two editors read the bytes separately, so equal methods are distinct objects;
            // the HashSet lookup needs Equals and GetHashCode to agree across them.
            HashSet<MethodEditor> methods = new HashSet<MethodEditor>(new ClassEditor(bytes).Methods);
            Assert.All(new ClassEditor(bytes).Methods, m => Assert.True(methods.Contains(m)));
        }

        [Fact]
        public void AShortAnnotationValueGivenAsUshortKeepsItsSign()
        {
            string dir = TestData.Compile("Tagged", "import java.lang.annotation.*;\n"
                + "@Retention(RetentionPolicy.RUNTIME) @interface Num { short n(); }\n"
                + "public class Tagged { public static void main(String[] a) { System.out.print(Tagged.class.getAnnotation(Num.class).n()); } }");
            ClassEditor ce = new ClassEditor(File.ReadAllBytes(Path.Combine(dir, "Tagged.class")));
            BCEAnnotationEntry num = new BCEAnnotationEntry { TypeDescriptor = "LNum;" };
            // 40000 as a ushort has the same 16 bits as the short -25536 (40000 - 65536), so Java
            // must read those bits back as a negative value.
            num.Pairs.Add(new BCEAnnotationEntryElementValuePair("n", (ushort)40000));
            // Tagged carries no Num annotation from javac, so the value the JVM reflects can only
            // come from this added attribute.
            ce.AddAttribute(ce.CreateRuntimeVisibleAnnotationsAttribute(new List<BCEAnnotationEntry> { num }));
            ce.WriteToDirectory(dir);
            Assert.Equal("-25536", TestData.Run("java", "-cp", dir, "Tagged"));
        }

        [Fact]
        public void StackEntriesOfFramesWithoutLocalsAreNamed()
        {
            string dir = TestData.Compile("Divide", "public class Divide { static int f(int x) { try { return 10 / x; } catch (ArithmeticException e) { return -1; } } }");
            ClassEditor ce = new ClassEditor(File.ReadAllBytes(Path.Combine(dir, "Divide.class")));
            // The catch handler's frame is the only one with one stack entry, the caught
            // exception, and its locals are not listed again; the reader must still give that
            // entry a class name.
            StackMapTableAttributeInfo table = ce.Methods.Single(m => m.Name == "f").CodeAttribute.Attributes.OfType<StackMapTableAttributeInfo>().Single();
            Assert.Equal("java/lang/ArithmeticException", table.Entries.Single(e => e.Stack.Count == 1).Stack[0].ClassName);
        }
    }
}
