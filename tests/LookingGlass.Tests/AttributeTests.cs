/*
 * Reads compiled classes stored under Attr and writes them again through two paths: ClassEditor on
 * the raw bytes, and the model path of LoadBinary followed by SaveBinary. Results are compared as
 * javap -v -p text. Cleaned drops the header and the constant pool and hides pool indexes.
 * Normalised then sorts sibling attributes so whole classes can be compared, and Blocks picks out
 * one attribute kind at a time for the model path. Other tests run the written classes with java
 * and compare their output.
 */
using System.Text.RegularExpressions;
using RENSAREN.VALMELOR.LookingGlass;
using RENSAREN.VALMELOR.LookingGlass.Foundation;
using Xunit;

namespace LookingGlass.Tests
{
    /// <summary>Class-file attributes survive a read and write, in the class-file layer and in the model.</summary>
    public class AttributeTests
    {
        // Annotations (visible, invisible, parameter, type-use, default), Signature, LocalVariable(Type)Table,
        // LineNumberTable, StackMapTable, BootstrapMethods and invokedynamic (lambdas, string concatenation),
        // InnerClasses, EnclosingMethod, NestHost/NestMembers, Record, PermittedSubclasses, Module and ConstantValue.
        private static readonly string[] Names = {
            "Note.class", "Hidden.class", "Annotated.class", "Outer.class", "Outer$1.class", "Outer$1Local.class", "Outer$Circle.class", "Outer$Nested.class",
            "Outer$Inner.class", "Outer$Pair.class", "Outer$Shape.class", "Outer$Square.class", "mod/module-info.class" };

        /// <summary>
        /// One theory case for each file in Names.
        /// </summary>
        public static TheoryData<string> Inputs => new TheoryData<string>(Names);

        [Theory]
        [MemberData(nameof(Inputs))]
        public void ClassEditorOutputKeepsAttributes(string name)
        {
            byte[] original = File.ReadAllBytes(TestData.Path("Attr/" + name));
            ClassEditor editor = new ClassEditor();
            editor.Input(original);
            MemoryStream written = new MemoryStream();
            editor.Output(written);
            // Only the order of sibling attributes may differ; everything else in the cleaned
            // javap must match.
            Assert.Equal(Normalised(TestData.Javap(original)), Normalised(TestData.Javap(written.ToArray())));
        }

        [Fact]
        public void ClassEditorOutputKeepsAnEmptyLocalVariableTable()
        {
            // javac -g gives the static initializer of an enum switch's map class an empty table.
            string dir = TestData.Compile("W", "class W { int f(java.time.DayOfWeek d) { switch (d) { case MONDAY: return 1; default: return 0; } } }\n");
            ClassEditor editor = new ClassEditor();
            editor.Input(File.ReadAllBytes(Path.Combine(dir, "W$1.class")));
            MemoryStream written = new MemoryStream();
            editor.Output(written);
            // The heading must still be written even though the table has no entries; its
            // six-space indent places it inside a method's Code attribute.
            Assert.Contains("      LocalVariableTable:", TestData.Javap(written.ToArray()));
        }

        /// <summary>
        /// depth is the deepest indent that a kind's javap heading may have: 6 reaches attributes
        /// inside Code, 4 member attributes such as ConstantValue, and 0 class-level ones only. So
        /// NestMembers, ModulePackages, BootstrapMethods and Record are compared only at class
        /// level. super_class is a javap header line, not an attribute, but it matches the same
        /// pattern.
        /// </summary>
        [Theory]
        [InlineData("RuntimeVisibleAnnotations")]
        [InlineData("RuntimeInvisibleAnnotations")]
        [InlineData("RuntimeVisibleParameterAnnotations")]
        [InlineData("RuntimeInvisibleParameterAnnotations")]
        [InlineData("RuntimeVisibleTypeAnnotations")]
        [InlineData("RuntimeInvisibleTypeAnnotations")]
        [InlineData("AnnotationDefault")]
        [InlineData("ConstantValue", 4)]
        [InlineData("Exceptions")]
        [InlineData("Deprecated")]
        [InlineData("InnerClasses")]
        [InlineData("EnclosingMethod")]
        [InlineData("NestHost")]
        [InlineData("PermittedSubclasses")]
        [InlineData("Module")]
        [InlineData("LineNumberTable")]
        [InlineData("StackMapTable")]
        [InlineData("LocalVariableTable")]
        [InlineData("LocalVariableTypeTable")]
        [InlineData("MethodParameters")]
        [InlineData("ModulePackages", 0)]
        [InlineData("NestMembers", 0)]
        [InlineData("SourceFile")]
        [InlineData("super_class")]
        [InlineData("Signature")]
        [InlineData("BootstrapMethods", 0)]
        [InlineData("Record", 0)]
        public void ModelSaveBinaryKeepsAttributes(string kind, int depth = 6)
        {
            // Every input is checked for each kind; a kind missing from a class gives two empty
            // lists, which count as equal.
            foreach ((string original, string written) in ModelRoundTrips.Value)
            {
                Assert.Equal(Blocks(original, kind, depth), Blocks(written, kind, depth));
            }
        }

