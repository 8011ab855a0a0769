/*
 * Builds JVM classes in memory from ClassModel, FieldModel, MethodModel and CodeBlock objects,
 * adding raw instructions and print, println and call templates. Each class is saved with
 * ModelFileIO, then checked through javap output, a java run and a reload. The tests also cover
 * the model's validation rules and the frames StackMapFrameAnalyzer records at branch targets.
 * Validation is switched through the static Configuration.Validate, which every model shares, so
 * this class sits in the xUnit "Configuration" collection and does not run in parallel with other
 * tests in it.
 */
using RENSAREN.VALMELOR.LookingGlass;
using Xunit;

namespace LookingGlass.Tests
{
    /// <summary>A class built in code, its validation rules, and the model's stack map frames.</summary>
    [Collection("Configuration")]
    public class BuildInCodeTests
    {
        /// <summary>
        /// Builds a bare instruction and attaches the label only when one is given, so a Jump
        /// elsewhere in the same block can name it as a target.
        /// </summary>
        private static Instruction Op(OpcodeValues oc, string label = null)
        {
            Instruction i = new Instruction(oc);
            if (label != null) i.AddLabel(label);
            return i;
        }

        /// <summary>
        /// The label goes on before the slot argument, so a labelled load or store can itself be a
        /// jump target, as "body" and "test" are below.
        /// </summary>
        private static Instruction Slot(OpcodeValues oc, int slot, string label = null)
        {
            Instruction i = Op(oc, label);
            i.AddSlotArgument(slot);
            return i;
        }

        /// <summary>
        /// The target is only a name here; it resolves only if some instruction in the same block
        /// carries that label.
        /// </summary>
        private static Instruction Jump(OpcodeValues oc, string target)
        {
            Instruction i = new Instruction(oc);
            i.AddLabelArgument(target);
            return i;
        }

        /// <summary>
        /// Owner is an internal name with slashes, as the JVM's constant pool uses, and desc is the
        /// method descriptor.
        /// </summary>
        private static Instruction Invoke(OpcodeValues oc, string owner, string name, string desc)
        {
            Instruction i = new Instruction(oc);
            i.AddMethodSpecArgument(owner, name, desc);
            return i;
        }

        /// <summary>
        /// static String greeting = "Hello"; Built() {}; static int twice(int n) { return n + n; }
        /// main: print(greeting); println(" world"); for (int i = 0; i &lt; 3; i++) { String s = Integer.toString(twice(i)); println(s); }
        /// </summary>
        private static ClassModel BuildClass()
        {
            // Emulation "SE17" is what the later javap check reads back as major version 61.
            ClassModel cm = new ClassModel();
            cm.Name = "Built";
            cm.Emulation = "SE17";
            cm.Public = true;
            cm.Super = true;

            FieldModel greeting = new FieldModel { Name = "greeting", Static = true, Descriptor = "Ljava/lang/String;" };
            // The string assigned here is the "Hello" that main's first print shows when the class
            // runs.
            greeting.SetAssignment("Hello");
            cm.AddField(greeting);

            MethodModel ctor = new MethodModel { Name = "Built", Constructor = true, Public = true, Descriptor = "()V" };
            ctor.Block = new CodeBlock();
            // The constructor loads this and calls Object's <init> on it, which the JVM requires
            // before the constructor returns.
            ctor.Block.AddInstruction(Op(OpcodeValues.ALOAD_0));
            ctor.Block.AddInstruction(Invoke(OpcodeValues.INVOKESPECIAL, "java/lang/Object", "<init>", "()V"));
            ctor.Block.AddInstruction(Op(OpcodeValues.RETURN));
            cm.AddMethod(ctor);

            // twice is static, so slot 0 is its int argument; loading it twice and adding gives n
            // + n, e.g. 2 for n = 1.
            MethodModel twice = new MethodModel { Name = "twice", Static = true, Descriptor = "(I)I" };
            twice.Block = new CodeBlock();
            twice.Block.AddInstruction(Op(OpcodeValues.ILOAD_0));
            twice.Block.AddInstruction(Op(OpcodeValues.ILOAD_0));
            twice.Block.AddInstruction(Op(OpcodeValues.IADD));
            twice.Block.AddInstruction(Op(OpcodeValues.IRETURN));
            cm.AddMethod(twice);

            MethodModel main = new MethodModel { Name = "main", Public = true, Static = true, Descriptor = "([Ljava/lang/String;)V" };
            // Id 2 matches the ASTORE 2 below: slot 0 holds args and slot 1 the loop counter, so
            // the string goes in slot 2.
            VariableModel s = new VariableModel { Name = "s", Id = 2, Descripter = new BaseDescriptor("Ljava/lang/String;"), VariableType = VariableType.Local };
            CodeBlock b = main.Block = new CodeBlock();
            ClassId self = new ClassId("Built");

            // The print template is given the static field and its owning class, and emits code
            // that prints the field's value with no newline.
            PrintCodeTemplate print = new PrintCodeTemplate();
            print.AddData(greeting, self);
            b.AddTemplate(print);
            PrintlnCodeTemplate world = new PrintlnCodeTemplate();
            world.AddData(" world");
            b.AddTemplate(world);

            // Loop layout: i = 0 is stored in slot 1, then control jumps straight to "test" and
            // enters "body" only while i < 3. For i = 0, 1, 2 twice gives 0, 2, 4, each printed on
            // its own line.
            b.AddInstruction(Op(OpcodeValues.ICONST_0));
            b.AddInstruction(Slot(OpcodeValues.ISTORE, 1));
            b.AddInstruction(Jump(OpcodeValues.GOTO, "test"));
            b.AddInstruction(Slot(OpcodeValues.ILOAD, 1, "body"));
            // The call template invokes twice on the class self; it takes the int that ILOAD 1
            // left on the stack and leaves its result for Integer.toString.
            CallCodeTemplate call = new CallCodeTemplate();
            call.AddData(twice, self);
            b.AddTemplate(call);
            b.AddInstruction(Invoke(OpcodeValues.INVOKESTATIC, "java/lang/Integer", "toString", "(I)Ljava/lang/String;"));
            b.AddInstruction(Slot(OpcodeValues.ASTORE, 2));
            PrintlnCodeTemplate number = new PrintlnCodeTemplate();
            number.AddData(s);
            b.AddTemplate(number);
            // IINC takes two arguments, the slot first and then the amount, so slot 1 grows by 1
            // on each pass.
            Instruction inc = Op(OpcodeValues.IINC);
            inc.AddSlotArgument(1);
            inc.AddIntegerArgument(1);
            b.AddInstruction(inc);
            b.AddInstruction(Slot(OpcodeValues.ILOAD, 1, "test"));
            b.AddInstruction(Op(OpcodeValues.ICONST_3));
            // The branch back to "body" is taken while i < 3; once i reaches 3, control falls
            // through to RETURN.
            b.AddInstruction(Jump(OpcodeValues.IF_ICMPLT, "body"));
            b.AddInstruction(Op(OpcodeValues.RETURN));
            cm.AddMethod(main);
            return cm;
        }

