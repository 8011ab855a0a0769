/*
 * One row of per-opcode data: stack change, instruction size and flags. The setters are internal,
 * so only this assembly fills rows.
 */
namespace RENSAREN.VALMELOR.LookingGlass.Foundation;

public struct OpcodeValueTableInfoRow {
   public int StackSizeDelta {get;internal set;}
   public bool IsFlowInstruction {get;internal set;}
   public OpcodeByteValue OpcodeValue {get;internal set;}
   public int InstructionSize {get;internal set;}
   public bool UsingVariable {get;internal set;}
   public bool ExtraWide {get;internal set;}
}
