/*
 * Assembles classes with ClassEditor, MethodEditor and AssemblyTool, adding one instruction at a
 * time and asking the writer to compute locals, stack size and frames. Each class is written with
 * WriteToDirectory, run with java, checked with javap, then read back into a new ClassEditor and
 * disassembled with MethodDisassembler. Other tests cover Repackage, Show's text dump, Push's
 * choice of opcode, wide locals, frames over a long's second slot, and errors on malformed bytes.
 * One test switches the current culture and always restores it.
 */
using System.Globalization;
using RENSAREN.VALMELOR.LookingGlass.Foundation;
using Xunit;

namespace LookingGlass.Tests
{
    /// <summary>Classes built and changed with ClassEditor and the Foundation AssemblyTool.</summary>
    public class FoundationEditTests
    {
        /// <summary>
        /// With all three directives set, the writer computes max locals, max stack and the
        /// StackMapTable for the method.
        /// </summary>
        private const AutoAllocationDirective All =
            AutoAllocationDirective.Locals | AutoAllocationDirective.StackSize | AutoAllocationDirective.StackMapFrame;

        /// <summary>
        /// Every class these tests build targets SE17 and extends Object, with public and super
        /// access.
        /// </summary>
        private static ClassEditor NewClass(string name)
        {
            ClassEditor ce = new ClassEditor(name);
            ce.Emulation = "SE17";
            ce.SuperClassName = "java.lang.Object";
            ce.Access = ModifierConstants.PUBLIC | ModifierConstants.SUPER;
            return ce;
        }

        /// <summary>
        /// The caller must already have pushed System.out and one value of the given descriptor.
        /// </summary>
        private static void Println(AssemblyTool at, string descriptor)
        {
            at.Invokevirtual("java/io/PrintStream", "println", "(" + descriptor + ")V");
        }

        /// <summary>Writes the class with WriteToDirectory and returns what java prints.</summary>
        private static string WriteAndRun(ClassEditor ce, out byte[] bytes)
        {
            // ClassFilename includes the package's folders, and \r is removed so the output
            // compares the same on any platform.
            string dir = TestData.TempDir();
            ce.WriteToDirectory(dir);
            string file = Path.Combine(dir, ce.ClassFilename);
            bytes = File.ReadAllBytes(file);
            return TestData.Run("java", "-cp", dir, ce.ClassName).Replace("\r", "");
        }

        private static DisassemblyResult Disassemble(byte[] bytes, string method)
        {
            // The bytes are parsed by a new editor, so the disassembly shows what was written, not
            // the editor's in-memory state.
            ClassEditor read = new ClassEditor(bytes);
            return MethodDisassembler.Disassemble(read.Methods.Single(m => m.Name == method), read);
        }