        /// <summary>
        /// Writes BuildClass's class to disk, checks it with javap and java, and reads it back into
        /// a new model.
        /// </summary>
        [Fact]
        public void BuiltClassIsWrittenReadBackAndRuns()
        {
            ClassModel cm = BuildClass();
            string dir = TestData.TempDir();
            ModelFileIO.Instance.SaveBinary(System.IO.Path.Combine(dir, "Built.class"), cm);

            string javap = TestData.Run("javap", "-v", "-p", System.IO.Path.Combine(dir, "Built.class"));
            Assert.Contains("major version: 61", javap);
            Assert.Contains("static java.lang.String greeting;", javap);
            // print writes "Hello" with no newline and println adds " world", so the first line is
            // "Hello world", followed by the loop's 0, 2 and 4.
            Assert.Equal("Hello world\n0\n2\n4\n", TestData.Run("java", "-cp", dir, "Built"));

            ClassModel back = ModelFileIO.Instance.LoadBinary(System.IO.Path.Combine(dir, "Built.class"));
            Assert.Equal("Built", back.Name);
            Assert.Equal("greeting", Assert.Single(back.Fields).Name);
            // The constructor's model Name is "Built", but JVMName gives the JVM's "<init>", in
            // the order the methods were added.
            Assert.Equal(new[] { "<init>", "twice", "main" }, back.Methods.Select(m => m.JVMName));
            // Methods[2] is main, since the read-back order matches the order the methods were
            // added in.
            Assert.Contains(back.Methods[2].Block.GetInstructions(), i => i.OpcodeDetail.Value == OpcodeValues.IF_ICMPLT);
        }

        /// <summary>Each value assigned boxed, and through the typed SetAssignment the compiler picks for its type.</summary>
        [Theory]
        [InlineData((sbyte)-5, "byte c", "int -5")]
        [InlineData((short)-7, "short c", "int -7")]
        [InlineData((ushort)7, "short c", "int 7")]
        [InlineData(7u, "int c", "int 7")]
        [InlineData(7ul, "long c", "long 7l")]
        [InlineData('x', "char c", "int 120")]
        [InlineData(true, "boolean c", "int 1")]
        public void FieldConstantOfEachAssignedTypeIsWritten(object value, string field, string constant)
        {
            // A new class and field is built for each assignment path, so one path's result cannot
            // show up in the other's javap.
            foreach (Action<FieldModel> assign in new Action<FieldModel>[] { fm => fm.SetAssignment(value), fm => fm.SetAssignment((dynamic)value) })
            {
                ClassModel cm = new ClassModel { Name = "Consts" };
                FieldModel f = new FieldModel { Name = "c", Static = true };
                assign(f);
                cm.AddField(f);

                string javap = TestData.Javap(ModelFileIO.Instance.SaveTo(cm));
                Assert.Contains("static " + field + ";", javap);
                Assert.Contains("ConstantValue: " + constant, javap);
            }
        }

