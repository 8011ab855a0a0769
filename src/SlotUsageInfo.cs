namespace RENSAREN.VALMELOR.LookingGlass
{
    /// <summary>Provides slot usage information for an instruction. This information is used to track when a local variable slot is last used; so that it can be chopped in the stack after this point (e.g., STORE's within a method).</summary>
    public class SlotUsageInfo
    {
        /// <summary>The local slot that is associated with the slot usage information.</summary>
        public int LocalSlot { get; set; }

        /// <summary>The instruction that references the associated local slot information.</summary>
        public Instruction Instruction { get; set; }


        /// <summary>Creates a new instance of a <see cref="SlotUsageInfo"/> class.</summary>
        public SlotUsageInfo()
        {

        }
    }
}
