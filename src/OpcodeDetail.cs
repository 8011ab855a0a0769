namespace RENSAREN.VALMELOR.LookingGlass
{
    /// <summary>
    /// An opcode of the model: its value and its lower-case mnemonic.
    /// </summary>
    public class OpcodeDetail
    {
        public OpcodeValues Value { get; set; }

        public string Name { get; set; }
    }
}