        /// <summary>
        /// Checks that a save after a change to the field's descriptor writes the new type.
        /// </summary>
        [Fact]
        public void ChangedFieldDescriptorIsWritten()
        {
            ClassModel cm = new ClassModel { Name = "Desc" };
            FieldModel g = new FieldModel { Name = "g", Static = true };
            cm.AddField(g);
            // The first save happens before the descriptor changes; the second save must still
            // reflect the later change.
            ModelFileIO.Instance.SaveTo(cm);

            g.Descriptor = "Ljava/lang/String;";
            Assert.Contains("static java.lang.String g;", TestData.Javap(ModelFileIO.Instance.SaveTo(cm)));
        }

        /// <summary>Outer and its two children in package a.b; a class loaded after them lists Outer's declared classes.</summary>
        [Fact]
        public void InnerClassEntriesNameClassesWithTheirPackage()
        {
            // Both children are built from outer and referenced by it, so Outer's InnerClasses
            // attribute lists them.
            ClassModel outer = new ClassModel { Name = "Outer", Package = "a.b" };
            ClassModel[] models = { outer, outer.BuildAndReferenceChildNamedInnerClassModel("Inner"), outer.BuildAndReferenceChildAnonymousClassModel() };
            string dir = TestData.TempDir();
            // ClassFilename is joined under dir, and for package a.b it lands in a/b, so that
            // folder is created first.
            Directory.CreateDirectory(System.IO.Path.Combine(dir, "a", "b"));
            foreach (ClassModel cm in models)
            {
                cm.Emulation = "SE17";
                ModelFileIO.Instance.SaveBinary(System.IO.Path.Combine(dir, cm.ClassFilename), cm);
            }

            string javap = TestData.Run("javap", "-v", "-p", System.IO.Path.Combine(dir, outer.ClassFilename));
            Assert.Contains("class a/b/Outer$Inner of class a/b/Outer", javap);
            Assert.Contains("class a/b/Outer$1", javap);
            // Check is compiled on its own and prints the names from Class.getDeclaredClasses,
            // which leaves out anonymous classes; that is why only Outer$Inner is expected,
            // although javap lists Outer$1 too.
            string check = TestData.Compile("Check", "public class Check { public static void main(String[] a) throws Exception { for (Class<?> c : Class.forName(\"a.b.Outer\").getDeclaredClasses()) System.out.print(c.getName()); } }");
            Assert.Equal("a.b.Outer$Inner", TestData.Run("java", "-cp", check + System.IO.Path.PathSeparator + dir, "Check"));
        }

        /// <summary>
        /// main loads the class constant of the nested interface Map$Entry with LDC_W and prints
        /// it.
        /// </summary>
        [Fact]
        public void ClassConstantOfANestedClassIsLoaded()
        {
            ClassModel cm = new ClassModel { Name = "Nested", Emulation = "SE17", Public = true, Super = true };
            Instruction getOut = Op(OpcodeValues.GETSTATIC);
            getOut.AddFieldSpecArgument("java/lang/System", "out", "Ljava/io/PrintStream;");
            Instruction ldc = Op(OpcodeValues.LDC_W);
            // The internal name keeps its '$', so the constant names the nested type that the JVM
            // loads.
            ldc.AddConstantArgument(ClassId.FromInternal("java/util/Map$Entry"));
            // Method makes a static ()V method, so main's descriptor and access are overwritten
            // after it is built.
            MethodModel main = Method("main", getOut, ldc, Invoke(OpcodeValues.INVOKEVIRTUAL, "java/io/PrintStream", "print", "(Ljava/lang/Object;)V"), Op(OpcodeValues.RETURN));
            main.Descriptor = "([Ljava/lang/String;)V";
            main.Public = true;
            cm.AddMethod(main);

            string dir = TestData.TempDir();
            ModelFileIO.Instance.SaveBinary(System.IO.Path.Combine(dir, "Nested.class"), cm);
            // Class.toString puts "interface" in front of an interface's name, so this output
            // shows the constant resolved to Map$Entry itself.
            Assert.Equal("interface java.util.Map$Entry", TestData.Run("java", "-cp", dir, "Nested"));
        }