        [Fact]
        public void ModelSaveBinaryAddsNoLocalVariableTableToCodeWithoutOne()
        {
            // Compiled without debug information, so the input has line numbers but no local
            // variable table, and the written class must not gain one.
            string dir = TestData.Compile("V", "public class V { int f(int a) { int b = a + 1; return b; } }\n", debug: false);
            string written = TestData.Javap(ModelFileIO.Instance.SaveTo(ModelFileIO.Instance.LoadBinary(Path.Combine(dir, "V.class"))));
            Assert.Contains("LineNumberTable", written);
            Assert.DoesNotContain("LocalVariableTable", written);
        }

        /// <summary>javap of each input and of the class SaveBinary writes from its LoadBinary model, made once.</summary>
        private static readonly Lazy<List<(string, string)>> ModelRoundTrips = new Lazy<List<(string, string)>>(() =>
        {
            // Built on first use and then shared by every case of ModelSaveBinaryKeepsAttributes,
            // so each input is written and passed through javap once instead of once per kind.
            string dir = TestData.TempDir();
            List<(string, string)> result = new List<(string, string)>();
            foreach (string name in Names)
            {
                string file = Path.Combine(dir, Path.GetFileName(name));
                ModelFileIO.Instance.SaveBinary(file, ModelFileIO.Instance.LoadBinary(TestData.Path("Attr/" + name)));
                // Each pair holds javap of the input and javap of the class written from its
                // model.
                result.Add((TestData.Javap(File.ReadAllBytes(TestData.Path("Attr/" + name))), TestData.Javap(File.ReadAllBytes(file))));
            }
            return result;
        });

        [Theory]
        [InlineData("Annotated", "run 0\nw0w1 [b, z] q3\n", false)]
        [InlineData("Outer", "anon 2\nlocal nested\n7.0\nPair[first=k, second=5]\n", false)]
        [InlineData("Annotated", "run 0\nw0w1 [b, z] q3\n", true)]
        [InlineData("Outer", "anon 2\nlocal nested\n7.0\nPair[first=k, second=5]\n", true)]
        public void WrittenClassesStillRun(string main, string expected, bool throughModel)
        {
            string dir = TestData.TempDir();
            // Every class under Attr is written into one directory, so the nested, local and
            // anonymous classes used by main also load from written copies.
            foreach (string file in Directory.GetFiles(TestData.Path("Attr"), "*.class"))
            {
                string written = Path.Combine(dir, Path.GetFileName(file));
                if (throughModel)
                {
                    ModelFileIO.Instance.SaveBinary(written, ModelFileIO.Instance.LoadBinary(file));
                    // The model path has already written the file; the editor path below is
                    // skipped.
                    continue;
                }
                ClassEditor editor = new ClassEditor();
                editor.Input(File.ReadAllBytes(file));
                using FileStream output = File.Create(written);
                editor.Output(output);
            }
            Assert.Equal(expected, TestData.Run("java", "-cp", dir, main));
        }

