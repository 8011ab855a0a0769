namespace RENSAREN.VALMELOR.LookingGlass
{
    /// <summary>
    /// One row of OpcodeMap: the stack effect of an opcode and whether it is a flow instruction.
    /// </summary>
    public class OpcodeTableInfoRow
    {
        public int StackSizeDelta { get; set; }
        public bool IsFlowInstruction { get; set; }
        public OpcodeValues OpcodeValue { get; set; }
    }
}