        /// <summary>
        /// Both spellings, in either case and with or without a space, must map to major version
        /// 61.
        /// </summary>
        [Theory]
        [InlineData("se17.0")]
        [InlineData("SE 17.0")]
        public void EmulationTakesTheFormsClassEditorTakes(string emulation)
        {
            Assert.Equal(61, ClassAt(emulation).MajorVersion);
        }

        [Fact]
        public void VariableOfAnArgumentIsFoundByNameAndScope()
        {
            // The argument is built from the variable, and its key must find that same variable in
            // the method by name and scope.
            MethodModel m = new MethodModel { Name = "m", Static = true, Descriptor = "()V" };
            VariableModel v = new VariableModel { Name = "v", Id = 0, Scope = 1, Descripter = new BaseDescriptor("I"), VariableType = VariableType.Local };
            m.AddVariable(v);
            BasicArgument arg = BasicArgument.ArgumentFrom(v);
            // The argument is marked as a variable before its variable model is asked for.
            arg.Variable = true;

            Assert.Same(v, m.GetVariable(arg.GetVariableModel().Key));
        }

        [Fact]
        public void VariableOfAnInstructionIsFoundByNameAndScope()
        {
            MethodModel m = new MethodModel { Name = "m", Static = true, Descriptor = "()V" };
            VariableModel v = new VariableModel { Name = "v", Id = 0, Scope = 1, Descripter = new BaseDescriptor("I"), VariableType = VariableType.Local };
            m.AddVariable(v);
            // AddVariable makes the variable the instruction's first basic argument, whose key
            // must lead back to the same object.
            Instruction load = new Instruction(OpcodeValues.ILOAD);
            load.AddVariable(v);

            Assert.Same(v, m.GetVariable(load.BasicArguments[0].GetVariableModel().Key));
        }

        [Fact]
        public void RemovedVariableLeavesTheMethodAndItsTable()
        {
            ClassModel cm = new ClassModel { Name = "Vars", Emulation = "SE17" };
            // (JI)V on an instance method uses slot 0 for this, slots 1 and 2 for the long and
            // slot 3 for the int.
            MethodModel m = new MethodModel { Name = "m", Descriptor = "(JI)V" };
            // x and y get no Id here, so whatever slots AddVariable gives them are used; z copies
            // y's Id only after y has been added.
            VariableModel x = new VariableModel { Name = "x", Descripter = new BaseDescriptor("I"), VariableType = VariableType.Local };
            VariableModel y = new VariableModel { Name = "y", Descripter = new BaseDescriptor("I"), VariableType = VariableType.Local };
            m.AddVariable(x);
            m.AddVariable(y);
            // z shares y's slot, as a local of a disjoint range may
            VariableModel z = new VariableModel { Name = "z", Id = y.Id, Descripter = new BaseDescriptor("I"), VariableType = VariableType.Local };
            m.AddVariable(z);
            m.Block = new CodeBlock();
            m.Block.AddInstruction(Op(OpcodeValues.RETURN));
            cm.AddMethod(m);

            // Removing z must not take y, which shares its slot, out of the model or out of the
            // LocalVariableTable that javap shows.
            m.RemoveVariable(z);
            Assert.Null(m.GetVariable("z"));
            Assert.Same(x, m.GetVariable("x"));
            Assert.Same(y, m.GetVariable("y"));
            string javap = TestData.Javap(ModelFileIO.Instance.SaveTo(cm));
            Assert.Matches(@"\s+y\s+I\n", javap);
            Assert.DoesNotMatch(@"\s+z\s+I\n", javap);
        }

        /// <summary>
        /// Checks that removed and cleared instructions take their labels with them.
        /// </summary>
        [Fact]
        public void RemovedAndClearedLabelsNoLongerResolve()
        {
            CodeBlock b = new CodeBlock();
            b.AddInstruction(Op(OpcodeValues.NOP, "L1"));
            b.AddInstruction(Op(OpcodeValues.NOP, "c"));
            // Index 1 is the instruction labelled "c", so only "L1" is left, and the indexer gives
            // null for the label that is gone.
            b.Remove(1);
            Assert.Equal(new[] { "L1" }, b.Labels);
            Assert.Null(b["c"]);

            // Clear drops every instruction along with its labels; a label added to an instruction
            // after it is already in the block is still indexed, at position 0.
            b.Clear();
            Instruction later = Op(OpcodeValues.RETURN);
            b.AddInstruction(later);
            later.AddLabel("L2");
            Assert.Equal(0, b.IndexOfLabel("L2"));
            Assert.Null(b["L1"]);
        }

