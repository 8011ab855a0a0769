/*
 * Tests that class models survive a round trip through XML files and still write the same class
 * bytes. Each test loads a model from a class file, from compiled source or from a generated
 * table. It saves that model through ModelFileIO or InstructionSpecDefinition and loads it back.
 * It then compares names, instruction details, byte output or program output. The tests set shared
 * state such as Configuration.Emulation and CurrentCulture, so the class is placed in the
 * "Configuration" collection, which keeps xUnit from running it in parallel with the other tests
 * in that collection.
 */
using System.Globalization;
using RENSAREN.VALMELOR.LookingGlass;
using Xunit;

namespace LookingGlass.Tests
{
    /// <summary>Models and the instruction frame table kept as XML.</summary>
    [Collection("Configuration")]
    public class XmlStorageTests
    {
        private static readonly string[] SampleClasses = { "Sample.class", "XmlSample.class", "XmlSample$Counter.class", "XmlSample$Level.class", "XmlSample$Note.class",
            "Attr/Annotated.class", "Attr/Outer$Pair.class" };

        private static ClassModel ThroughXml(ClassModel model, string dir)
        {
            // Slashes in the model name are turned into underscores so the XML file sits directly
            // in dir. Saving the same model twice therefore overwrites one file.
            string xml = System.IO.Path.Combine(dir, model.Name.Replace('/', '_') + ".xml");
            ModelFileIO.Instance.SaveXML(xml, model);
            return ModelFileIO.Instance.LoadXML(xml);
        }

        [Fact]
        public void ModelLoadedFromXmlWritesTheSameClassAndRuns()
        {
            Configuration.Emulation = "SE17";
            string dir = TestData.TempDir();
            string xmlDir = TestData.TempDir();
            foreach (string name in SampleClasses)
            {
                ClassModel model = ModelFileIO.Instance.LoadBinary(TestData.Path(name));
                byte[] before = ModelFileIO.Instance.SaveTo(model);
                ClassModel back = ThroughXml(model, xmlDir);

                // Only methods with a Block are checked, and each loaded instruction's name must
                // match the opcode detail it was resolved to.
                foreach (Instruction ins in back.Methods.Where(m => m.Block != null).SelectMany(m => m.Block.InstructionsList))
                    Assert.Equal(ins.OpcodeName, ins.OpcodeDetail.Name);
                // Saving the loaded model again gives the same XML: nothing lost or doubled on load.
                string first = File.ReadAllText(System.IO.Path.Combine(xmlDir, model.Name.Replace('/', '_') + ".xml"));
                // This writes back over the same file name, so the read that follows compares the
                // second save with the first.
                ThroughXml(back, xmlDir);
                Assert.Equal(first, File.ReadAllText(System.IO.Path.Combine(xmlDir, model.Name.Replace('/', '_') + ".xml")));

                byte[] after = ModelFileIO.Instance.SaveTo(back);
                // The binary written from the XML-loaded model must match, byte for byte, the
                // binary written from the original model.
                Assert.Equal(before, after);
                File.WriteAllBytes(System.IO.Path.Combine(dir, System.IO.Path.GetFileName(name)), after);
                // javap -v -p is run on the rewritten file as a further read of it.
                TestData.Run("javap", "-v", "-p", System.IO.Path.Combine(dir, System.IO.Path.GetFileName(name)));
            }
            // Carriage returns are stripped so the expected text uses \n on every platform.
            Assert.Equal("4.5\n3\n-1\n1\n3\n3\nCounter\nHIGH\n9221120237041090560 9221120237041090560\n", TestData.Run("java", "-cp", dir, "XmlSample").Replace("\r", ""));
        }

