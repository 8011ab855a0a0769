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
            first.Output(written);

            ClassEditor second = new ClassEditor();
            second.Input(written.ToArray());

            // Disassembled labels are numbered on from one listing to the next.
            Func<ClassEditor, string> shown = ce => System.Text.RegularExpressions.Regex.Replace(ce.ToString(), "label_[0-9]+(:?) *", "label$1 ");
            Assert.Equal(shown(first), shown(second));
            Assert.Contains("Sample", second.ToString());
            Assert.Contains("class Sample", TestData.Javap(written.ToArray()));
        }

        [Fact]
        public void TruncatedClassThrowsArgumentException()
        {
            byte[] original = File.ReadAllBytes(TestData.Path("Sample.class"));
            Assert.Throws<ArgumentException>(() => new ClassEditor().Input(original[..(original.Length / 2)]));
        }
    }
}
