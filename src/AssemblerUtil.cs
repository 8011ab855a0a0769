using System.Collections.Generic;
using RENSAREN.VALMELOR.LookingGlass.Foundation;

namespace RENSAREN.VALMELOR.LookingGlass
{
    /// <summary>
    /// Finds the <see cref="OpcodeDetail"/> of an opcode by its value or by its mnemonic.
    /// The mnemonics are those the class-file layer gives its opcodes.
    /// </summary>
    public static class AssemblerUtil
    {
        private static readonly Dictionary<string, OpcodeDetail> byText = new Dictionary<string, OpcodeDetail>();
        private static readonly OpcodeDetail[] byCode = new OpcodeDetail[256];

        static AssemblerUtil()
        {
            for (int i = 0; i < byCode.Length; i++)
            {
                byCode[i] = new OpcodeDetail { Value = (OpcodeValues)i, Name = ((OpcodeByteValue)i).ToCode() };
                byText[byCode[i].Name] = byCode[i];
            }
        }

        public static OpcodeDetail LookupByCode(OpcodeValues value)
        {
            return byCode[(byte)value];
        }

        /// <summary>
        /// The detail of the named opcode, in any case; null when no opcode has that name.
        /// </summary>
        public static OpcodeDetail LookupByText(string text)
        {
            OpcodeDetail detail = null;
            if (text != null)
            {
                byText.TryGetValue(text.ToLowerInvariant(), out detail);
            }
            return detail;
        }
    }
}
