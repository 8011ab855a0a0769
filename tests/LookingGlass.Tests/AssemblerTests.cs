/*
 * Tests that assembler text becomes class models the JVM loads and runs, and that bad text gives
 * messages with the right line and severity. Most tests assemble with Assembler.AssembleClass or
 * AssembleMethod and write the model with ModelFileIO. They then inspect the bytes with javap, or
 * run them with java through TestData and compare what is printed. The helper Main wraps a main
 * body and optional members in a class header and fails on any error, and Run writes a model to a
 * fresh directory and returns java's output. Some tests turn off automatic stack sizes or frames
 * before writing, or replace a method body in a class compiled by javac.
 */
using RENSAREN.VALMELOR.LookingGlass;
using Xunit;

namespace LookingGlass.Tests
{
    public class AssemblerTests
    {
        /// <summary>
        /// Shared by the first two tests. sum(n) adds 0 to n-1 into local 1 and then divides by n.
        /// The .catch range from Done to TryEnd covers only the division, so n = 0 ends in Handler,
        /// which returns -1. main calls sum(10) and sum(LIMIT - 5), that is sum(0).
        /// </summary>
        private const string Calc = @".source Calc.j
.bytecode 61.0
.class public Calc
.super java/lang/Object
.field private count I
.field public static final LIMIT I = 5

.method public <init>()V
  aload_0
  invokespecial java/lang/Object/<init>()V
  aload_0
  iconst_0
  putfield Calc/count I
  return
.end method

.method public static sum(I)I
  .limit stack 2
  .limit locals 3
  iconst_0
  istore 1
  iconst_0
  istore 2
Loop:
  iload 2
  iload 0
  if_icmpge Done
  iload 1
  iload 2
  iadd
  istore 1
  iinc 2 1
  goto Loop
Done:
  iload 1
  iload 0
  idiv
  istore 1
TryEnd:
  iload 1
  ireturn
Handler:
  astore 2
  iconst_m1
  ireturn
  .catch java/lang/ArithmeticException from Done to TryEnd using Handler
.end method

.method public static main([Ljava/lang/String;)V
  getstatic java/lang/System/out Ljava/io/PrintStream;
  bipush 10
  invokestatic Calc/sum(I)I
  invokevirtual java/io/PrintStream/println(I)V
  getstatic java/lang/System/out Ljava/io/PrintStream;
  getstatic Calc/LIMIT I
  iconst_5
  isub
  invokestatic Calc/sum(I)I
  invokevirtual java/io/PrintStream/println(I)V
  return
.end method
";

        [Fact]
        public void ClassIsAssembledWrittenAndRuns()
        {
            AssemblyResult<ClassModel> result = Assembler.AssembleClass(Calc);

            // The messages are joined into the assertion text only to show them when the assertion
            // fails, one per line with its line number.
            Assert.False(result.HasErrors, string.Join("\n", result.Messages.Select(m => m.Line + ": " + m.Message)));
            string dir = TestData.TempDir();
            ModelFileIO.Instance.SaveBinary(Path.Combine(dir, "Calc.class"), result.Model);
            // Major version 61 comes from .bytecode 61.0, the ConstantValue from the field's "=
            // 5", and the SourceFile from .source.
            string javap = TestData.Run("javap", "-v", "-p", Path.Combine(dir, "Calc.class"));
            Assert.Contains("major version: 61", javap);
            Assert.Contains("ConstantValue: int 5", javap);
            Assert.Contains("SourceFile: \"Calc.j\"", javap);
            // sum(10) = 45 / 10; sum(0) divides by zero and the handler returns -1.
            Assert.Equal("4\n-1\n", TestData.Run("java", "-cp", dir, "Calc"));
        }

        [Fact]
        public void AssembledClassReadsBackThroughLoadFrom()
        {
            ClassModel assembled = Assembler.AssembleClass(Calc).Model;

            // SaveTo returns the class bytes in memory and LoadFrom reads them back, so this round
            // trip writes no file.
            ClassModel loaded = ModelFileIO.Instance.LoadFrom(ModelFileIO.Instance.SaveTo(assembled));

            Assert.Equal("Calc", loaded.ClassName);
            // The source names the super class java/lang/Object, but the loaded model gives it
            // with dots.
            Assert.Equal("java.lang.Object", loaded.SuperClassName);
            // Names and descriptors are compared as sequences, so the methods must also come back
            // in the same order.
            Assert.Equal(assembled.Methods.Select(m => m.Name + m.Descriptor), loaded.Methods.Select(m => m.Name + m.Descriptor));
        }

        [Fact]
        public void MethodBodyFillsTheGivenMethodAndRuns()
        {
            // A method with flags and a descriptor but no body. The assembler text below has no
            // .method header, so the body goes into this instance.
            MethodModel main = new MethodModel { Public = true, Static = true, Name = "main", Descriptor = "([Ljava/lang/String;)V" };

            AssemblyResult<MethodModel> result = Assembler.AssembleMethod(@"
Start:
  ldc ""x1""
  invokestatic java/lang/Integer/parseInt(Ljava/lang/String;)I
  pop
End:
  return
Bad:
  pop
  getstatic java/lang/System/out Ljava/io/PrintStream;
  ldc ""bad number""
  invokevirtual java/io/PrintStream/println(Ljava/lang/String;)V
  return
  .catch java/lang/NumberFormatException from Start to End using Bad
", main);

            Assert.False(result.HasErrors);
            // The result wraps the given instance, not a new method.
            Assert.Same(main, result.Model);
            // Nine is the count of opcode lines; the labels Start, End and Bad and the .catch line
            // add no instructions.
            Assert.Equal(9, main.Block.InstructionsList.Count);
            Assert.Single(main.Block.ExceptionHandlers);
            // The class is built by hand rather than assembled, and main is its only method.
            ClassModel cm = new ClassModel { ClassName = "Body", Emulation = "SE17" };
            cm.AddMethod(main);
            string dir = TestData.TempDir();
            File.WriteAllBytes(Path.Combine(dir, "Body.class"), ModelFileIO.Instance.SaveTo(cm));
            // parseInt throws on "x1" inside the Start..End range, so control moves to Bad, which
            // pops the exception and prints.
            Assert.Equal("bad number\n", TestData.Run("java", "-cp", dir, "Body"));
        }

        [Fact]
        public void VarDirectivesNameTheWrittenLocals()
        {
            AssemblyResult<ClassModel> result = Assembler.AssembleClass(@".bytecode 61.0
.class public Vars
.super java/lang/Object

.method public <init>()V
  aload_0
  invokespecial java/lang/Object/<init>()V
  return
.end method

.method public twice(I)I
  .var 0 is this LVars; from Start to End
  .var 1 is n I from Start to End
  .var 2 is doubled I from Mid to End
Start:
  iload 1
  iload 1
  iadd
  istore 2
Mid:
  iload 2
End:
  ireturn
.end method

.method public static main([Ljava/lang/String;)V
  .var 0 is args [Ljava/lang/String; from Begin to Finish
Begin:
  getstatic java/lang/System/out Ljava/io/PrintStream;
  new Vars
  dup
  invokespecial Vars/<init>()V
  bipush 21
  invokevirtual Vars/twice(I)I
  invokevirtual java/io/PrintStream/println(I)V
Finish:
  return
.end method
");

            Assert.False(result.HasErrors, string.Join("\n", result.Messages.Select(m => m.Line + ": " + m.Message)));
            string dir = TestData.TempDir();
            File.WriteAllBytes(Path.Combine(dir, "Vars.class"), ModelFileIO.Instance.SaveTo(result.Model));
            string javap = TestData.Run("javap", "-v", "-p", Path.Combine(dir, "Vars.class"));
            // javap's LocalVariableTable columns are start, length, slot, name and signature. A
            // length of 5 and Mid at offset 4 fit a body written as iload_1, iload_1, iadd,
            // istore_2, iload_2, ireturn, one byte each, which puts End on offset 5.
            Assert.Matches(@"0\s+5\s+1\s+n\s+I\n", javap);
            Assert.Matches(@"4\s+1\s+2\s+doubled\s+I\n", javap);
            // In main, Finish falls at offset 18: getstatic 3 bytes, new 3, dup 1, invokespecial
            // 3, bipush 2, and two invokevirtual of 3 each.
            Assert.Matches(@"0\s+18\s+0\s+args\s+\[Ljava/lang/String;\n", javap);
            // No name such as arg0 may appear, so every local listed is one named by a .var
            // directive.
            Assert.DoesNotMatch(@"\barg\d", javap);
            Assert.Equal("42\n", TestData.Run("java", "-cp", dir, "Vars"));
        }

        /// <summary>
        /// Each case gives a body, the body line its single message must carry, the severity and
        /// text the message must contain. An undefined or empty label is reported on the line that
        /// uses it (the goto, the .catch or the .var). A missing '.end method' is reported on the
        /// .method line, even when another .method begins first. tableswitch gives only a warning.
        /// </summary>
        [Theory]
        [InlineData(".method public static f()V\n  frob 1\n  return\n.end method", 2, AssemblyMessageSeverity.Error, "Unknown opcode")]
        [InlineData(".frobnicate x\n.method public static f()V\n  return\n.end method", 1, AssemblyMessageSeverity.Error, "Unknown directive")]
        [InlineData(".method public static f()V\n  .frobnicate\n  return\n.end method", 2, AssemblyMessageSeverity.Error, "Unknown directive")]
        [InlineData(".method public static f()V\nL1:\n  goto Nowhere\n  return\n.end method", 3, AssemblyMessageSeverity.Error, "Undefined label: 'Nowhere'")]
        [InlineData(".method public static f()V\nL1:\n  return\n  .catch all from L1 to L2 using L1\n.end method", 4, AssemblyMessageSeverity.Error, "Undefined label: 'L2'")]
        [InlineData(".method public static f()V\n  goto End\n  return\nEnd:\n.end method", 2, AssemblyMessageSeverity.Error, "No instruction at label: 'End'")]
        [InlineData(".method public static f()V\nL1:\n  return\n  .var 0 is x I from L1 to L2\n.end method", 4, AssemblyMessageSeverity.Error, "Undefined label: 'L2'")]
        [InlineData(".method public static f()V\n  return\n", 1, AssemblyMessageSeverity.Error, "Missing '.end method'")]
        [InlineData(".method public static f()V\n  return\n.method public static g()V\n  return\n.end method", 1, AssemblyMessageSeverity.Error, "Missing '.end method' for method 'f'")]
        [InlineData(".method public static f()V\n  bipush 12x\n  pop\n  return\n.end method", 2, AssemblyMessageSeverity.Error, "Expected integer operand")]
        [InlineData(".method public static f()V\n  ldc 99999999999\n  pop\n  return\n.end method", 2, AssemblyMessageSeverity.Error, "out of range")]
        [InlineData(".bytecode 61.x\n.method public static f()V\n  return\n.end method", 1, AssemblyMessageSeverity.Error, "Bad class file version")]
        [InlineData(".method public static f()V\n  iconst_0\n  tableswitch 0 0\n  return\n.end method", 3, AssemblyMessageSeverity.Warning, "not supported")]
        public void BadInputGivesMessagesWithLineAndSeverity(string body, int line, AssemblyMessageSeverity severity, string text)
        {
            AssemblyResult<ClassModel> result = Assembler.AssembleClass(".class public Bad\n.super java/lang/Object\n" + body);

            AssemblyMessage message = Assert.Single(result.Messages);
            Assert.Contains(text, message.Message);
            Assert.Equal(severity, message.Severity);
            Assert.Equal(line + 2, message.Line);
        }

        /// <summary>
        /// Writes the model as className.class into a fresh temporary directory and returns what
        /// java prints when running that class.
        /// </summary>
        private static string Run(ClassModel model, string className)
        {
            string dir = TestData.TempDir();
            ModelFileIO.Instance.SaveBinary(Path.Combine(dir, className + ".class"), model);
            return TestData.Run("java", "-cp", dir, className);
        }

        /// <summary>
        /// Wraps main and the optional members in a public class of version 61 that extends Object.
        /// Members come before main, and any error fails the test with all messages listed.
        /// </summary>
        private static ClassModel Main(string className, string main, string members = "")
        {
            AssemblyResult<ClassModel> result = Assembler.AssembleClass(".bytecode 61.0\n.class public " + className + "\n.super java/lang/Object\n" + members
                + "\n.method public static main([Ljava/lang/String;)V\n" + main + "\n.end method\n");
            Assert.False(result.HasErrors, string.Join("\n", result.Messages.Select(m => m.Line + ": " + m.Message)));
            return result.Model;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TwoLabelsInARowMarkOneInstruction(bool automaticFrames)
        {
            // Jump and Begin both label aconst_null, and Finish and Handler both label astore_1,
            // so the goto target, the try start and the handler each reach one instruction through
            // two labels. With no arguments arraylength is 0 and ifeq jumps to Begin; either path
            // reaches the null throw that Handler catches.
            ClassModel model = Main("Twice", @"  aload_0
  arraylength
  ifeq Begin
  iconst_1
  istore_1
  goto Jump
Jump:
Begin:
  aconst_null
  athrow
Finish:
Handler:
  astore_1
  getstatic java/lang/System/out Ljava/io/PrintStream;
  ldc ""caught""
  invokevirtual java/io/PrintStream/println(Ljava/lang/String;)V
  return
  .catch java/lang/NullPointerException from Begin to Finish using Handler");
            // The test runs once with automatic stack map generation and once without it.
            model.AutomaticStackMapGeneration = automaticFrames;

            Assert.Equal("caught\n", Run(model, "Twice"));
        }

        [Fact]
        public void LabelAfterTheLastInstructionEndsTheCode()
        {
            // End follows the last return, so it marks the end of the code and not an instruction.
            // A .catch or .var bound may sit there, while a goto to such a label is an error.
            ClassModel model = Main("Tail", @"  .var 0 is args [Ljava/lang/String; from Try to End
Try:
  aconst_null
  athrow
Handler:
  pop
  getstatic java/lang/System/out Ljava/io/PrintStream;
  ldc ""caught""
  invokevirtual java/io/PrintStream/println(Ljava/lang/String;)V
  return
End:
  .catch java/lang/NullPointerException from Try to End using Handler");

            Assert.Equal("caught\n", Run(model, "Tail"));
            string javap = TestData.Javap(ModelFileIO.Instance.SaveTo(model));
            // The code is 12 bytes (aconst_null, athrow, pop, getstatic 3, ldc 2, invokevirtual 3,
            // return). So the exception range and args both end at 12, and the handler's pop is at
            // offset 2.
            Assert.Matches(@"0\s+12\s+2\s+Class java/lang/NullPointerException", javap);
            Assert.Matches(@"0\s+12\s+0\s+args\s", javap);
        }

        /// <summary>
        /// The model goes through SaveXML and LoadXML before it runs, so each constant must come
        /// back with its field type. Z 1 prints true, C 65 prints A, D 2 prints 2.0, and 0x1F
        /// prints 31. The last case keeps V at 0 and pushes 0x1F with ldc instead, which checks a
        /// hex literal in an instruction operand.
        /// </summary>
        [Theory]
        [InlineData("Z", "1", "true")]
        [InlineData("J", "5", "5")]
        [InlineData("S", "7", "7")]
        [InlineData("C", "65", "A")]
        [InlineData("F", "1.5", "1.5")]
        [InlineData("D", "2", "2.0")]
        [InlineData("J", "9876543210L", "9876543210")]
        [InlineData("Ljava/lang/String;", "\"hey\"", "hey")]
        [InlineData("I", "0x1F", "31")]
        [InlineData("I", "0", "31", "ldc 0x1F")]
        public void FieldConstantKeepsItsTypeThroughXml(string type, string value, string printed, string load = null)
        {
            // main reads V with getstatic unless load replaces that instruction. A short is
            // printed with println(I), since PrintStream has no println for short.
            ClassModel model = Main("Demo", "  getstatic java/lang/System/out Ljava/io/PrintStream;\n  " + (load ?? "getstatic Demo/V " + type)
                + "\n  invokevirtual java/io/PrintStream/println(" + (type == "S" ? "I" : type) + ")V\n  return",
                ".field public static final V " + type + " = " + value);
            string xml = Path.Combine(TestData.TempDir(), "Demo.xml");
            ModelFileIO.Instance.SaveXML(xml, model);

            Assert.Equal(printed + "\n", Run(ModelFileIO.Instance.LoadXML(xml), "Demo"));
        }

        [Fact]
        public void IntegerLiteralTooBigForAnIntIsALongWhereALongIsMeant()
        {
            // 5000000000 is above the int maximum of 2147483647, so both the ldc2_w operand and
            // the J field constant must be taken as longs.
            ClassModel model = Main("Big", @"  getstatic java/lang/System/out Ljava/io/PrintStream;
  ldc2_w 5000000000
  invokevirtual java/io/PrintStream/println(J)V
  getstatic java/lang/System/out Ljava/io/PrintStream;
  getstatic Big/F J
  invokevirtual java/io/PrintStream/println(J)V
  return", ".field public static final F J = 5000000000");

            Assert.Equal("5000000000\n5000000000\n", Run(model, "Big"));
            // javap marks a long constant with a trailing l.
            Assert.Contains("ConstantValue: long 5000000000l", TestData.Javap(ModelFileIO.Instance.SaveTo(model)));
        }

        [Fact]
        public void ConstructorAndStaticInitializerAssembledAloneAreWritten()
        {
            // new Alone is followed by invokespecial without dup, so the object is built and
            // dropped; only the calls to <init> and <clinit> matter here.
            ClassModel model = Main("Alone", @"  new Alone
  invokespecial Alone/<init>()V
  getstatic java/lang/System/out Ljava/io/PrintStream;
  getstatic Alone/s Ljava/lang/String;
  invokevirtual java/io/PrintStream/println(Ljava/lang/String;)V
  return", ".field static s Ljava/lang/String;");
            // These methods come from AssembleMethod given a full .method header, which yields a
            // new MethodModel each time. They are added after the class is assembled.
            model.AddMethod(Assembler.AssembleMethod(".method public <init>()V\n  aload_0\n  invokespecial java/lang/Object/<init>()V\n  return\n.end method").Model);
            model.AddMethod(Assembler.AssembleMethod(".method static <clinit>()V\n  ldc \"set\"\n  putstatic Alone/s Ljava/lang/String;\n  return\n.end method").Model);

            // After <clinit> is added, the model reports a static initializer, and running prints
            // the "set" that <clinit> stores in s.
            Assert.True(model.HasStaticInitializer);
            Assert.Equal("set\n", Run(model, "Alone"));
        }

        [Fact]
        public void MultianewarrayPopsItsDimensionsCount()
        {
            // multianewarray [[[I 2 pops the two counts, 2 and 3, and pushes one array. The stack
            // then goes 1, 2 (dup), 3 (iconst_1), 2 (aaload), 2 (arraylength), 3 (getstatic), 3
            // (swap), 1 (println), 0. Row 1 is an int[][] of length 3, hence the output.
            ClassModel model = Main("Cube", @"  iconst_2
  iconst_3
  multianewarray [[[I 2
  dup
  iconst_1
  aaload
  arraylength
  getstatic java/lang/System/out Ljava/io/PrintStream;
  swap
  invokevirtual java/io/PrintStream/println(I)V
  pop
  return");
            model.AutomaticStackSize = false;

            Assert.Equal("3\n", Run(model, "Cube"));
        }

        [Fact]
        public void SwapExchangesTheEntriesInTheFrames()
        {
            // In t7, ldc pushes a String and iload_0 an int, and swap leaves the int under the
            // String. ifeq then branches to L1 with that order, which p(ILjava/lang/String;)
            // expects. For both arguments, 0 and 1, p prints the String "a".
            ClassModel model = Main("Swap", "  iconst_0\n  invokestatic Swap/t7(I)V\n  iconst_1\n  invokestatic Swap/t7(I)V\n  return", @".method static t7(I)V
  ldc ""a""
  iload_0
  swap
  iload_0
  ifeq L1
  invokestatic Swap/p(ILjava/lang/String;)V
  return
L1:
  invokestatic Swap/p(ILjava/lang/String;)V
  return
.end method
.method static p(ILjava/lang/String;)V
  getstatic java/lang/System/out Ljava/io/PrintStream;
  aload_1
  invokevirtual java/io/PrintStream/println(Ljava/lang/String;)V
  return
.end method");
            // The frame at L1 must show the stack after swap, int under String, or the call there
            // does not verify.
            model.AutomaticStackMapGeneration = false;

            Assert.Equal("a\na\n", Run(model, "Swap"));
        }

        [Fact]
        public void FrameNamesAnUnlabelledNew()
        {
            // At A and B the stack holds out plus the new StringBuilder and its dup, both not yet
            // initialized. The frames there must refer to that new, which has no label of its own,
            // by its offset.
            ClassModel model = Main("Fresh", "  iconst_1\n  invokestatic Fresh/say(I)V\n  iconst_0\n  invokestatic Fresh/say(I)V\n  return", @".method static say(I)V
  getstatic java/lang/System/out Ljava/io/PrintStream;
  new java/lang/StringBuilder
  dup
  iload_0
  ifeq A
  ldc ""yes""
  goto B
A:
  ldc ""no""
B:
  invokespecial java/lang/StringBuilder/<init>(Ljava/lang/String;)V
  invokevirtual java/lang/StringBuilder/toString()Ljava/lang/String;
  invokevirtual java/io/PrintStream/println(Ljava/lang/String;)V
  return
.end method");
            model.AutomaticStackMapGeneration = false;

            // Argument 1 falls through to "yes"; argument 0 jumps to A for "no".
            Assert.Equal("yes\nno\n", Run(model, "Fresh"));
        }

        [Fact]
        public void MergedBodyVarsMarkTheirOwnInstructions()
        {
            string dir = TestData.Compile("Merge", "public class Merge { static int f(int x) { return x > 0 ? 1 : 2; } }");
            ClassModel model = ModelFileIO.Instance.LoadBinary(Path.Combine(dir, "Merge.class"));

            // The text has no .method header, so it goes into the loaded f. Start is at offset 2
            // within the text alone (iconst_0, istore_1), but the expected start is 12. So the
            // .var labels are resolved in the merged code, where this text follows f's existing
            // code.
            Assembler.AssembleMethod("  iconst_0\n  istore_1\nStart:\n  iload_1\nEnd:\n  ireturn\n  .var 1 is y I from Start to End", model.Methods.Single(m => m.Name == "f"));

            Assert.Matches(@"12\s+1\s+1\s+y\s+I\n", TestData.Javap(ModelFileIO.Instance.SaveTo(model)));
        }

        [Fact]
        public void ReplacedBodyOfADebugClassGetsATableThatFitsIt()
        {
            // f multiplies, but its body is dropped and replaced by one that adds, so f(3, 4)
            // prints 7. -Xverify:all asks the JVM to verify every class.
            string dir = TestData.Compile("Dbg", "public class Dbg { static int f(int a, int b) { int c = a * b; return c + 1; } public static void main(String[] x) { System.out.println(f(3, 4)); } }");
            ClassModel model = ModelFileIO.Instance.LoadBinary(Path.Combine(dir, "Dbg.class"));
            MethodModel f = model.Methods.Single(m => m.Name == "f");
            f.Block = null;

            // L9 follows the ireturn at offset 5, so sum covers offsets 0 to 6.
            Assembler.AssembleMethod("L0:\n  iload_0\n  iload_1\n  iadd\n  istore_2\n  iload_2\n  ireturn\nL9:\n  .var 2 is sum I from L0 to L9", f);

            ModelFileIO.Instance.SaveBinary(Path.Combine(dir, "Dbg.class"), model);
            Assert.Equal("7\n", TestData.Run("java", "-Xverify:all", "-cp", dir, "Dbg"));
            string table = TestData.Javap(File.ReadAllBytes(Path.Combine(dir, "Dbg.class")));
            // The parameters a and b keep their names over the new length 6, and sum is added in
            // slot 2. javac's c, which described the old code, is gone.
            Assert.Matches(@"0\s+6\s+0\s+a\s+I\s+0\s+6\s+1\s+b\s+I\s+0\s+6\s+2\s+sum\s+I\n", table);
            Assert.DoesNotMatch(@"\sc\s+I\n", table);
        }

        [Fact]
        public void MethodBodyWithoutEndAfterHeaderIsReported()
        {
            AssemblyResult<MethodModel> result = Assembler.AssembleMethod(".method public static f()V\n  return\n");

            Assert.True(result.HasErrors);
            Assert.Equal(1, Assert.Single(result.Messages).Line);
        }
    }
}
