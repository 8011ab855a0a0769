using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RENSAREN.VALMELOR.LookingGlass
{
    /// <summary>A basic block found by the <see cref="StackMapFrameAnalyzer"/>: a run of instructions entered only at its first instruction.</summary>
    public class ControlFlowBasicBlock : IEnumerable<Instruction>
    {
        private readonly List<Instruction> instructions = new List<Instruction>();

        public ControlFlowBasicBlock(int id)
        {
            this.Id = id;
        }

        public int Id { get; private set; }

        /// <summary>The referenced label that starts this block, or null when nothing branches to it.</summary>
        public string Label { get; private set; }

        /// <summary>Whether the block is a branch or handler target and so needs a stack map frame.</summary>
        public bool HasStackMapFrame => this.Label != null;

        public void Add(Instruction instruction)
        {
            this.instructions.Add(instruction);
        }

        /// <summary>Resolves the block's label: the first label of its first instruction that is referenced.</summary>
        public void DetailLabel(List<string> calledLabels)
        {
            Instruction first = this.instructions.FirstOrDefault();
            this.Label = first != null && first.HasLabels ? first.Labels.FirstOrDefault(calledLabels.Contains) : null;
        }

        public IEnumerator<Instruction> GetEnumerator() => this.instructions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