        [Theory]
        [InlineData("instance field")]
        [InlineData("field without class")]
        [InlineData("method without class")]
        public void TemplatesRefuseArgumentsTheyCannotLoad(string arguments)
        {
            FieldModel instanceField = new FieldModel { Name = "text", Descriptor = "Ljava/lang/String;" };
            MethodModel method = new MethodModel { Name = "run", Static = true, Descriptor = "()V" };
            // Each case gives a template data it cannot load: a non-static field together with a
            // class, a field with no class, or a method with its class as a plain string instead
            // of a ClassId. The default arm covers "method without class".
            Action addData = arguments switch
            {
                "instance field" => () => new PrintlnCodeTemplate().AddData(instanceField, new ClassId("Built")),
                "field without class" => () => new PrintCodeTemplate().AddData(instanceField),
                _ => () => new CallCodeTemplate().AddData(method, "Built"),
            };
            Assert.Throws<InvalidOperationException>(addData);
        }

        /// <summary>
        /// println with a local variable emits an aload whose argument leads back to the variable,
        /// so Id 2 is read back.
        /// </summary>
        [Fact]
        public void ATemplatesVariableArgumentGivesItsVariableBack()
        {
            PrintlnCodeTemplate println = new PrintlnCodeTemplate();
            println.AddData(new VariableModel { Name = "s", Id = 2, Descripter = new BaseDescriptor("Ljava/lang/String;"), VariableType = VariableType.Local });
            Assert.Equal(2, println.Instructions.Single(i => i.OpcodeName == "aload").BasicArguments[0].GetVariableModel().Id);
        }

        /// <summary>
        /// int m(int n) { int sum = 0; for (int i = 0; i &lt; n; i++) { System.out.println((i &amp; 1) == 0 ? sum + 2 : sum); sum += i; } return sum; }
        /// </summary>
        [Fact]
        public void AnalyzerRecordsFramesAtBranchTargets()
        {
            // m is an instance method, so the frames list class Built for this in slot 0, then n,
            // sum and i as Integer in slots 1 to 3.
            ClassModel cm = new ClassModel { Name = "Built" };
            MethodModel m = new MethodModel { Name = "m", Descriptor = "(I)I" };
            CodeBlock b = m.Block = new CodeBlock();
            b.AddInstruction(Op(OpcodeValues.ICONST_0));
            b.AddInstruction(Op(OpcodeValues.ISTORE_2));
            b.AddInstruction(Op(OpcodeValues.ICONST_0));
            b.AddInstruction(Op(OpcodeValues.ISTORE_3));
            b.AddInstruction(Jump(OpcodeValues.GOTO, "test"));
            // System.out is pushed before the parity test, so it is on the stack at both "even"
            // and "join".
            Instruction getOut = Op(OpcodeValues.GETSTATIC, "body");
            getOut.AddFieldSpecArgument("java/lang/System", "out", "Ljava/io/PrintStream;");
            b.AddInstruction(getOut);
            b.AddInstruction(Op(OpcodeValues.ILOAD_3));
            b.AddInstruction(Op(OpcodeValues.ICONST_1));
            b.AddInstruction(Op(OpcodeValues.IAND));
            b.AddInstruction(Jump(OpcodeValues.IFEQ, "even"));
            b.AddInstruction(Op(OpcodeValues.ILOAD_2));
            b.AddInstruction(Jump(OpcodeValues.GOTO, "join"));
            b.AddInstruction(Op(OpcodeValues.ILOAD_2, "even"));
            b.AddInstruction(Op(OpcodeValues.ICONST_2));
            b.AddInstruction(Op(OpcodeValues.IADD));
            Instruction println = Invoke(OpcodeValues.INVOKEVIRTUAL, "java/io/PrintStream", "println", "(I)V");
            // AddLabel returns the instruction it labels, so the labelled invoke can be added in
            // one step.
            b.AddInstruction(println.AddLabel("join"));
            b.AddInstruction(Op(OpcodeValues.ILOAD_2));
            b.AddInstruction(Op(OpcodeValues.ILOAD_3));
            b.AddInstruction(Op(OpcodeValues.IADD));
            b.AddInstruction(Op(OpcodeValues.ISTORE_2));
            Instruction inc = Op(OpcodeValues.IINC);
            inc.AddSlotArgument(3);
            inc.AddIntegerArgument(1);
            b.AddInstruction(inc);
            b.AddInstruction(Op(OpcodeValues.ILOAD_3, "test"));
            b.AddInstruction(Op(OpcodeValues.ILOAD_1));
            b.AddInstruction(Jump(OpcodeValues.IF_ICMPLT, "body"));
            b.AddInstruction(Op(OpcodeValues.ILOAD_2));
            b.AddInstruction(Op(OpcodeValues.IRETURN));
            cm.AddMethod(m);

            // The analyzer follows the control flow and sets StackFrameModel only on the
            // instructions it gives a frame.
            new StackMapFrameAnalyzer(m).ControlFlowAnalysisAndUpdate();

            const string locals = "LOCALS[class Built,Integer,Integer,Integer]";
            // Frames appear only at the four branch targets. At "join", both arms have pushed an
            // int on top of PrintStream, which is why the stack lists both.
            Assert.Equal(
                new[]
                {
                    "body:TYPE[FullFrame];STACK[];" + locals,
                    "even:TYPE[FullFrame];STACK[class java.io.PrintStream];" + locals,
                    "join:TYPE[FullFrame];STACK[class java.io.PrintStream,Integer];" + locals,
                    "test:TYPE[FullFrame];STACK[];" + locals,
                },
                b.GetInstructions().Where(i => i.StackFrameModel != null).Select(i => i.Labels[0] + ":" + i.StackFrameModel));
        }

