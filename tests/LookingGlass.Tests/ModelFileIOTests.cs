/*
 * Tests ModelFileIO and the ClassModel it builds: loading class files into models, saving them as
 * binary, in-memory data or XML, and loading them back. Round trips are checked by comparing the
 * text Describe builds from two models, by javap output, and by running the original and written
 * classes on the JVM and comparing what they print. Several tests vary
 * AutomaticStackMapGeneration; when it is on, ForgetFramesRead clears the frames read so the
 * writer has to build new ones. NotClassFiles supplies invalid input for both the throwing loader
 * and the decoder that returns null.
 */
using System.Text;
using RENSAREN.VALMELOR.LookingGlass;
using Xunit;

namespace LookingGlass.Tests
{
    public class ModelFileIOTests
    {
        [Fact]
        public void SaveToThenLoadFromKeepsMembersAndCode()
        {
            ClassModel model = ModelFileIO.Instance.LoadBinary(TestData.Path("Sample.class"));
            // SaveTo and LoadFrom go through the library's own encoded form without a file, so
            // both models must describe to the same text.
            ClassModel again = ModelFileIO.Instance.LoadFrom(ModelFileIO.Instance.SaveTo(model));

            string text = Describe(model);
            Assert.Equal(text, Describe(again));
            // Modifiers print in decimal: 33 is 0x0021, public and super, and 25 is 0x0019, public
            // static final.
            Assert.Contains("class Sample : java.lang.Object [java.util.function.IntSupplier] 33", text);
            Assert.Contains("field INT_CONST I 25 = 42", text);
            Assert.Contains("field DOUBLE_CONST D 25 = 2.25", text);
            Assert.Contains("field STRING_CONST Ljava/lang/String; 25 = hello", text);
            // Variable 2, named e, spans offsets 15-27. Labels read from the file appear under
            // orig_pc_ names, and each handler line names its start, end and handler labels.
            Assert.Contains("var 2 e Ljava/lang/ArithmeticException; 15-27", text);
            Assert.Contains("handler orig_pc_0 orig_pc_4 orig_pc_14 java.lang.ArithmeticException", text);
            Assert.Contains("orig_pc_0 line 41: iload_0", text);
            // tableswitch prints its bounds 0 and 2 and then four targets, while lookupswitch
            // prints each key before its target, followed by one more target at the end.
            Assert.Contains("tableswitch 0 2 orig_pc_28 orig_pc_31 orig_pc_34 orig_pc_37", text);
            Assert.Contains("lookupswitch 10 orig_pc_36 1000 orig_pc_38 100000 orig_pc_40 orig_pc_42", text);
            Assert.Contains("StringConcatFactory \u0001 \u0001" + Environment.NewLine, text);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WrittenClassRunsWithKeptOrGeneratedFrames(bool automaticFrames)
        {
            ClassModel model = ModelFileIO.Instance.LoadBinary(TestData.Path("Sample.class"));
            model.AutomaticStackMapGeneration = automaticFrames;
            // With automatic frames, clearing FramesRead makes the writer generate every
            // StackMapTable; otherwise the frames read are written back.
            ForgetFramesRead(model, automaticFrames);
            string dir = TestData.TempDir();
            ModelFileIO.Instance.SaveBinary(Path.Combine(dir, "Sample.class"), model);

            // Either way the written file must contain a StackMapTable, and the program's output
            // must equal the original's.
            Assert.Contains("StackMapTable", TestData.Run("javap", "-v", "-p", Path.Combine(dir, "Sample.class")));
            Assert.Equal(TestData.Run("java", "-cp", Path.GetDirectoryName(TestData.Path("Sample.class")), "Sample"),
                         TestData.Run("java", "-cp", dir, "Sample"));
        }

        [Fact]
        public void ChangedMethodOfALoadedClassGetsNewFrames()
        {
            ClassModel model = ModelFileIO.Instance.LoadBinary(TestData.Path("Sample.class"));
            MethodModel sum = model.Methods.Single(m => m.Name == "sum");
            // Clearing the Block and the variable table lets AssembleMethod supply sum's whole
            // body from the text below.
            sum.Block = null;
            sum.VariableTable = false;
            // The code sums the int array in local 0 into a double that fills slots 1 and 2, so
            // the index goes in slot 3; the branch targets Loop and Done need frames that the
            // changed method no longer has from reading.
            Assert.False(Assembler.AssembleMethod(@"
  dconst_0
  dstore_1
  iconst_0
  istore_3
Loop:
  iload_3
  aload_0
  arraylength
  if_icmpge Done
  dload_1
  aload_0
  iload_3
  iaload
  i2d
  dadd
  dstore_1
  iinc 3 1
  goto Loop
Done:
  dload_1
  iconst_2
  i2d
  ddiv
  dreturn
", sum).HasErrors);
            // The written class must print the same as the original, so the new frames and code
            // have to pass the JVM's checks.
            string dir = TestData.TempDir();
            ModelFileIO.Instance.SaveBinary(Path.Combine(dir, "Sample.class"), model);
            Assert.Equal(TestData.Run("java", "-cp", Path.GetDirectoryName(TestData.Path("Sample.class")), "Sample"),
                         TestData.Run("java", "-cp", dir, "Sample"));
        }

        // Calls: interface method references and uninitialized objects in frames. Joins: frames that join
        // arrays, int-like values, conversions and multi-catch handlers; array class constants; a long
        // argument of invokeinterface; long and negative zero constants; a nest member; an anonymous class made
        // in a constructor; the stack depth after a multianewarray.
        // Frames: generated frames for wide locals, long[] parameters, checkcast arrays, handler ranges and joined arrays.
        // Far: kept frames that move more than 63 bytes apart when ldc becomes ldc_w.
        [Theory]
        [InlineData("Calls", false)]
        [InlineData("Calls", true)]
        [InlineData("Joins", false)]
        [InlineData("Joins", true)]
        [InlineData("Frames", true)]
        [InlineData("Far", false)]
        public void WrittenClassesRunAsTheOriginals(string main, bool automaticFrames)
        {
            string dir = TestData.TempDir();
            // The pattern main*.class also matches nested and anonymous classes such as Calls$1,
            // so the program runs wholly from written copies.
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(TestData.Path(main + ".class")), main + "*.class"))
            {
                ClassModel model = ModelFileIO.Instance.LoadBinary(file);
                model.AutomaticStackMapGeneration = automaticFrames;
                ForgetFramesRead(model, automaticFrames);
                ModelFileIO.Instance.SaveBinary(Path.Combine(dir, Path.GetFileName(file)), model);
            }
            Assert.Equal(TestData.Run("java", "-cp", Path.GetDirectoryName(TestData.Path(main + ".class")), main),
                         TestData.Run("java", "-cp", dir, main));
        }

        // 4200 prints put the loop's branches past byte 32767 (no -g: the writer's goto_w does not move the
        // LocalVariableTable); minor 65535 marks a preview class (javac --enable-preview).
        [Theory]
        [InlineData(4200, 0)]
        [InlineData(1, 0xFF)]
        public void JavacClassWrittenAgainRunsAndKeepsItsVersion(int prints, byte minor)
        {
            string dir = TestData.Compile("Long", "public class Long { public static void main(String[] a) { " + string.Concat(Enumerable.Repeat("System.out.print(\"0\");", prints))
                + " for (int i = 0; i < 3; i++) { if (i != 1) System.out.print(i); } } }");
            byte[] bytes = File.ReadAllBytes(Path.Combine(dir, "Long.class"));
            // Bytes 4 and 5 are the big-endian minor version, so 0xFF in both gives 0xFFFF and 0
            // gives a plain minor version of 0.
            bytes[4] = bytes[5] = minor;
            string outDir = TestData.TempDir();
            ModelFileIO.Instance.SaveBinary(Path.Combine(outDir, "Long.class"), ModelFileIO.Instance.LoadFrom(bytes));

            // The first 8 bytes hold the magic number and the minor and major versions, which the
            // written file must reproduce exactly.
            Assert.Equal(bytes[..8], File.ReadAllBytes(Path.Combine(outDir, "Long.class"))[..8]);
            // After the zeros the loop prints i for 0 and 2, skipping 1; --enable-preview lets the
            // JVM load the class whose minor version marks it as preview.
            Assert.Equal(new string('0', prints) + "02", TestData.Run("java", "--enable-preview", "-cp", outDir, "Long"));
        }

        /// <summary>Class values of annotations that are primitives, void and arrays are written as javac wrote them, also after XML.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnnotationClassValuesKeepTheirTypes(bool throughXml)
        {
            // Each annotated class holds a different kind of Class value: a primitive, void, a
            // two-dimensional primitive array and an object array.
            string dir = TestData.Compile("K", "import java.lang.annotation.*; @Retention(RetentionPolicy.RUNTIME) @interface A { Class<?> value(); }"
                + " @A(int.class) class P {} @A(void.class) class V {} @A(int[][].class) class I2 {} @A(String[].class) class S1 {}"
                + " public class K { public static void main(String[] a) { for (Class<?> c : new Class<?>[] { P.class, V.class, I2.class, S1.class }) System.out.print(c.getAnnotation(A.class).value().getSimpleName() + \" \"); } }");
            foreach (string file in Directory.GetFiles(dir, "*.class"))
            {
                ClassModel model = ModelFileIO.Instance.LoadBinary(file);
                if (throughXml)
                {
                    // Going through XML checks that the class values also survive the text form.
                    // SaveBinary then overwrites each original file, so K runs from the rewritten
                    // classes.
                    ModelFileIO.Instance.SaveXML(file + ".xml", model);
                    model = ModelFileIO.Instance.LoadXML(file + ".xml");
                }
                ModelFileIO.Instance.SaveBinary(file, model);
            }

            // getSimpleName shows the kind of each value, so a value written back as the wrong
            // kind of type changes the printed text.
            Assert.Equal("int void int[][] String[] ", TestData.Run("java", "-cp", dir, "K"));
        }

        /// <summary>javac leaves an inner class's outer instance and an enum's name and ordinal out of the parameter annotations.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ParameterAnnotationsKeepTheirParameters(bool throughXml)
        {
            string dir = TestData.Compile("Outer", "import java.lang.annotation.*; import java.util.Arrays;"
                + " @Retention(RetentionPolicy.RUNTIME) @interface P { String value(); } @Retention(RetentionPolicy.RUNTIME) @interface A { int n(); }"
                + " enum Col { RED(1); Col(@A(n = 9) int v) {} }"
                + " public class Outer { class Inner { Inner(@P(\"a\") int z, @P(\"b\") long y) {} } public static void main(String[] x) {"
                + " System.out.print(Arrays.deepToString(Inner.class.getDeclaredConstructors()[0].getParameterAnnotations())"
                + " + Arrays.deepToString(Col.class.getDeclaredConstructors()[0].getParameterAnnotations())); } }");
            string[] annotated = { Path.Combine(dir, "Outer$Inner.class"), Path.Combine(dir, "Col.class") };
            // javap of the two annotated classes is captured before rewriting and serves as the
            // reference for the parameter lines compared at the end.
            string javac = TestData.Run("javap", annotated.Prepend("-v").ToArray());
            foreach (string file in Directory.GetFiles(dir, "*.class"))
            {
                ClassModel model = ModelFileIO.Instance.LoadBinary(file);
                if (throughXml)
                {
                    ModelFileIO.Instance.SaveXML(file + ".xml", model);
                    model = ModelFileIO.Instance.LoadXML(file + ".xml");
                }
                // Each file is overwritten in place, so the java and javap runs below see only the
                // rewritten classes.
                ModelFileIO.Instance.SaveBinary(file, model);
            }

            // Reflection gives an empty entry for each leading parameter that javac left
            // unannotated: one for Inner's outer instance, and two for Col's name and ordinal.
            Assert.Equal("[[], [@P(\"a\")], [@P(\"b\")]][[], [], [@A(n=9)]]", TestData.Run("java", "-cp", dir, "Outer"));
            // The javap parameter lines must match javac's own, so the annotated-parameter count
            // and the annotations written are unchanged.
            Assert.Equal(Parameters(javac), Parameters(TestData.Run("javap", annotated.Prepend("-v").ToArray())));
        }

        /// <summary>The parameter lines of javap's parameter annotations.</summary>
        private static string[] Parameters(string javap) => javap.Split('\n').Where(l => l.Trim().StartsWith("parameter ")).ToArray();

        /// <summary>With automatic frames, an unchanged method keeps the frames read; forgetting them makes new ones.</summary>
        private static void ForgetFramesRead(ClassModel model, bool automaticFrames)
        {
            // Only the automatic case clears anything; otherwise the model keeps the frames it
            // read.
            if (!automaticFrames) return;
            foreach (MethodModel method in model.Methods)
            {
                method.FramesRead = null;
            }
        }

        /// <summary>
        /// One input is ASCII text with no class file header, and the other is the first half of a
        /// real class file.
        /// </summary>
        public static TheoryData<byte[]> NotClassFiles()
        {
            byte[] sample = File.ReadAllBytes(TestData.Path("Sample.class"));
            return new TheoryData<byte[]> { Encoding.ASCII.GetBytes("not a class file"), sample[..(sample.Length / 2)] };
        }

        [Theory]
        [MemberData(nameof(NotClassFiles))]
        public void NotAClassFileThrowsOrDecodesToNull(byte[] bytes)
        {
            string file = Path.Combine(TestData.TempDir(), "Bad.class");
            File.WriteAllBytes(file, bytes);

            // The same bytes must make LoadBinary throw ArgumentException while DecodeBinaryObject
            // returns null instead of throwing.
            Assert.Throws<ArgumentException>(() => ModelFileIO.Instance.LoadBinary(file));
            Assert.Null(ModelFileIO.Instance.DecodeBinaryObject(new MemoryStream(bytes)));
        }

        private static string Describe(ClassModel model)
        {
            StringBuilder sb = new StringBuilder();
            // Builds one line per class, field, variable, handler and instruction, so two models
            // give equal text only when all these parts agree.
            sb.AppendLine("class " + model.ClassName + " : " + model.SuperClassName + " [" + string.Join(",", model.InterfaceList) + "] " + model.Modifiers);
            foreach (FieldModel field in model.Fields)
            {
                sb.AppendLine("field " + field.Name + " " + field.Descriptor + " " + field.Modifiers + (field.ConstantValue != null ? " = " + field.ConstantValue.Data : ""));
            }
            foreach (MethodModel method in model.Methods)
            {
                sb.AppendLine("method " + method.Name + " " + method.Descriptor + " " + method.Modifiers);
                foreach (VariableModel variable in method.Variables)
                {
                    sb.AppendLine("var " + variable.Id + " " + variable.Name + " " + variable.DescriptorString + " " + variable.StartPC + "-" + variable.LastPC);
                }
                // A method with no Block has no code, so continue skips its handlers and
                // instructions.
                if (method.Block == null)
                {
                    continue;
                }
                foreach (ExceptionHandlerModel handler in method.Block.ExceptionHandlers)
                {
                    sb.AppendLine("handler " + handler.StartLabel + " " + handler.EndLabel + " " + handler.HandlerLabel + " " + handler.ClassName);
                }
                foreach (Instruction instruction in method.Block.InstructionsList)
                {
                    sb.Append(string.Join(" ", instruction.Labels) + " line " + instruction.Line + ": " + instruction.OpcodeName);
                    foreach (IEmissionArgument arg in instruction.Arguments)
                    {
                        // Only non-null parts are appended; a KeyValue of 0 is treated as absent
                        // and left out, so only nonzero switch keys show up in the text.
                        foreach (object part in new object[] { arg.ClassName, arg.FieldNamePart, arg.FieldDescriptorPart, arg.DynamicName, arg.DynamicDescriptor,
                                                                arg.MethodNamePart, arg.MethodDescriptorPart, arg.KeyValue != 0 ? arg.KeyValue : null, arg.ConstantValue })
                        {
                            if (part != null)
                            {
                                sb.Append(" " + part);
                            }
                        }
                    }
                    sb.AppendLine();
                }
            }
            return sb.ToString();
        }
    }
}
