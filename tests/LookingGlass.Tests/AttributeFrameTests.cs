using System.Text.RegularExpressions;
using RENSAREN.VALMELOR.LookingGlass;
using Xunit;

namespace LookingGlass.Tests
{
    /// <summary>Job 12: a model read from a class file and written without frame regeneration keeps its StackMapTable.</summary>
    public class AttributeFrameTests
    {
        [Theory]
        [InlineData("Annotated.class")]
        [InlineData("Outer.class")]
        public void ReadFramesSurviveWithoutRegeneration(string name)
        {
            string input = TestData.Path("Attr/" + name);
            string output = Path.Combine(TestData.TempDir(), name);
            ClassModel model = ModelFileIO.Instance.LoadBinary(input);
            model.AutomaticStackMapGeneration = false;
            ModelFileIO.Instance.SaveBinary(output, model);

            List<string> expected = Frames(TestData.Javap(File.ReadAllBytes(input)));
            Assert.NotEmpty(expected);
            Assert.Equal(expected, Frames(TestData.Javap(File.ReadAllBytes(output))));
        }

        /// <summary>Each StackMapTable of a javap -v listing with the lines below it, pool indexes replaced by '#'.</summary>
        private static List<string> Frames(string javap)
        {
            return Regex.Matches(javap, @"(?m)^( +)StackMapTable:.*(\n\1 .*)*")
                .Select(m => Regex.Replace(m.Value, @"#\d+", "#")).ToList();
        }
    }
}