        /// <summary>Gives each method the analyzer's frames in place of any it has, writes the class without automatic frames and runs it.</summary>
        private static string RunWithAnalyzerFrames(ClassModel cm, bool viaAutoAllocate = false)
        {
            // Frames already on the instructions, such as those of a loaded class, are cleared
            // first, so only the analyzer's frames, or those AutoAllocate makes, are written.
            // Methods without a Block are skipped.
            foreach (MethodModel m in cm.Methods.Where(m => m.Block != null))
            {
                foreach (Instruction i in m.Block.GetInstructions()) i.StackFrameModel = null;
                if (viaAutoAllocate) m.AutoAllocate();
                else new StackMapFrameAnalyzer(m).ControlFlowAnalysisAndUpdate();
            }
            // With automatic generation off, the StackMapTable written comes from the frames just
            // set, and java's verifier checks those frames when it loads the class.
            cm.AutomaticStackMapGeneration = false;
            string dir = TestData.TempDir();
            ModelFileIO.Instance.SaveBinary(System.IO.Path.Combine(dir, cm.Name + ".class"), cm);
            return TestData.Run("java", "-cp", dir, cm.Name);
        }

        /// <summary>A String constant, locals stored out of slot order, a join of two classes, an array kept in a local across a loop, and a branch before a constructor's call to another.</summary>
        [Theory]
        [InlineData("static String m(boolean f) { return f ? \"a\" : \"b\"; }", "m(true) + m(false)", "ab")]
        [InlineData("static int m(int n) { String s; int k = n * 2; s = \"x\"; for (int i = 0; i < n; i++) k += i; return k + s.length(); }", "m(3)", "10")]
        [InlineData("static int m(int n) { if (n > 0) { String s = \"p\"; n += s.length(); } else { Integer k = n; n = k - 1; } return n; }", "m(2) + \" \" + m(-3)", "3 -4")]
        [InlineData("static int m(int[] a) { int[] b = a; int s = 0; for (int i = 0; i < 3; i++) s += i; return s + b.length; }", "m(new int[4])", "7")]
        [InlineData("C(int n) { this(n > 0 ? \"p\" : \"n\"); } C(String s) { System.out.print(s); }", "new C(1) == null", "pfalse")]
        public void AnalyzerFramesOfCompiledMethodsPassTheVerifier(string method, string call, string printed)
        {
            // Worked cases: m(3) gives k = 6 + 0 + 1 + 2 = 9, plus "x".length() = 10; m(-3) boxes
            // -3 and returns -4; m(new int[4]) gives 0 + 1 + 2 + 4 = 7; and new C(1) prints "p"
            // and then false.
            string dir = TestData.Compile("C", "public class C { " + method + " public static void main(String[] a) { System.out.print(" + call + "); } }");
            Assert.Equal(printed, RunWithAnalyzerFrames(ModelFileIO.Instance.LoadBinary(System.IO.Path.Combine(dir, "C.class"))));
        }

