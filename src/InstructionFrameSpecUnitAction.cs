using System.Linq;

namespace RENSAREN.VALMELOR.LookingGlass
{
    /// <summary>
    /// InstructionFrameSpecUnitAction - This enum is huge... meaning that the number of 
    /// ULDesignation's and INSTRUCTION_ACTION's are very large... a L N R series of instructions
    /// could be mapped to control flow ACTION groups I can be like NEW, SAME, POP, etc... because
    /// the instructions are insensitive to the operations that the control instructions perform,
    /// ie labels, jumps during stack inspection, and the reverse, ie  POP and PUSH of stack... these
    /// are what I call NOOP labels... they don't count towards the max stack and max locals counters.
    /// 
    /// The 'instruction_action' need to clearly state the different operations for INSTRUCTION set
    /// are well, don't force operand-action on control ILoc. Use of unassigned enumerated constants
    /// prohibits forward implementation strategies from breaking.
    /// </summary>
    public enum InstructionFrameSpecUnitAction
    {
        /// <summary>
        /// Zero is NotDefined, so an unset value never reads as a real action.
        /// </summary>
        NotDefined = 0,
        Same = 1,
        StackPop = 2,
        StackPush = 3,
        AddLocal = 4,
        /// <summary>
        /// Effect depends on the operand, for example invoke descriptors or multianewarray
        /// dimensions.
        /// </summary>
        ArgumentDependent = 5,
        /// <summary>
        /// The Dup variants follow the JVM dup family. Dup2 and its X forms act on two slots, so a
        /// long or double counts as one value of two slots.
        /// </summary>
        Dup = 6,
        Dup2 = 7,
        DupX1 = 8,
        DupX2 = 9,
        Dup2X1 = 10,
        Dup2X2 = 11,
        Swap = 12
    }
}