        /// <summary>Float, double and negative int constants and annotation values saved under sv-SE (decimal comma, U+2212 minus) load back under another culture; the minor version (65535, preview) is kept.</summary>
        [Fact]
        public void XmlSavedUnderOneCultureLoadsUnderAnotherWithItsVersion()
        {
            // The constants are compiled as static final fields and annotation values, so floats,
            // doubles and a negative int reach the model through both paths.
            string dir = TestData.Compile("Cult", "@interface A { float f(); double d(); int i(); } @A(f = 1.5f, d = 2.25, i = -3) public class Cult { static final float F = 1.5f; static final double D = 2.25; static final int I = -7; }");
            byte[] bytes = File.ReadAllBytes(System.IO.Path.Combine(dir, "Cult.class"));
            // In the class-file format, bytes 4 and 5 hold the big-endian minor_version, so
            // setting both to 0xFF gives 0xFFFF.
            bytes[4] = bytes[5] = 0xFF;
            // The culture is put back in finally, so a failed assertion does not leave sv-SE set
            // for later tests.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("sv-SE");
                ClassModel model = ModelFileIO.Instance.LoadFrom(bytes);
                ModelFileIO.Instance.SaveXML(System.IO.Path.Combine(dir, "Cult.xml"), model);
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                // Both sides are written from models rather than compared with bytes, so only a
                // loss in the XML round trip can make them differ.
                Assert.Equal(ModelFileIO.Instance.SaveTo(model), ModelFileIO.Instance.SaveTo(ModelFileIO.Instance.LoadXML(System.IO.Path.Combine(dir, "Cult.xml"))));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void UnsignedAnnotationValuesLoadBackFromXml()
        {
            string dir = TestData.Compile("Wide", "@interface W { byte b(); short s(); } @W(b = 1, s = 2) public class Wide { }");
            ClassModel model = ModelFileIO.Instance.LoadBinary(System.IO.Path.Combine(dir, "Wide.class"));
            // 200 is above the sbyte maximum of 127 and 40000 is above the short maximum of 32767,
            // so these values only survive if their unsigned types are kept.
            model.Annotations.Single().Pairs[0].Value.Value = (byte)200;
            model.Annotations.Single().Pairs[1].Value.Value = (ushort)40000;
            List<AnnotationEntryElementValuePair> pairs = ThroughXml(model, dir).Annotations.Single().Pairs;
            // Boxed values compare equal only when their types match too, so a value loaded back
            // as int 200 would fail here.
            Assert.Equal((byte)200, pairs[0].Value.Value);
            Assert.Equal((ushort)40000, pairs[1].Value.Value);
        }

        [Fact]
        public void GroupLoadsBackWithTheSameModelsAndMembers()
        {
            string xml = System.IO.Path.Combine(TestData.TempDir(), "group.xml");
            ClassModelGroup group = new ClassModelGroup();
            group.Add(ModelFileIO.Instance.LoadBinary(TestData.Path("XmlSample.class")));
            group.Add(ModelFileIO.Instance.LoadBinary(TestData.Path("XmlSample$Counter.class")));

            ModelFileIO.Instance.SaveGroupXML(xml, group);
            ClassModelGroup back = ModelFileIO.Instance.LoadGroupXML(xml);

            // Members are compared by index, so the group must load with its models in the order
            // they were added.
            Assert.Equal(2, back.Count);
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(group[i].Name, back[i].Name);
                Assert.Equal(group[i].Fields.Select(f => f.Name + f.Descriptor), back[i].Fields.Select(f => f.Name + f.Descriptor));
                Assert.Equal(group[i].Methods.Select(m => m.Name + m.Descriptor), back[i].Methods.Select(m => m.Name + m.Descriptor));
                Assert.All(back[i].Methods.SelectMany(m => m.Block.InstructionsList), ins => Assert.Equal(ins.OpcodeName, ins.OpcodeDetail.Name));
            }
        }

        [Fact]
        public void FrameTableLoadsBackWithTheSameEntries()
        {
            string xml = System.IO.Path.Combine(TestData.TempDir(), "specs.xml");
            InstructionFrameSpecLookup spec = InstructionSpecDefinition.GenSpec();

            InstructionSpecDefinition.SaveInstructionSpecs(xml, spec);
            InstructionFrameSpecLookup back = InstructionSpecDefinition.LoadInstructionSpecs(xml);

            // Every opcode value from 0 to 255 is looked up in both tables, including values the
            // table may give empty units.
            for (int oc = 0; oc < 256; oc++)
            {
                InstructionFrameSpec want = spec[(OpcodeValues)oc], got = back[(OpcodeValues)oc];
                Assert.Equal(want.OpcodeValue, got.OpcodeValue);
                Assert.Equal(want.SpecUnits.Select(Unit), got.SpecUnits.Select(Unit));
            }
        }

        /// <summary>
        /// Each unit is flattened to one string so that sequences can be compared. When StackEntry
        /// is null, every ?. part becomes an empty string, which leaves only the action followed by
        /// three spaces.
        /// </summary>
        private static string Unit(InstructionFrameSpecUnit u)
        {
            VerificationTypeModel v = u.StackEntry?.VerificationTypeModel;
            return u.Action + " " + v?.Descriptor + " " + v?.Category + " " + v?.SlotType;
        }

        /// <summary>
        /// A nil root of the expected element loads as null, while any other root element makes the
        /// XML serializer throw InvalidOperationException.
        /// </summary>
        [Theory]
        [InlineData(false, "<Class xsi:nil=\"true\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />")]
        [InlineData(true, "<ClassGroup xsi:nil=\"true\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" />")]
        [InlineData(false, "<Other />")]
        [InlineData(true, "<Other />")]
        public void XmlThatIsNotAModelGivesNullOrTheSerializerException(bool group, string text)
        {
            string xml = System.IO.Path.Combine(TestData.TempDir(), "other.xml");
            File.WriteAllText(xml, text);
            // The flag chooses the group loader or the single-class loader, so the same text cases
            // test both.
            Func<object> load = group ? () => ModelFileIO.Instance.LoadGroupXML(xml) : () => ModelFileIO.Instance.LoadXML(xml);

            if (text.Contains("nil"))
                Assert.Null(load());
            else
                Assert.Throws<InvalidOperationException>(load);
        }
    }
}