        [Fact]
        public void BuiltClassIsWrittenReadBackAndRuns()
        {
            ClassEditor ce = NewClass("demo.Built");
            // ANSWER's int constant is later seen by javap as "ConstantValue: int 42".
            ce.AddField(ModifierConstants.PUBLIC | ModifierConstants.STATIC | ModifierConstants.FINAL, "ANSWER", 42);
            ce.AddField(ModifierConstants.PUBLIC | ModifierConstants.STATIC | ModifierConstants.FINAL, "NAME", "built");
            ce.AddConstructor();
            MethodEditor main = ce.AddMethod("public static", "main", "([Ljava/lang/String;)V");
            main.AutoAllocationDirective = All;
            AssemblyTool at = new AssemblyTool(ce, main);
            // for (int i = 0; i < 3; i++) System.out.println(i);
            at.PointLineNumber(10);
            at.Push(0);
            at.Istore(1);
            at.PointLabel("test");
            at.Iload(1);
            at.Push(3);
            // The loop ends once i >= 3, after printing 0, 1 and 2.
            at.If_icmpge("done");
            at.Getstatic("java/lang/System", "out", "Ljava/io/PrintStream;");
            at.Iload(1);
            Println(at, "I");
            at.Iinc(1, 1);
            at.Goto("test");
            // try { System.out.println(1 / 0); } catch (ArithmeticException e) { System.out.println("caught"); }
            at.PointLabel("done");
            // javap later shows this line starting at pc 20, the offset of the getstatic below.
            at.PointLineNumber(20);
            at.Getstatic("java/lang/System", "out", "Ljava/io/PrintStream;");
            // System.out is pushed before the range starts; when idiv throws, the handler gets
            // only the exception on its stack and stores it in slot 2.
            at.PointLabel("tryStart");
            at.Push(1);
            at.Push(0);
            at.Idiv();
            Println(at, "I");
            at.PointLabel("tryEnd");
            at.Goto("after");
            at.PointLabel("handler");
            at.Astore(2);
            at.Getstatic("java/lang/System", "out", "Ljava/io/PrintStream;");
            at.Push("caught");
            Println(at, "Ljava/lang/String;");
            at.PointLabel("after");
            at.Return();
            // The entry names labels that have all been placed above, and catches
            // ArithmeticException only.
            at.AddExceptionEntry("tryStart", "tryEnd", "handler", "java/lang/ArithmeticException");

            Assert.Equal("0\n1\n2\ncaught\n", WriteAndRun(ce, out byte[] bytes));
            string javap = TestData.Javap(bytes);
            Assert.Contains("major version: 61", javap);
            Assert.Contains("StackMapTable", javap);
            Assert.Contains("line 20: 20", javap);
            Assert.Contains("ConstantValue: int 42", javap);

            ClassEditor read = new ClassEditor(bytes);
            Assert.Equal("demo.Built", read.ClassName);
            // Field names are read through their name index in the constant pool, in the order
            // they were added.
            Assert.Equal(new[] { "ANSWER", "NAME" }, read.Fields.Select(f => read.GetUtfConstantsValue(f.NameIndex)));
            Assert.Equal(new[] { "<init>", "main" }, read.Methods.Select(m => m.Name));

            // the code's attributes given anew are written with their own count
            CodeAttributeInfo code = read.Methods.Single(m => m.Name == "main").CodeAttribute;
            code.Attributes = code.Attributes.Where(a => a is not LineNumberTableAttributeInfo).ToArray();
            Assert.Equal("0\n1\n2\ncaught\n", WriteAndRun(read, out bytes));
            Assert.DoesNotContain("line 20: 20", TestData.Javap(bytes));
        }

        [Fact]
        public void BuiltClassWrittenTwiceRunsBothTimes()
        {
            // Writing the same editor twice must give a class that runs both times.
            ClassEditor ce = NewClass("demo.Twice");
            MethodEditor main = ce.AddMethod("public static", "main", "([Ljava/lang/String;)V");
            main.AutoAllocationDirective = All;
            AssemblyTool at = new AssemblyTool(ce, main);
            // if (args.length == 0) System.out.println("none");
            at.Aload(0);
            at.Arraylength();
            at.Ifne("end");
            at.Getstatic("java/lang/System", "out", "Ljava/io/PrintStream;");
            at.Push("none");
            Println(at, "Ljava/lang/String;");
            at.PointLabel("end");
            at.Return();

            Assert.Equal("none\n", WriteAndRun(ce, out _));
            Assert.Equal("none\n", WriteAndRun(ce, out byte[] bytes));

            // read back, its code has no labels to make frames from, so the table read is kept
            ClassEditor read = new ClassEditor(bytes);
            foreach (MethodEditor me in read.Methods) me.AutoAllocationDirective = AutoAllocationDirective.StackMapFrame;
            // The third run checks that the table kept from the read-back class still verifies.
            Assert.Equal("none\n", WriteAndRun(read, out _));
        }

        [Fact]
        public void ShowListsConstantsFieldsMethodsAndCode()
        {
            // Show writes a text dump of Sample.class, including its constants, fields, methods
            // and disassembled code.
            ClassEditor ce = new ClassEditor(File.ReadAllBytes(TestData.Path("Sample.class")));
            StringWriter sw = new StringWriter();
            ce.Show(sw);
            string shown = sw.ToString();
            Assert.Contains("Major Version: 61", shown);
            Assert.Contains("Data = hello", shown);
            Assert.Contains("This Class Name: Sample", shown);
            Assert.Contains("Fields Count: 7", shown);
            Assert.Contains("Name =main,Descriptor =([Ljava/lang/String;)V", shown);
            Assert.Contains("tableswitch 0 2", shown);
            Assert.Contains("putstatic Sample.counter int", shown);
        }