        /// <summary>
        /// A class constant pushes java/lang/Class, and a handler that several catch classes share
        /// holds them joined through the class's resolver, which here knows the exceptions thrown.
        /// </summary>
        [Theory]
        [InlineData("static String m(boolean c) { Class<?> k = c ? String.class : Integer.class; return k.getSimpleName(); }", "m(true) + m(false)", "StringInteger")]
        [InlineData("static String m(boolean c) { Object k = C.class; if (c) k = \"other\"; return String.valueOf(k); }", "m(true) + m(false)", "otherclass C")]
        [InlineData("static String m(String s, int d) { try { return \"\" + Integer.parseInt(s) / d; } catch (NumberFormatException | ArithmeticException e) { return describe(e); } } static String describe(RuntimeException e) { return e.getClass().getSimpleName(); }",
            "m(\"x\", 1) + m(\"4\", 0) + m(\"4\", 2)", "NumberFormatExceptionArithmeticException2")]
        public void AnalyzerTypesClassConstantsAndSharedHandlers(string method, string call, string printed)
        {
            string dir = TestData.Compile("C", "public class C { " + method + " public static void main(String[] a) { System.out.print(" + call + "); } }");
            ClassModel cm = ModelFileIO.Instance.LoadBinary(System.IO.Path.Combine(dir, "C.class"));
            // A small class tree: Up gives a name's parent, or null for names not in it, which
            // ends the chain.
            var parents = new Dictionary<string, string> { ["java/lang/NumberFormatException"] = "java/lang/IllegalArgumentException", ["java/lang/IllegalArgumentException"] = "java/lang/RuntimeException", ["java/lang/ArithmeticException"] = "java/lang/RuntimeException" };
            string Up(string name) => parents.TryGetValue(name, out string parent) ? parent : null;
            // The resolver walks l's ancestors and, for each, all of r's, returning the first name
            // they share. NumberFormatException and ArithmeticException meet only at
            // RuntimeException, the type describe takes; when nothing matches it falls back to
            // Object.
            cm.CommonAncestorResolver = (l, r) =>
            {
                for (string a = l.InternalClassName; a != null; a = Up(a))
                    for (string b = r.InternalClassName; b != null; b = Up(b))
                        if (a == b) return ClassId.FromInternal(a);
                return ClassId.FromInternal("java/lang/Object");
            };
            // m("x", 1) fails parsing, m("4", 0) divides by zero, and m("4", 2) gives "" + 2, so
            // the printed names are followed by 2.
            Assert.Equal(printed, RunWithAnalyzerFrames(cm));
        }

        /// <summary>
        /// static int parse(String s) { try { int n = Integer.parseInt(s); return n * 2; } catch (NumberFormatException e) { return -1; } }
        /// main: System.out.print(parse("21")); System.out.print(parse("x"));
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnalyzerGivesHandlersTheLocalsOfTheirRange(bool viaAutoAllocate)
        {
            // parse keeps the int n in slot 1 inside the try range, while the handler stores the
            // exception in that same slot. The handler's frame therefore has to come from the
            // locals the range starts with, not from the int.
            ClassModel cm = new ClassModel { Name = "Guard", Emulation = "SE17", Public = true, Super = true };
            MethodModel parse = new MethodModel { Name = "parse", Static = true, Descriptor = "(Ljava/lang/String;)I" };
            CodeBlock b = parse.Block = new CodeBlock();
            b.AddInstruction(Op(OpcodeValues.ALOAD_0, "start"));
            b.AddInstruction(Invoke(OpcodeValues.INVOKESTATIC, "java/lang/Integer", "parseInt", "(Ljava/lang/String;)I"));
            b.AddInstruction(Op(OpcodeValues.ISTORE_1));
            b.AddInstruction(Op(OpcodeValues.ILOAD_1));
            b.AddInstruction(Op(OpcodeValues.ICONST_2));
            b.AddInstruction(Op(OpcodeValues.IMUL));
            b.AddInstruction(Op(OpcodeValues.IRETURN));
            b.AddInstruction(Op(OpcodeValues.ASTORE_1, "handler"));
            b.AddInstruction(Op(OpcodeValues.ICONST_M1));
            b.AddInstruction(Op(OpcodeValues.IRETURN));
            // The range runs from "start" up to "handler", and the handler code starts at
            // "handler", for NumberFormatException only.
            b.AddExceptionHandler(new ExceptionHandlerModel("start", "handler", "handler", "java/lang/NumberFormatException"));
            cm.AddMethod(parse);

            MethodModel main = new MethodModel { Name = "main", Public = true, Static = true, Descriptor = "([Ljava/lang/String;)V" };
            main.Block = new CodeBlock();
            // main calls parse on "21" and on "x" and prints each result with no newline, so 42
            // and -1 come out as "42-1".
            foreach (string text in new[] { "21", "x" })
            {
                Instruction getOut = Op(OpcodeValues.GETSTATIC);
                getOut.AddFieldSpecArgument("java/lang/System", "out", "Ljava/io/PrintStream;");
                main.Block.AddInstruction(getOut);
                Instruction ldc = Op(OpcodeValues.LDC);
                ldc.AddConstantArgument(text);
                main.Block.AddInstruction(ldc);
                main.Block.AddInstruction(Invoke(OpcodeValues.INVOKESTATIC, "Guard", "parse", "(Ljava/lang/String;)I"));
                main.Block.AddInstruction(Invoke(OpcodeValues.INVOKEVIRTUAL, "java/io/PrintStream", "print", "(I)V"));
            }
            main.Block.AddInstruction(Op(OpcodeValues.RETURN));
            cm.AddMethod(main);

            // The frames come either straight from the analyzer or through AutoAllocate, and both
            // must pass the verifier.
            Assert.Equal("42-1", RunWithAnalyzerFrames(cm, viaAutoAllocate));
        }