        /// <summary>
        /// javap -v -p without the header and the constant pool, pool indexes replaced by '#'.
        /// </summary>
        private static string Cleaned(string javap)
        {
            // Drops everything from Classfile up to the line before minor version; (?s) lets the
            // dot match across lines.
            string text = Regex.Replace(javap, @"(?s)\AClassfile.*?(?=\n\s*minor version)", "");
            // Drops the constant pool up to the line before the opening brace of the members.
            text = Regex.Replace(text, @"(?s)Constant pool:.*?\n(?=\{)", "");
            // Pool indexes become '#' because the two writers may number the pool differently.
            // Spaces before // are collapsed to one, since their count can shift with the index
            // width.
            text = Regex.Replace(Regex.Replace(text, @"#\d+", "#"), @" +// ", " // ");
            return text;
        }

        /// <summary>Cleaned javap with sibling attributes sorted (their order in a class file carries no meaning).</summary>
        private static string Normalised(string javap)
        {
            // at is the cursor the recursion shares and advances; parent -1 takes every line.
            int at = 0;
            return string.Join("\n", SortAttributes(Cleaned(javap).Split('\n'), ref at, -1));
        }

        /// <summary>Lines down to the first one indented no deeper than the parent, each run of attributes sorted.</summary>
        private static List<string> SortAttributes(string[] lines, ref int at, int parent)
        {
            List<string> result = new List<string>();
            // A nested section ends at an empty line or at a line indented no deeper than its
            // parent. The top level (parent -1) runs to the end of the text.
            while (at < lines.Length && (parent < 0 || (lines[at].Length > 0 && Indent(lines[at]) > parent)))
            {
                // A heading is a capitalised word followed by a colon; any other line passes
                // through in place.
                if (!Regex.IsMatch(lines[at], @"^\s*[A-Z]\w*:")) { result.Add(lines[at++]); continue; }
                int indent = Indent(lines[at]);
                List<string> run = new List<string>();
                // Collects consecutive headings at one indent, each joined with its own nested
                // lines (sorted recursively), so a heading moves together with its content. For
                // example, Signature: before Exceptions: at one level becomes Exceptions: first.
                while (at < lines.Length && Regex.IsMatch(lines[at], @"^\s*[A-Z]\w*:") && Indent(lines[at]) == indent)
                {
                    string head = lines[at++];
                    run.Add(head + "\n" + string.Join("\n", SortAttributes(lines, ref at, indent)));
                }
                run.Sort(string.CompareOrdinal);
                result.AddRange(run);
            }
            return result;
        }

        /// <summary>
        /// The cleaned blocks of one attribute kind indented at most depth (0 class, 4 member, 6 Code), outside the
        /// Record attribute unless that is the kind.
        /// </summary>
        private static List<string> Blocks(string javap, string kind, int depth)
        {
            string[] lines = Cleaned(javap).Split('\n');
            List<string> blocks = new List<string>();
            // Holds the indent of a Record heading whose content is being skipped, or -1 when
            // nothing is skipped.
            int outside = -1;
            for (int i = 0; i < lines.Length; i++)
            {
                // Inside a skipped Record, empty and deeper lines are passed over, so a record
                // component's Signature or annotations are not taken for the class's own.
                if (outside >= 0 && (lines[i].Length == 0 || Indent(lines[i]) > outside)) continue;
                // Each line that is not skipped resets outside; only a Record: line at column 0
                // starts a skip, and only when Record is not the kind sought.
                outside = (kind != "Record" && lines[i] == "Record:") ? 0 : -1;
                // Only a heading that names the kind, followed by a colon and indented no deeper
                // than depth, starts a block.
                if (!Regex.IsMatch(lines[i], "^\\s*" + kind + ":") || Indent(lines[i]) > depth) continue;
                int indent = Indent(lines[i]);
                // The block takes the following deeper lines. An empty line ends it, except for
                // Record, whose block continues across empty lines.
                string block = lines[i];
                while (i + 1 < lines.Length && (lines[i + 1].Length == 0 ? kind == "Record" : Indent(lines[i + 1]) > indent)) block += "\n" + lines[++i];
                blocks.Add(block);
            }
            // Sorted so that attribute order in the file does not affect the comparison.
            blocks.Sort(string.CompareOrdinal);
            return blocks;
        }

        /// <summary>
        /// Counts leading spaces only; tabs are not counted.
        /// </summary>
        private static int Indent(string line) => line.Length - line.TrimStart(' ').Length;
    }
}