        [Fact]
        public void RepackageRenamesTheClassesItNames()
        {
            // Repackage maps the package "demo" to "renamed", which changes the class, its
            // superclass, the field type, the method descriptor, the new's class and the field
            // reference; javap must then show no "demo" anywhere.
            ClassEditor ce = new ClassEditor("demo.Built");
            ce.Emulation = "SE17";
            ce.SuperClassName = "demo.Base";
            ce.AddFieldAsType(ModifierConstants.STATIC, "self", "Ldemo/Built;");
            MethodEditor m = ce.AddMethod("public static", "make", "(Ldemo/Other;)Ldemo/Built;");
            m.AutoAllocationDirective = All;
            AssemblyTool at = new AssemblyTool(ce, m);
            at.New("demo/Other");
            at.Pop();
            at.Getstatic("demo/Built", "self", "Ldemo/Built;");
            at.Return();

            ce.Repackage(new Dictionary<string, string> { { "demo", "renamed" } });

            Assert.Equal("renamed.Built", ce.ClassName);
            string javap = TestData.Javap(ce.Bytes);
            Assert.Contains("public class renamed.Built extends renamed.Base", javap);
            Assert.Contains("static renamed.Built self;", javap);
            Assert.Contains("public static renamed.Built make(renamed.Other);", javap);
            Assert.Contains("// class renamed/Other", javap);
            Assert.Contains("// Field self:Lrenamed/Built;", javap);
            Assert.DoesNotContain("demo", javap);
        }

        [Fact]
        public void RepackageRenamesMethodTypesSignaturesAndLocalVariables()
        {
            // Helper sits in package a beside Main; both are repackaged to b and written, and
            // WriteToDirectory puts them under b.
            string dir = TestData.Compile("Main", "package a; import java.util.*; import java.util.function.*;\n"
                + "public class Main { static List<Helper> all = new ArrayList<>();\n"
                + "  public static void main(String[] args) { UnaryOperator<Helper> f = Helper::twin; Helper h = f.apply(new Helper()); all.add(h); System.out.print(all.size()); } }\n"
                + "class Helper { Helper twin() { return new Helper(); } }");
            string written = TestData.TempDir();
            foreach (string name in new[] { "Main", "Helper" })
            {
                ClassEditor ce = new ClassEditor(File.ReadAllBytes(Path.Combine(dir, "a", name + ".class")));
                ce.Repackage(new Dictionary<string, string> { { "a", "b" } });
                ce.WriteToDirectory(written);
            }

            // b.Main runs only if its references to Helper now point to b.Helper; the list holds
            // one item, so it prints 1.
            Assert.Equal("1", TestData.Run("java", "-cp", written, "b.Main"));
            string javap = TestData.Run("javap", "-v", "-p", Path.Combine(written, "b", "Main.class"));
            // The generic signature of the all field is renamed too, not only its descriptor.
            Assert.Contains("Ljava/util/List<Lb/Helper;>;", javap);
            Assert.DoesNotContain("a/Helper", javap);
        }

        [Fact]
        public void DisassembleGivesOpcodesOperandsAndSwitchTables()
        {
            ClassEditor ce = new ClassEditor(File.ReadAllBytes(TestData.Path("Sample.class")));
            // In each method, index 1 is the switch, after the load of its key at index 0.
            Opcode[] name = MethodDisassembler.Disassemble(ce.Methods.Single(m => m.Name == "name"), ce).GetOpcodeArray();
            Opcode[] sparse = MethodDisassembler.Disassemble(ce.Methods.Single(m => m.Name == "sparse"), ce).GetOpcodeArray();
            DisassemblyResult sum = MethodDisassembler.Disassemble(ce.Methods.Single(m => m.Name == "sum"), ce);

            Assert.Equal("tableswitch", name[1].OpcodeString);
            // The first argument is skipped, and the next two are the table's low and high keys, 0
            // and 2.
            Assert.Equal(new[] { 0, 2 }, name[1].Arguments.Skip(1).Take(2).Select(a => a.Value));
            // default, then the cases 0, 1, 2 in order: "many", "zero", "one", "two"
            string[] tableTargets = name[1].Arguments.Where(a => a.DestinationFlag).Select(a => a.ToString()).ToArray();
            Assert.Equal(new[] { "\"many\"", "\"zero\"", "\"one\"", "\"two\"" },
                tableTargets.Select(l => name.Single(o => o.HasLabel(l)).Arguments[0].ToString()));

            Assert.Equal("lookupswitch", sparse[1].OpcodeString);
            // Only the arguments typed KEY are taken; they are the lookupswitch's match values, in
            // ascending order.
            Assert.Equal(new[] { 10, 1000, 100000 }, sparse[1].Arguments.Where(a => a.Type == ArgumentTypes.KEY).Select(a => a.Value));
            Assert.Contains("ldc \"zero\"", name[2].ToString());

            // the loop's goto jumps back to the iload of its test
            Opcode[] sumOps = sum.GetOpcodeArray();
            // sum holds one goto; its target is found by label, and its lower pc makes it a
            // backward jump.
            Opcode back = sumOps.Single(o => o.OpcodeString == "goto");
            Opcode target = sumOps.Single(o => o.HasLabel(back.Arguments[0].ToString()));
            Assert.True(target.PC < back.PC);
            Assert.Equal("iload 5", target.ToString().Substring(target.ToString().IndexOf("iload")));
            Assert.Contains("ldc2_w 0.5", sum.ToString());
        }