        /// <summary>
        /// Only the name and the emulation are set, so each rule sees a class at exactly the
        /// version it tests.
        /// </summary>
        private static ClassModel ClassAt(string emulation)
        {
            ClassModel cm = new ClassModel { Name = "Rules" };
            cm.Emulation = emulation;
            return cm;
        }

        /// <summary>
        /// Every method built here is static with descriptor ()V, so two built with the same name
        /// have the same signature.
        /// </summary>
        private static MethodModel Method(string name, params Instruction[] code)
        {
            MethodModel mm = new MethodModel { Name = name, Static = true, Descriptor = "()V" };
            mm.Block = new CodeBlock();
            foreach (Instruction i in code) mm.Block.AddInstruction(i);
            return mm;
        }

        /// <summary>Each rule's model, its adding call and the exception it gives; null when the rule lets it through.</summary>
        private static (Action add, Type refused) Rule(string rule)
        {
            ClassModel cm;
            switch (rule)
            {
                case "duplicate field":
                    cm = ClassAt("SE17");
                    cm.AddField(new FieldModel { Name = "f", Descriptor = "I" });
                    // The second field has another descriptor but the same name, and is still
                    // refused.
                    return (() => cm.AddField(new FieldModel { Name = "f", Descriptor = "J" }), typeof(DuplicateFieldNameException));
                case "duplicate method":
                    cm = ClassAt("SE17");
                    cm.AddMethod(Method("run", Op(OpcodeValues.RETURN)));
                    // Same name and descriptor, different code: the signature alone makes it a
                    // duplicate.
                    return (() => cm.AddMethod(Method("run", Op(OpcodeValues.NOP), Op(OpcodeValues.RETURN))), typeof(DuplicateMethodSignatureException));
                case "instance method like a static one":
                    cm = ClassAt("SE17");
                    cm.AddMethod(Method("run", Op(OpcodeValues.RETURN)));
                    MethodModel instance = Method("run", Op(OpcodeValues.RETURN));
                    instance.Static = false;
                    // An instance method with the static one's name and descriptor is refused too,
                    // so the static flag does not tell them apart.
                    return (() => cm.AddMethod(instance), typeof(DuplicateMethodSignatureException));
                case "jsr at 51":
                case "jsr at 50":
                    // SE7 writes major version 51 and SE6 writes 50; the JSR to "sub", where
                    // ASTORE 0 saves the return address for RET, is refused only at 51.
                    cm = ClassAt(rule.EndsWith("51") ? "SE7" : "SE6");
                    return (() => cm.AddMethod(Method("old", Jump(OpcodeValues.JSR, "sub"), Op(OpcodeValues.RETURN), Slot(OpcodeValues.ASTORE, 0, "sub"), Slot(OpcodeValues.RET, 0))),
                        rule.EndsWith("51") ? typeof(ClassFileVerificationException) : null);
                case "ret at 51":
                    cm = ClassAt("SE7");
                    return (() => cm.AddMethod(Method("old", Slot(OpcodeValues.RET, 0))), typeof(ClassFileVerificationException));
                case "strict at 61":
                case "strict at 60":
                    // SE17 writes 61 and SE16 writes 60; a strict method is refused only at 61.
                    cm = ClassAt(rule.EndsWith("61") ? "SE17" : "SE16");
                    MethodModel strict = Method("exact", Op(OpcodeValues.RETURN));
                    strict.Strict = true;
                    return (() => cm.AddMethod(strict), rule.EndsWith("61") ? typeof(ClassFileVerificationException) : null);
                default:
                    // An unknown rule name throws here, before any class is built.
                    throw new ArgumentException(rule);
            }
        }

        [Theory]
        [InlineData("duplicate field")]
        [InlineData("duplicate method")]
        [InlineData("instance method like a static one")]
        [InlineData("jsr at 51")]
        [InlineData("ret at 51")]
        [InlineData("strict at 61")]
        public void ValidationRefusesWhatItChecksUnlessTurnedOff(string rule)
        {
            // The first add must throw the rule's exception; a fresh model is then taken for the
            // run without validation.
            var (add, refused) = Rule(rule);
            Assert.Throws(refused, add);

            var (addUnchecked, _) = Rule(rule);
            // Configuration.Validate is static and shared, so it is set back to true in finally,
            // even when the add throws.
            Configuration.Validate = false;
            try
            {
                addUnchecked();
            }
            finally
            {
                Configuration.Validate = true;
            }
        }

        [Theory]
        [InlineData("jsr at 50")]
        [InlineData("strict at 60")]
        public void ValidationLetsOlderVersionsThrough(string rule)
        {
            // A null exception type means the rule lets the model through, so add must complete
            // without throwing.
            var (add, refused) = Rule(rule);
            Assert.Null(refused);
            add();
        }
    }
}
