/*
 * Identifies an enum constant as a class plus constant name, written as "ClassName:Name" by
 * ToString and read back by Parse. Parse changes nothing unless the text splits into exactly two
 * parts, so "a.B:RED" is read while "RED" or "a:b:c" are ignored.
 */
namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    public class BCEEnumId
    {
        public JVMClassId ClassId { get; set; }
        public String Name { get; set; }

        public override string ToString()
        {
            System.Text.StringBuilder output = new System.Text.StringBuilder();
            output.Append(ClassId.FullClassName);
            output.Append(":");
            output.Append(Name);
            return output.ToString();
        }

        public void Parse(string representation)
        {
            String[] parts = representation.Split(':');
            if (parts.Length == 2)
            {
                ClassId = new JVMClassId(parts[0]);
                Name = parts[1];
            }
        }
    }
}