        [Fact]
        public void OpcodesAndDirectivesDoNotFollowTheCurrentCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
                Assert.Contains("iload 5", Disassemble(File.ReadAllBytes(TestData.Path("Sample.class")), "sum").ToString());
                // The source uses upper-case directives and opcodes; an empty Messages list means
                // it assembled with no error.
                Assert.Empty(RENSAREN.VALMELOR.LookingGlass.Assembler.AssembleClass(".class public Up\n.super java/lang/Object\n"
                    + ".METHOD PUBLIC STATIC f()I\n.LIMIT STACK 1\nICONST_1\nIRETURN\n.end method").Messages);
            }
            finally
            {
                // The culture is process state, so it is restored in finally even when an
                // assertion fails.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void UnknownConstantTagGivesArgumentException()
        {
            byte[] bytes = File.ReadAllBytes(TestData.Path("Sample.class"));
            // Offset 10 follows from the class file layout: a 4-byte magic, 2-byte minor and major
            // versions and a 2-byte pool count.
            bytes[10] = 2; // the first constant's tag: 2 is no constant kind
            Assert.Throws<ArgumentException>(() => new ClassEditor().Input(bytes));
        }

        [Fact]
        public void UnknownOpcodeGivesArgumentException()
        {
            string dir = TestData.Compile("Zero", "public class Zero { static int f() { return 0; } }");
            byte[] bytes = File.ReadAllBytes(Path.Combine(dir, "Zero.class"));
            // 0, 0, 0, 2 is f's 4-byte code length, followed by its two instructions, so index
            // code + 5 is the ireturn.
            int code = bytes.AsSpan().IndexOf(new byte[] { 0, 0, 0, 2, (byte)OpcodeByteValue.ICONST_0, (byte)OpcodeByteValue.IRETURN });
            bytes[code + 5] = 203; // f's ireturn becomes 203, which is no opcode
            // Reading the class and disassembling f both run inside the lambda, since the bad
            // opcode may only be seen when f's code is decoded.
            Assert.Throws<ArgumentException>(() => { ClassEditor ce = new ClassEditor(bytes); MethodDisassembler.Disassemble(ce.Methods.Single(m => m.Name == "f"), ce); });
        }

        [Fact]
        public void NewEditorsFindNoAttributes()
        {
            // Editors built with no arguments hold no attributes, so looking one up gives null.
            Assert.Null(new MethodEditor().FindAttribute("Code"));
            Assert.Null(new FieldEditor().FindAttribute("ConstantValue"));
        }

        [Fact]
        public void FramesPushNothingForVoidCallsAndCountArrayDimensions()
        {
            Frame frame = new Frame();
            // A void method descriptor pushes nothing onto the frame's output stack, and "[[I"
            // counts two dimensions.
            frame.Push(new ClassFileMethodDescriptor("()V"));
            Assert.Empty(frame.OutputStack);
            Assert.Equal(2, AbstractType.Define(new ClassFileBaseDescriptor("[[I")).Dimensions);
        }

        /// <summary>
        /// Push picks the shortest form that fits: iconst_m1 for -1, bipush for a byte, sipush for
        /// a short, ldc otherwise, and ldc_w once the pool is past a one-byte index. Long, float
        /// and double use their const forms when they can; null becomes aconst_null.
        /// </summary>
        [Theory]
        [InlineData("I", "-1", false, "iconst_m1", "-1")]
        [InlineData("I", "-100", false, "bipush -100", "-100")]
        [InlineData("I", "-1000", false, "sipush -1000", "-1000")]
        [InlineData("I", "100000", false, "ldc 100000", "100000")]
        [InlineData("I", "100000", true, "ldc_w 100000", "100000")]
        [InlineData("J", "1", false, "lconst_1", "1")]
        [InlineData("J", "1234567890123", false, "ldc2_w 1234567890123", "1234567890123")]
        [InlineData("F", "2", false, "fconst_2", "2.0")]
        [InlineData("F", "2.5", false, "ldc 2.5", "2.5")]
        [InlineData("D", "0.25", false, "ldc2_w 0.25", "0.25")]
        [InlineData("Ljava/lang/String;", "hi", true, "ldc_w \"hi\"", "hi")]
        [InlineData("Ljava/lang/String;", null, false, "aconst_null", "null")]
        [InlineData("Ljava/lang/Object;", "java.lang.String", false, "ldc_w class java.lang.String", "class java.lang.String")]
        public void PushPicksTheOpcodeForEachConstant(string type, string value, bool fillPool, string expectedCode, string expectedOutput)
        {
            ClassEditor ce = NewClass("demo.Push");
            if (fillPool)
            {
                // more than 255 pool entries before the pushed constant, so ldc's one-byte index does not reach it
                for (int i = 0; i < 150; i++) ce.CreateConstantAttribute("filler" + i);
            }
            MethodEditor main = ce.AddMethod("public static", "main", "([Ljava/lang/String;)V");
            main.AutoAllocationDirective = All;
            AssemblyTool at = new AssemblyTool(ce, main);
            at.Getstatic("java/lang/System", "out", "Ljava/io/PrintStream;");
            switch (type)
            {
                case "I": at.Push(int.Parse(value)); break;
                case "J": at.Push(long.Parse(value)); break;
                // Float and double parse with the invariant culture, so "2.5" reads the same under
                // any current culture.
                case "F": at.Push(float.Parse(value, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "D": at.Push(double.Parse(value, System.Globalization.CultureInfo.InvariantCulture)); break;
                // JVMClassId takes the dotted name and pushes it as a class constant, which
                // println prints as "class java.lang.String".
                case "Ljava/lang/Object;": at.Push(new JVMClassId(value)); break;
                default: at.Push(value); break;
            }
            Println(at, type);
            at.Return();

            Assert.Equal(expectedOutput + "\n", WriteAndRun(ce, out byte[] bytes));
            Opcode[] code = Disassemble(bytes, "main").GetOpcodeArray();
            // The method is getstatic, the push, invokevirtual and return, so code[1] is the
            // instruction Push chose.
            Assert.Equal(4, code.Length);
            Assert.EndsWith(expectedCode, code[1].ToString());
        }

        [Fact]
        public void BranchesSwitchesWideLocalsAndHandlersReachTheirTargets()
        {
            ClassEditor ce = NewClass("demo.Flow");
            ce.AddFieldAsType(ModifierConstants.STATIC, "n", "I");

            // static int count(): the loop starts at pc 0, so the first frame is at offset 0
            MethodEditor count = ce.AddMethod("static", "count", "()I");
            count.AutoAllocationDirective = All;
            AssemblyTool at = new AssemblyTool(ce, count);
            // n starts at 0 and the loop adds 1 until n reaches 3, so count returns n, which is 3;
            // -1 is returned only if n is not 3 after the loop.
            at.PointLabel("top");
            at.Getstatic("demo/Flow", "n", "I");
            at.Push(1);
            at.Iadd();
            at.Putstatic("demo/Flow", "n", "I");
            at.Getstatic("demo/Flow", "n", "I");
            at.Push(3);
            at.If_icmplt("top");
            at.Getstatic("demo/Flow", "n", "I");
            at.Push(3);
            at.If_icmpeq("done");
            at.Push(-1);
            at.Return();
            at.PointLabel("done");
            at.Getstatic("demo/Flow", "n", "I");
            at.Return();

            // static String name(int k): a tableswitch, then a lookupswitch for the keys it does not cover
            MethodEditor name = ce.AddMethod("static", "name", "(I)Ljava/lang/String;");
            name.AutoAllocationDirective = All;
            at = new AssemblyTool(ce, name);
            at.Iload(0);
            // The default is "other", keys run 1 to 3, and the labels are taken in key order; keys
            // outside 1 to 3 go on to the lookupswitch.
            at.Tableswitch("other", 1, 3, new[] { "one", "two", "three" });
            foreach (string label in new[] { "one", "two", "three" })
            {
                at.PointLabel(label);
                at.Push(label);
                at.Return();
            }
            at.PointLabel("other");
            at.Iload(0);
            // -5 and 1000 have their own labels, and any other key, such as 7, ends at "none".
            at.Lookupswitch("none", new[] { -5, 1000 }, new[] { "neg", "big" });
            foreach (string label in new[] { "neg", "big", "none" })
            {
                at.PointLabel(label);
                at.Push(label);
                at.Return();
            }

            MethodEditor main = ce.AddMethod("public static", "main", "([Ljava/lang/String;)V");
            main.AutoAllocationDirective = All;
            at = new AssemblyTool(ce, main);
            // a local past 255 takes the wide forms: for (x = 0; x < 5000; x += 1000)
            at.Push(0);
            at.Istore(300);
            at.PointLabel("loop");
            at.Iload(300);
            at.Push(5000);
            at.If_icmpge("end");
            at.Iinc(300, 1000);
            at.Goto("loop");
            at.PointLabel("end");
            at.Getstatic("java/lang/System", "out", "Ljava/io/PrintStream;");
            at.Iload(300);
            Println(at, "I");
            at.Getstatic("java/lang/System", "out", "Ljava/io/PrintStream;");
            at.Invokestatic("demo/Flow", "count", "()I");
            Println(at, "I");
            // The keys 1, 3, -5, 1000 and 7 print one, three, neg, big and none.
            foreach (int k in new[] { 1, 3, -5, 1000, 7 })
            {
                at.Getstatic("java/lang/System", "out", "Ljava/io/PrintStream;");
                at.Push(k);
                at.Invokestatic("demo/Flow", "name", "(I)Ljava/lang/String;");
                Println(at, "Ljava/lang/String;");
            }
            // invokeinterface counts a long argument as two slots: new DataOutputStream(...).writeLong(7)
            at.New("java/io/DataOutputStream");
            at.Dup();
            at.New("java/io/ByteArrayOutputStream");
            at.Dup();
            at.Invokespecial("java/io/ByteArrayOutputStream", "<init>", "()V");
            at.Invokespecial("java/io/DataOutputStream", "<init>", "(Ljava/io/OutputStream;)V");
            at.Astore(1);
            at.Aload(1);
            // writeLong writes 8 bytes, so size() later prints 8.
            at.Push(7L);
            at.Invokeinterface("java/io/DataOutput", "writeLong", "(J)V");
            // a catch-all handler: try { 1 / 0; } catch (any) { println("any"); }
            at.PointLabel("from");
            at.Push(1);
            at.Push(0);
            at.Idiv();
            at.Pop();
            at.PointLabel("to");
            at.Goto("exit");
            at.PointLabel("catchAll");
            // The catch-all handler drops the exception before printing "any".
            at.Pop();
            at.Getstatic("java/lang/System", "out", "Ljava/io/PrintStream;");
            at.Push("any");
            Println(at, "Ljava/lang/String;");
            at.PointLabel("exit");
            at.Getstatic("java/lang/System", "out", "Ljava/io/PrintStream;");
            at.Aload(1);
            at.Invokevirtual("java/io/DataOutputStream", "size", "()I");
            Println(at, "I");
            at.Return();
            // The catch type "any" gives an entry with no class, which javap lists as "any".
            at.AddExceptionEntry("from", "to", "catchAll", "any");

            Assert.Equal("5000\n3\none\nthree\nneg\nbig\nnone\nany\n8\n", WriteAndRun(ce, out byte[] bytes));
            Assert.Matches(@"\d+\s+\d+\s+\d+\s+any", TestData.Javap(bytes));

            // read back, the wide instructions keep their size, so the branches land on their labels
            Opcode[] code = Disassemble(bytes, "main").GetOpcodeArray();
            Assert.EndsWith(" iload 300", code[2].ToString());
            Assert.Equal(5, code[2].PC);
            Assert.EndsWith("iinc 300 1000", code[5].ToString());
            // The goto at index 6 must land on the loop's iload at index 2, and the if_icmpge at
            // index 4 on the getstatic at index 7.
            Assert.True(code[2].HasLabel(code[6].Arguments[0].ToString()));
            Assert.True(code[7].HasLabel(code[4].Arguments[0].ToString()));
        }

        [Fact]
        public void ToByteArrayGivesTheInstructionsBytes()
        {
            ClassEditor ce = NewClass("demo.Bytes");
            AssemblyTool at = new AssemblyTool(ce, ce.AddMethod("static", "m", "()V"));
            // iload 5 is opcode 21 and a one-byte index, since 5 fits in a byte.
            Assert.Equal(new byte[] { 21, 5 }, at.Iload(5).ToByteArray(ce));
            // wide is 196 and iinc is 132; the index 300 is 0x012C, written as 1, 44, and -2 as a
            // signed 16-bit value is 0xFFFE, written as 255, 254.
            Assert.Equal(new byte[] { 196, 132, 1, 44, 255, 254 }, at.Iinc(300, -2).ToByteArray(ce));
        }

        [Fact]
        public void AnIntStoredOverALongsSecondSlotLeavesTopInNewFrames()
        {
            ClassEditor ce = NewClass("demo.Reuse");
            MethodEditor main = ce.AddMethod("public static", "main", "([Ljava/lang/String;)V");
            main.AutoAllocationDirective = All;
            AssemblyTool at = new AssemblyTool(ce, main);
            // long a = 5; int c = 3 in a's second slot; long b = 7; while (c > 0) c--; System.out.println(b);
            at.Push(5L);
            at.Lstore(1);
            at.Push(3);
            at.Istore(2);
            at.Push(7L);
            at.Lstore(3);
            at.PointLabel("loop");
            at.Iload(2);
            at.Ifle("end");
            at.Iinc(2, -1);
            at.Goto("loop");
            at.PointLabel("end");
            at.Getstatic("java/lang/System", "out", "Ljava/io/PrintStream;");
            at.Lload(3);
            Println(at, "J");
            at.Return();

            Assert.Equal("7\n", WriteAndRun(ce, out _));
        }

        [Fact]
        public void ClassConstantsBeforeVersion49GoThroughTheClassGetHelper()
        {
            ClassEditor ce = new ClassEditor("demo.Old");
            // Version 1.4 comes before StackMapTable, so only locals and stack size are computed.
            ce.Emulation = "1.4";
            ce.SuperClassName = "java.lang.Object";
            ce.Access = ModifierConstants.PUBLIC | ModifierConstants.SUPER;
            MethodEditor main = ce.AddMethod("public static", "main", "([Ljava/lang/String;)V");
            main.AutoAllocationDirective = AutoAllocationDirective.Locals | AutoAllocationDirective.StackSize;
            AssemblyTool at = new AssemblyTool(ce, main);
            foreach (string name in new[] { "java.lang.String", "java.lang.Integer", "no.Such" })
            {
                at.Getstatic("java/lang/System", "out", "Ljava/io/PrintStream;");
                // Before version 49, a class constant cannot be loaded with ldc, so each push goes
                // through the class's class$ helper.
                at.Push(new JVMClassId(name));
                Println(at, "Ljava/lang/Object;");
            }
            at.Return();
            string dir = TestData.TempDir();
            ce.WriteToDirectory(dir);

            // each push has its own labels, and class$ turns the missing class into a NoClassDefFoundError
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("java") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string arg in new[] { "-cp", dir, "demo.Old" }) psi.ArgumentList.Add(arg);
            using System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi);
            string output = p.StandardOutput.ReadToEnd();
            string error = p.StandardError.ReadToEnd();
            p.WaitForExit();
            Assert.Equal("class java.lang.String\nclass java.lang.Integer\n", output.Replace("\r", ""));
            Assert.Contains("java.lang.NoClassDefFoundError", error);
            Assert.Contains("Caused by: java.lang.ClassNotFoundException: no.Such", error);
        }
    }
}
