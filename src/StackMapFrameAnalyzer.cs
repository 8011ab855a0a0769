using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass
{
    /// <summary>Provides the functionality required to analyze and evaluate code in order to determine what stack map frames 
    /// will be required to be emitted as part of the code that will make up a method.</summary>
    public class StackMapFrameAnalyzer
    {
        /// <summary>The labels that are requested (as referenced) in the code.</summary>
        public List<string> CalledLabels { get; set; } = new List<string>();

        /// <summary>The last slot usage information. That is, the last slot index that was accessed and the associated <see cref="Instruction"/>, organized by slot index.</summary>
        public Dictionary<int, SlotUsageInfo> LastUsedSlotsByNumber { get; set; } = new Dictionary<int, SlotUsageInfo>();

        /// <summary>The last slot usage information. That is, the last slot index that was accessed and the associated <see cref="Instruction"/>, organized by the respective <see cref="Instruction"/>.</summary>
        public Dictionary<Instruction, SlotUsageInfo> LastUsedSlots { get; set; } = new Dictionary<Instruction, SlotUsageInfo>();

        /// <summary>The current variables. This list is a simulated first-class element and also outputted from the <see cref="ControlFlowAnalysisAndUpdate"/> of the analyzer.</summary>
        public List<HasVerificationType> CurrentVariables { get; set; } = new List<HasVerificationType>();

        /// <summary>The current stack. This collection is a simulated first-class element and also outputted from the <see cref="ControlFlowAnalysisAndUpdate"/> of the analyzer.</summary>
        public Stack<HasVerificationType> CurrentStack { get; set; } = new Stack<HasVerificationType>();

        /// <summary>The identified basic blocks within the code of a method. Initialized during the <see cref="ControlFlowAnalysisAndUpdate"/> method.</summary>
        public List<ControlFlowBasicBlock> BasicBlocks { get; set; } = new List<ControlFlowBasicBlock>();

        /// <summary>The stack that the branches to each label agree on, which is the stack a target after a goto or return starts with.</summary>
        private Dictionary<string, HasVerificationType[]> branchStacks = new Dictionary<string, HasVerificationType[]>();

        /// <summary>The locals that the branches and protected instructions reaching each label agree on.</summary>
        private Dictionary<string, List<HasVerificationType>> branchLocals = new Dictionary<string, List<HasVerificationType>>();

        /// <summary>The handlers whose protected range holds the instruction being pseudo executed.</summary>
        private HashSet<ExceptionHandlerModel> protectingHandlers = new HashSet<ExceptionHandlerModel>();

        /// <summary>Whether the instruction before the one being pseudo executed goes on to it.</summary>
        private bool fallsThrough;

        /// <summary>Creates a new instance of the <see cref="StackMapFrameAnalyzer"/> class.</summary>
        /// <param name="methodModel">The method model that contains the code that is to be evaluated in order to assume stack map frame data.</param>
        public StackMapFrameAnalyzer(MethodModel methodModel)
        {
            this.MethodModel = methodModel;
            this.CodeBlock = methodModel.Block;
            this.InstructionsSpecification = InstructionSpecDefinition.GenSpec();
        }

        /// <summary>Performs the control flow analysis and stack map frame update to the model that is described in the <see cref="MethodModel"/> property of the analyzer.</summary>
        public void ControlFlowAnalysisAndUpdate()
        {
            // The instructions are walked twice: the first pass must see every instruction so that
            // all referenced labels and every slot's final use are known before blocks are split
            // and chop points are assigned.
            List<Instruction> instructions = this.CodeBlock.GetInstructions();

            int prevChoppedSlot = -1;

            // Clearing first lets the same analyzer be run again on the same model without earlier
            // labels, blocks or slot usage leaking into this run.
            this.ClearState();
            this.CodeBlock.MarkExceptionHandlerTargets(this.MethodModel.ContainingClassModel?.CommonAncestorResolver);
            foreach (Instruction instruction in instructions)
            {
                this.RecordLastLocalSlotUsage(instruction);
                this.RecordCalledLabels(instruction);
            }

            // Block splitting depends on CalledLabels being complete, so it must follow the first
            // pass and not be merged into it.
            this.RecordBasicBlockInformation();
            // A backward branch, or a protected instruction whose handler comes before it, reaches
            // again a slot's last use that it passes, so the slot is kept until that instruction.
            Dictionary<Instruction, int> position = instructions.Select((instruction, at) => (instruction, at)).ToDictionary(p => p.instruction, p => p.at);
            int At(string label) => this.CodeBlock[label] is Instruction at && position.TryGetValue(at, out int n) ? n : instructions.Count;
            var ranges = this.CodeBlock.ExceptionHandlers.Select(h => (start: At(h.StartLabel), end: At(h.EndLabel), handler: At(h.HandlerLabel))).ToList();
            for (int i = 0; i < instructions.Count; i++)
            {
                List<int> targets = (instructions[i].FlowInstruction ? instructions[i].Arguments.Where(a => !string.IsNullOrWhiteSpace(a.LabelValue)).Select(a => At(a.LabelValue)) : new int[0])
                    .Concat(ranges.Where(r => r.start <= i && i < r.end).Select(r => r.handler)).ToList();
                foreach (SlotUsageInfo sui in this.LastUsedSlotsByNumber.Values.Where(u => targets.Any(t => t <= position[u.Instruction]) && position[u.Instruction] < i))
                {
                    sui.Instruction = instructions[i];
                }
            }
            // The by-number map keeps only the final use of each slot; inverting it here gives the
            // per-instruction lookup that DefineChopInstructions needs.
            this.SortSlotUsage();
            // Each call receives the slot returned by the previous call, so a chop lands on the
            // instruction after a slot's last use. For example, if slot 2 is last used at
            // instruction 5, instruction 6 gets ChopLocalHere = 2 and every other instruction gets
            // -1 unless it follows another last use.
            foreach (Instruction instruction in instructions)
            {
                prevChoppedSlot = this.DefineChopInstructions(instruction, prevChoppedSlot);
            }

            int totalFrames = 0;
            foreach (ControlFlowBasicBlock cfb in this.BasicBlocks)
            {
                if (cfb.HasStackMapFrame) totalFrames++;
            }

            // The parameters and "this" must be in CurrentVariables before pseudo execution
            // starts, because frames recorded at the first targets copy the current locals. The
            // passes repeat until the frames stay the same, so a target before a backward branch
            // also holds what that branch brings.
            string framesBefore, framesAfter = null;
            do
            {
                framesBefore = framesAfter;
                this.CurrentVariables.Clear();
                this.CurrentStack.Clear();
                this.SetupInitialStackMap();
                this.StepOne();
                framesAfter = string.Join("\n", instructions.Select(i => i.StackFrameModel));
            } while (framesAfter != framesBefore);
        }

        /// <summary>Clears the state of the instruction in order to process for a new set of instructions.</summary>
        public void ClearState()
        {
            this.CalledLabels.Clear();
            this.CurrentVariables.Clear();
            this.CurrentStack.Clear();
            this.BasicBlocks.Clear();
            this.branchStacks.Clear();
            this.branchLocals.Clear();
            this.LastUsedSlotsByNumber.Clear();
            this.LastUsedSlots.Clear();
            this.CurrentBasicBlockId = 0;
        }

        /// <summary>Performs the first stage of evaluation (a pseudo execution) of the method instructions in order to define stack map frame entries.</summary>
        public void StepOne()
        {
            this.fallsThrough = true;
            this.protectingHandlers.Clear();
            foreach (ControlFlowBasicBlock cfb in this.BasicBlocks)
            {
                foreach (Instruction instruction in cfb)
                {
                    this.PseudoExecute(instruction);
                }
            }
        }

        /// <summary>Sets up the initial stack map frame based upon the parameters and other variables that are to be considered initial variables in a method.</summary>
        public void SetupInitialStackMap()
        {
            if (this.MethodModel.Variables != null)
            {
                foreach(VariableModel vm in this.MethodModel.Variables)
                {
                    if( vm.VariableType == VariableType.This && this.MethodModel.Constructor)
                    {
                        // A constructor's 'this' is uninitializedThis until it calls another
                        // constructor.
                        GenericStackEntry uninitializedThis = this.EntryFor(vm, vm.Id);
                        uninitializedThis.VerificationTypeModel.Category = VerificationCategory.UninitializedThis;
                        uninitializedThis.VerificationTypeModel.SlotType = VariableType.This;
                        this.CurrentVariables.Add(uninitializedThis);
                    }
                    else if( vm.VariableType == VariableType.Parameter || vm.VariableType == VariableType.This)
                    {
                        this.CurrentVariables.Add(vm);
                    }
                }
            }
        }

        /// <summary>Sorts the respective staggered slots and instruction dictionaries.</summary>
        public void SortSlotUsage()
        {
            foreach(SlotUsageInfo sui in this.LastUsedSlotsByNumber.Values)
            {
                this.LastUsedSlots[sui.Instruction] = sui;
            }
        }

        /// <summary>Records the basic block information. This process identifies each block, tags instructions and bins the instructions.</summary>
        public void RecordBasicBlockInformation()
        {
            List<Instruction> instructions = this.CodeBlock.GetInstructions();
            Instruction instructionCurrent = null;
            int instCount = instructions.Count;

            bool anchorOnFlag = false;
            bool previousWasFlow = false;
            int currentAssignedBlock = 0;

            ControlFlowBasicBlock controlFlowBlock = null;

            // The first block takes the current id, which ClearState has set to zero. If the first
            // instruction is itself a referenced target, its id becomes 1 and an empty block 0 is
            // added ahead of it.
            controlFlowBlock = new ControlFlowBasicBlock(CurrentBasicBlockId);
            for (int i=0; i<instCount; i++)
            {
                instructionCurrent = instructions[i];
                if (i != instCount - 1)
                {
                    _ = instructions[i + 1];
                }

                bool isFlowInstruction = instructionCurrent.FlowInstruction;

                // Only labels that some branch or exception entry references count; an
                // unreferenced label does not split a block.
                anchorOnFlag = instructionCurrent.HasLabels && instructionCurrent.Labels.Any(l => this.CalledLabels.Contains(l));
                if(previousWasFlow || anchorOnFlag)
                {
                    if (anchorOnFlag)
                    {
                        this.CurrentBasicBlockId++;
                    }
                    if(previousWasFlow && !anchorOnFlag)
                    {
                        this.CurrentBasicBlockId++;
                    }
                }

                instructionCurrent.BasicBlockId = this.CurrentBasicBlockId;
                // The flag is carried to the next iteration so that the instruction following a
                // branch begins a new block.
                previousWasFlow = isFlowInstruction;

                // A change of id closes the block being filled; its label is resolved from the
                // referenced labels before it is stored.
                if(currentAssignedBlock != instructionCurrent.BasicBlockId)
                {
                    controlFlowBlock.DetailLabel(this.CalledLabels);
                    this.BasicBlocks.Add(controlFlowBlock);
                    controlFlowBlock = new ControlFlowBasicBlock(this.CurrentBasicBlockId);
                }
                controlFlowBlock.Add(instructionCurrent);
                currentAssignedBlock = instructionCurrent.BasicBlockId;
            }
            // The last block is never closed inside the loop, so it is added here.
            controlFlowBlock.DetailLabel(this.CalledLabels);
            this.BasicBlocks.Add(controlFlowBlock);
        }

        /// <summary>Records the last local variable slot usage.</summary>
        /// <param name="instruction">The instruction that is to be evaluated for possible update.</param>
        public void RecordLastLocalSlotUsage(Instruction instruction)
        {
            // Slot -1 means the instruction does not read or write a local, and nothing is
            // recorded.
            int localSlot = 0;

            BasicArgument[] basicArguments = instruction.BasicArguments;
            switch (instruction.OpcodeDetail.Value)
            {
                //ISTORE/FSTORE/ASTORE:
                case OpcodeValues.ISTORE:
                case OpcodeValues.FSTORE:
                case OpcodeValues.ASTORE:
                    localSlot = basicArguments[0].VariableNumber;
                    break;
                //LSTORE/DSTORE:
                case OpcodeValues.LSTORE:
                case OpcodeValues.DSTORE:
                    localSlot = basicArguments[0].VariableNumber;
                    break;
                //ISTORE_0, ISTORE_1, ISTORE_2, ISTORE_3
                case OpcodeValues.ISTORE_0:
                case OpcodeValues.FSTORE_0:
                case OpcodeValues.ASTORE_0:
                    localSlot = 0;
                    break;
                case OpcodeValues.ISTORE_1:
                case OpcodeValues.FSTORE_1:
                case OpcodeValues.ASTORE_1:
                    localSlot = 1;
                    break;
                case OpcodeValues.ISTORE_2:
                case OpcodeValues.FSTORE_2:
                case OpcodeValues.ASTORE_2:
                    localSlot = 2;
                    break;
                case OpcodeValues.ISTORE_3:
                case OpcodeValues.FSTORE_3:
                case OpcodeValues.ASTORE_3:
                    localSlot = 3;
                    break;
                //LSTORE_n and DSTORE_n
                case OpcodeValues.LSTORE_0:
                case OpcodeValues.DSTORE_0:
                    localSlot = 0;
                    break;
                case OpcodeValues.LSTORE_1:
                case OpcodeValues.DSTORE_1:
                    localSlot = 1;
                    break;
                case OpcodeValues.LSTORE_2:
                case OpcodeValues.DSTORE_2:
                    localSlot = 2;
                    break;
                case OpcodeValues.LSTORE_3:
                case OpcodeValues.DSTORE_3:
                    localSlot = 3;
                    break;
                //LOAD
                //ILOAD/FLOAD/ALOAD
                case OpcodeValues.ILOAD:
                case OpcodeValues.FLOAD:
                case OpcodeValues.ALOAD:
                    localSlot = basicArguments[0].VariableNumber;
                    break;
                //LLOAD/DLOAD
                case OpcodeValues.LLOAD:
                case OpcodeValues.DLOAD:
                    localSlot = basicArguments[0].VariableNumber;
                    break;
                //ILOAD_n/FLOAD_n/ALOAD_n
                case OpcodeValues.ILOAD_0:
                case OpcodeValues.FLOAD_0:
                case OpcodeValues.ALOAD_0:
                    localSlot = 0;
                    break;
                case OpcodeValues.ILOAD_1:
                case OpcodeValues.FLOAD_1:
                case OpcodeValues.ALOAD_1:
                    localSlot = 1;
                    break;
                case OpcodeValues.ILOAD_2:
                case OpcodeValues.FLOAD_2:
                case OpcodeValues.ALOAD_2:
                    localSlot = 2;
                    break;
                case OpcodeValues.ILOAD_3:
                case OpcodeValues.FLOAD_3:
                case OpcodeValues.ALOAD_3:
                    localSlot = 3;
                    break;
                //LLOAD_n/DLOAD_n
                case OpcodeValues.LLOAD_0:
                case OpcodeValues.DLOAD_0:
                    localSlot = 0;
                    break;
                case OpcodeValues.LLOAD_1:
                case OpcodeValues.DLOAD_1:
                    localSlot = 1;
                    break;
                case OpcodeValues.LLOAD_2:
                case OpcodeValues.DLOAD_2:
                    localSlot = 2;
                    break;
                case OpcodeValues.LLOAD_3:
                case OpcodeValues.DLOAD_3:
                    localSlot = 3;
                    break;
                //IALOAD/LALOAD/FALOAD/DALOAD/AALOAD/BALOAD/CALOAD/SALOAD
                case OpcodeValues.IALOAD:
                case OpcodeValues.LALOAD:
                case OpcodeValues.FALOAD:
                case OpcodeValues.DALOAD:
                case OpcodeValues.AALOAD:
                case OpcodeValues.BALOAD:
                case OpcodeValues.CALOAD:
                case OpcodeValues.SALOAD:
                    localSlot = -1;
                    break;
                //IINC:
                case OpcodeValues.IINC:
                    localSlot = basicArguments[0].VariableNumber;
                    break;
                default:
                    localSlot = -1;
                    break;
            }
            //End SWITCH

            if (localSlot >= 0)
            {
                SlotUsageInfo sui = new SlotUsageInfo();
                sui.Instruction = instruction;
                sui.LocalSlot = localSlot;
                this.LastUsedSlotsByNumber[localSlot] = sui;
            }
        }

        /// <summary>Records the labels that are called by flow-dependent instructions.</summary>
        /// <param name="instruction">The instruction to be evaluated for a flow reference label.</param>
        public void RecordCalledLabels(Instruction instruction)
        {
            if (instruction.FlowInstruction)
            {
                if (instruction.Arguments != null && instruction.Arguments.Length > 0)
                {
                    foreach (IEmissionArgument arg in instruction.Arguments)
                    {
                        if (arg is BasicArgument)
                        {
                            if (!string.IsNullOrWhiteSpace(arg.LabelValue))
                            {
                                if (!this.CalledLabels.Contains(arg.LabelValue))
                                {
                                    this.CalledLabels.Add(arg.LabelValue);
                                }
                            }
                        }
                    } //End ITERATION
                }
            }
            // A handler entry is reached by the exception mechanism rather than a branch, so its
            // own labels are added to make it a block start and give it a frame.
            if (instruction.ExceptionTarget)
            {
                if (instruction.HasLabels)
                {
                    foreach (string label in instruction.Labels)
                    {
                        if (!string.IsNullOrEmpty(label))
                        {
                            if (!this.CalledLabels.Contains(label))
                            {
                                this.CalledLabels.Add(label);
                            }
                        }
                    } //End ITERATION
                }
            }
        }

        /// <summary>Assigns a chop locals at instruction, determining the slot that is to be chopped (dereferenced in the stack variables). This process is only performed one time per local variable slot.</summary>
        /// <param name="instruction">The instruction that is to be modified.</param>
        /// <param name="assignChopLocalHere">The current chop local index that identifies the local variable that is to be chopped (dereferenced in the stack variables) at this instruction.</param>
        /// <returns>The chop locals at index that was used. This allows the process to track the prior value to prevent duplicate chop/local dereferencing.</returns>
        public int DefineChopInstructions(Instruction instruction, int assignChopLocalHere)
        {
            int usedChopLocalHere = -1;
            instruction.ChopLocalHere = assignChopLocalHere;

            if (this.LastUsedSlots.ContainsKey(instruction))
            {
                usedChopLocalHere = this.LastUsedSlots[instruction].LocalSlot;
            }
            return usedChopLocalHere;
        }

        /// <summary>Pseudo-executes an instruction. This method determines how each instruction is to impact/modify the the <see cref="CurrentVariables"/> and <see cref="CurrentStack"/> elements of the analyzer.</summary>
        /// <param name="instruction">The instruction that is to be pseudo executed.</param>
        public void PseudoExecute(Instruction instruction)
        {
            // Popped values are appended in pop order, so First holds the value that was on top and
            // Last the deepest; a store uses Last, the value itself beneath the top half of a long
            // or double.
            LinkedList<HasVerificationType> reverseEntries = new LinkedList<HasVerificationType>();
            bool isTarget = instruction.HasLabels && instruction.Labels.Any(l => this.CalledLabels.Contains(l));
            if (isTarget)
            {
                // A target is reached from the instruction before it, unless that one jumps away,
                // and from each branch or protected instruction naming it; it holds what they agree
                // on.
                foreach (string label in instruction.Labels.Where(this.branchLocals.ContainsKey))
                {
                    HasVerificationType[] branchStack = this.fallsThrough ? this.JoinStacks(this.CurrentStack.ToArray(), this.branchStacks[label]) : this.branchStacks[label];
                    this.CurrentVariables = this.fallsThrough ? this.JoinLocals(this.CurrentVariables, this.branchLocals[label]) : new List<HasVerificationType>(this.branchLocals[label]);
                    this.CurrentStack = new Stack<HasVerificationType>(Enumerable.Reverse(branchStack));
                    this.fallsThrough = true;
                }
            }
            //Handle the exception target: its stack holds only the exception
            if (instruction.ExceptionTarget)
            {
                this.CurrentStack.Clear();
                if (instruction.TargetExceptionDescriptor != null)
                {
                    this.CurrentStack.Push(new GenericStackEntry(instruction.TargetExceptionDescriptor));
                }
                else
                {
                    this.CurrentStack.Push(GenericStackEntry.ThrowableInstance);
                }
            }
            //Handle slot chop for current instruction
            if (instruction.ChopLocalHere >= 0)
            {
                this.ChopLocalSlot(instruction.ChopLocalHere);
            }
            //Assign current stack state to instruction
            if (isTarget)
            {
                //Assign the frame for this instruction
                this.AssignStackMapFrameEntry(instruction);
            }
            // An instruction in a protected range may throw before or after it runs, so its locals
            // at both points reach the handler.
            foreach (ExceptionHandlerModel handler in instruction.HasLabels ? this.CodeBlock.ExceptionHandlers : new List<ExceptionHandlerModel>())
            {
                if (instruction.Labels.Contains(handler.EndLabel))
                {
                    this.protectingHandlers.Remove(handler);
                }
                if (instruction.Labels.Contains(handler.StartLabel))
                {
                    this.protectingHandlers.Add(handler);
                }
            }
            this.RecordHandlerStates();
            // Units run in spec order; AddLocal reads reverseEntries and therefore relies on the
            // StackPop units that come before it in the same spec.
            foreach(InstructionFrameSpecUnit unit in this.ObtainSpec(instruction).SpecUnits)
            {
                InstructionFrameSpecUnitAction action = unit.Action;
                switch (action)
                {
                    // The slot takes the type of the stored value, in place of what the slots it
                    // covers, or a long or double in the slot before, held.
                    case InstructionFrameSpecUnitAction.AddLocal:
                        //Only for STORE summary instructions
                        // When the store has no argument and is not an _n form, the slot is -2,
                        // which matches no variable id.
                        int affectedSlot = this.AffectedSlot(instruction);
                        if (reverseEntries.Count > 0)
                        {
                            GenericStackEntry stored = this.EntryFor(reverseEntries.Last.Value, affectedSlot);
                            this.CurrentVariables.RemoveAll(v => v.VerificationTypeModel.LocalSlotPosition == affectedSlot
                                || v.VerificationTypeModel.LocalSlotPosition == affectedSlot + 1 && IsWide(stored.VerificationTypeModel)
                                || v.VerificationTypeModel.LocalSlotPosition == affectedSlot - 1 && IsWide(v.VerificationTypeModel));
                            this.CurrentVariables.Add(stored);
                        }
                        break;
                    case InstructionFrameSpecUnitAction.StackPush:
                        this.CurrentStack.Push(unit.DataUnit);
                        break;
                    case InstructionFrameSpecUnitAction.StackPop:
                        HasVerificationType value = null;
                        // A pop on an empty simulated stack is skipped and nothing is recorded;
                        // the stack and duplicate actions below instead assume enough entries and
                        // fail on an empty Stack.
                        if (this.CurrentStack.Count > 0)
                        {
                            value = this.CurrentStack.Pop();
                            reverseEntries.AddLast(value);
                        }
                        break;
                    case InstructionFrameSpecUnitAction.Swap:
                        HasVerificationType swapFirst = this.CurrentStack.Pop();
                        HasVerificationType swapSecond = this.CurrentStack.Pop();
                        this.CurrentStack.Push(swapFirst);
                        this.CurrentStack.Push(swapSecond);
                        break;
                    case InstructionFrameSpecUnitAction.Dup:
                        HasVerificationType dupValue = this.CurrentStack.Peek();
                        this.CurrentStack.Push(dupValue);
                        break;
                    case InstructionFrameSpecUnitAction.Dup2:
                        // Duplicates the top two entries: [.. v2, v1] becomes [.. v2, v1, v2, v1].
                        HasVerificationType dup2_1 = this.CurrentStack.Pop();
                        HasVerificationType dup2_2 = this.CurrentStack.Pop();
                        this.CurrentStack.Push(dup2_2);
                        this.CurrentStack.Push(dup2_1);
                        this.CurrentStack.Push(dup2_2);
                        this.CurrentStack.Push(dup2_1);
                        break;
                    case InstructionFrameSpecUnitAction.DupX1:
                        // Copies the top entry beneath the second: [.. v2, v1] becomes [.. v1, v2,
                        // v1].
                        HasVerificationType dupX1First = this.CurrentStack.Pop();
                        HasVerificationType dupX1Second = this.CurrentStack.Pop();
                        this.CurrentStack.Push(dupX1First);
                        this.CurrentStack.Push(dupX1Second);
                        this.CurrentStack.Push(dupX1First);
                        break;
                    case InstructionFrameSpecUnitAction.DupX2:
                        // Copies the top entry beneath the third: [.. v3, v2, v1] becomes [.. v1,
                        // v3, v2, v1].
                        HasVerificationType dupX2First = this.CurrentStack.Pop();
                        HasVerificationType dupX2Second = this.CurrentStack.Pop();
                        HasVerificationType dupX2Third = this.CurrentStack.Pop();
                        this.CurrentStack.Push(dupX2First);
                        this.CurrentStack.Push(dupX2Third);
                        this.CurrentStack.Push(dupX2Second);
                        this.CurrentStack.Push(dupX2First);
                        break;
                    case InstructionFrameSpecUnitAction.Dup2X1:
                        // Copies the top pair beneath the third entry: [.. v3, v2, v1] becomes [..
                        // v2, v1, v3, v2, v1].
                        HasVerificationType dup2_X1_1 = this.CurrentStack.Pop();
                        HasVerificationType dup2_X1_2 = this.CurrentStack.Pop();
                        HasVerificationType dup2_X1_3 = this.CurrentStack.Pop();
                        this.CurrentStack.Push(dup2_X1_2);
                        this.CurrentStack.Push(dup2_X1_1);
                        this.CurrentStack.Push(dup2_X1_3);
                        this.CurrentStack.Push(dup2_X1_2);
                        this.CurrentStack.Push(dup2_X1_1);
                        break;
                    case InstructionFrameSpecUnitAction.Dup2X2:
                        // Copies the top pair beneath the fourth entry: [.. v4, v3, v2, v1]
                        // becomes [.. v2, v1, v4, v3, v2, v1].
                        HasVerificationType dup2_X2_1 = this.CurrentStack.Pop();
                        HasVerificationType dup2_X2_2 = this.CurrentStack.Pop();
                        HasVerificationType dup2_X2_3 = this.CurrentStack.Pop();
                        HasVerificationType dup2_X2_4 = this.CurrentStack.Pop();
                        this.CurrentStack.Push(dup2_X2_2);
                        this.CurrentStack.Push(dup2_X2_1);
                        this.CurrentStack.Push(dup2_X2_4);
                        this.CurrentStack.Push(dup2_X2_3);
                        this.CurrentStack.Push(dup2_X2_2);
                        this.CurrentStack.Push(dup2_X2_1);
                        break;
                    case InstructionFrameSpecUnitAction.Same:
                        //Nothing to do.
                        break;
                }

            } //End iteration (unit in spec)
            this.RecordHandlerStates();
            if (instruction.FlowInstruction)
            {
                foreach (IEmissionArgument arg in instruction.Arguments)
                {
                    if (!string.IsNullOrWhiteSpace(arg.LabelValue))
                    {
                        // A subroutine starts with the jsr's return address pushed; the instruction after the
                        // jsr, where ret comes back to, does not see it.
                        bool jsr = instruction.OpcodeDetail.Value == OpcodeValues.JSR || instruction.OpcodeDetail.Value == OpcodeValues.JSR_W;
                        this.RecordBranch(arg.LabelValue, (jsr ? this.CurrentStack.Prepend(GenericStackEntry.ObjectInstance) : this.CurrentStack).ToArray());
                    }
                }
            }
            // Only these leave the next instruction to be reached by branches alone.
            switch (instruction.OpcodeDetail.Value)
            {
                case OpcodeValues.GOTO:
                case OpcodeValues.GOTO_W:
                case OpcodeValues.TABLESWITCH:
                case OpcodeValues.LOOKUPSWITCH:
                case OpcodeValues.ATHROW:
                case OpcodeValues.RET:
                case OpcodeValues.RETURN:
                case OpcodeValues.IRETURN:
                case OpcodeValues.LRETURN:
                case OpcodeValues.FRETURN:
                case OpcodeValues.DRETURN:
                case OpcodeValues.ARETURN:
                    this.fallsThrough = false;
                    break;
                default:
                    this.fallsThrough = true;
                    break;
            }
        }

        /// <summary>Records the current locals as reaching the handler of each range that protects the instruction.</summary>
        private void RecordHandlerStates()
        {
            foreach (ExceptionHandlerModel handler in this.protectingHandlers)
            {
                this.RecordBranch(handler.HandlerLabel, new HasVerificationType[0]);
            }
        }

        /// <summary>Joins the current locals and the given stack (top first) into what the label is reached with.</summary>
        private void RecordBranch(string label, HasVerificationType[] stack)
        {
            if (this.branchLocals.TryGetValue(label, out List<HasVerificationType> locals))
            {
                this.branchLocals[label] = this.JoinLocals(locals, this.CurrentVariables);
                this.branchStacks[label] = this.JoinStacks(this.branchStacks[label], stack);
            }
            else
            {
                this.branchLocals[label] = new List<HasVerificationType>(this.CurrentVariables);
                this.branchStacks[label] = stack;
            }
        }

        /// <summary>Keeps the slots both paths hold, each joined; a slot one path lacks, or whose types do not join, is left out.</summary>
        private List<HasVerificationType> JoinLocals(List<HasVerificationType> a, List<HasVerificationType> b)
        {
            return a.Select(x => b.FirstOrDefault(y => y.VerificationTypeModel.LocalSlotPosition == x.VerificationTypeModel.LocalSlotPosition) is HasVerificationType y ? this.Join(x, y) : null)
                .Where(j => j != null).ToList();
        }

        /// <summary>Joins two stacks of the same depth entry by entry; entries that do not join become top.</summary>
        private HasVerificationType[] JoinStacks(HasVerificationType[] a, HasVerificationType[] b)
        {
            return a.Zip(b, (x, y) => this.Join(x, y) ?? GenericStackEntry.TopInstance).ToArray();
        }

        /// <summary>
        /// Joins two types where paths meet: equal types stay, a null takes the other reference, two
        /// arrays of references join by element, and two other references join at their common
        /// superclass from the class's CommonAncestorResolver, else java/lang/Object. Any other
        /// pair gives null.
        /// </summary>
        private HasVerificationType Join(HasVerificationType a, HasVerificationType b)
        {
            VerificationTypeModel x = a.VerificationTypeModel, y = b.VerificationTypeModel;
            bool xReference = x.Category == VerificationCategory.Object, yReference = y.Category == VerificationCategory.Object;
            if (x.Category == y.Category && (!xReference && x.Category != VerificationCategory.Uninitialized || x.Descriptor.ToString() == y.Descriptor.ToString())) return a;
            if (x.Category == VerificationCategory.Null && yReference) return b;
            if (y.Category == VerificationCategory.Null && xReference) return a;
            if (!xReference || !yReference) return null;
            string xDesc = x.Descriptor.ToString(), yDesc = y.Descriptor.ToString(), joinedDesc;
            if (xDesc[0] == '[' && yDesc[0] == '[' && "L[".Contains(xDesc[1]) && "L[".Contains(yDesc[1]))
            {
                // Two arrays of references join element by element.
                joinedDesc = "[" + this.Join(new GenericStackEntry(new BaseDescriptor(xDesc.Substring(1))), new GenericStackEntry(new BaseDescriptor(yDesc.Substring(1)))).VerificationTypeModel.Descriptor;
            }
            else
            {
                ClassId common = x.Descriptor.Dimensions == 0 && y.Descriptor.Dimensions == 0
                    ? this.MethodModel.ContainingClassModel?.CommonAncestorResolver?.Invoke(ClassId.FromInternal(GlassUtils.InternalClassName(x.Descriptor.ClassName)), ClassId.FromInternal(GlassUtils.InternalClassName(y.Descriptor.ClassName)))
                    : null;
                joinedDesc = "L" + (common?.InternalClassName ?? "java/lang/Object") + ";";
            }
            GenericStackEntry joined = new GenericStackEntry(new BaseDescriptor(joinedDesc));
            joined.VerificationTypeModel.LocalSlotPosition = x.LocalSlotPosition;
            return joined;
        }

        private static bool IsWide(VerificationTypeModel model)
        {
            return model.Category == VerificationCategory.Long || model.Category == VerificationCategory.Double;
        }

        /// <summary>A new entry of the same type at the slot, so no other local or stack entry shares it.</summary>
        private GenericStackEntry EntryFor(HasVerificationType source, int slot)
        {
            GenericStackEntry entry = new GenericStackEntry(source.VerificationTypeModel.Descriptor);
            entry.VerificationTypeModel.Category = source.VerificationTypeModel.Category;
            entry.VerificationTypeModel.NewTag = source.VerificationTypeModel.NewTag;
            entry.VerificationTypeModel.LocalSlotPosition = slot;
            return entry;
        }

        /// <summary>Obtains the stack map spec for a particular instruction.</summary>
        /// <param name="instruction">The instruction whose <see cref="InstructionFrameSpec"/> (stack map frame modification specification) is to be returned - based upon it's <see cref="OpcodeValues"/> and determining any arguments and adding the relevant information specific to an instruction.</param>
        /// <returns>The corresponding <see cref="InstructionFrameSpec"/> definition that is fully populated and prepared for evaluation for this instruction.</returns>
        public InstructionFrameSpec ObtainSpec(Instruction instruction)
        {
            InstructionFrameSpec spec = null;
            if (this.InstructionsSpecification.ContainsKey(instruction.OpcodeDetail.Value))
            {
                spec = this.InstructionsSpecification[instruction.OpcodeDetail.Value];
                if (spec.ArgumentSpecific)
                {
                    spec = this.DetermineArgumentSpecificSpec(instruction);
                }
            }
            else
            {
                throw new GlassException(new System.Text.StringBuilder("Programing error: The following instruction does not have an instruction frame modification specification: ").Append(instruction.OpcodeDetail.Value.ToString()).ToString());
            }
            // A duplicate is returned so that later changes to the units cannot alter the shared
            // lookup entry used by other instructions with the same opcode.
            return spec.Duplicate();
        }

        //Internal / Namespace:
        public int CurrentBasicBlockId { get; set; }

        public InstructionFrameSpecLookup InstructionsSpecification { get; private set; }
        public CodeBlock CodeBlock { get; private set; }

        public MethodModel MethodModel { get; private set; }

        /// <summary>
        /// Removes the first Local-type variable whose id equals the slot; parameters and "this"
        /// are never chopped, and an unknown slot leaves the list unchanged.
        /// </summary>
        private void ChopLocalSlot(int slotId)
        {
            int i = this.CurrentVariables.FindIndex(v => v.VerificationTypeModel.SlotType == VariableType.Local && v.VerificationTypeModel.LocalSlotPosition == slotId);
            if(i >= 0)
            {
                this.CurrentVariables.RemoveAt(i);
            }
        }

        /// <summary>
        /// The slot comes from the first argument, or -2 when there is none; the _n store and
        /// ALOAD_n forms carry the slot in the opcode and override it.
        /// </summary>
        private int AffectedSlot(Instruction instruction)
        {
            int slot = -2;
            if(instruction.BasicArguments.Length > 0)
            {
                slot = instruction.BasicArguments[0].VariableNumber;
            }
            switch (instruction.OpcodeDetail.Value)
            {
                //ISTORE_n, FSTORE_n, ASTORE_n
                case OpcodeValues.ISTORE_0:
                case OpcodeValues.LSTORE_0:
                case OpcodeValues.FSTORE_0:
                case OpcodeValues.DSTORE_0:
                case OpcodeValues.ASTORE_0:
                case OpcodeValues.ALOAD_0:
                    slot = 0;
                    break;
                case OpcodeValues.ISTORE_1:
                case OpcodeValues.LSTORE_1:
                case OpcodeValues.FSTORE_1:
                case OpcodeValues.DSTORE_1:
                case OpcodeValues.ASTORE_1:
                case OpcodeValues.ALOAD_1:
                    slot = 1;
                    break;
                case OpcodeValues.ISTORE_2:
                case OpcodeValues.LSTORE_2:
                case OpcodeValues.FSTORE_2:
                case OpcodeValues.DSTORE_2:
                case OpcodeValues.ASTORE_2:
                case OpcodeValues.ALOAD_2:
                    slot = 2;
                    break;
                case OpcodeValues.ISTORE_3:
                case OpcodeValues.LSTORE_3:
                case OpcodeValues.FSTORE_3:
                case OpcodeValues.DSTORE_3:
                case OpcodeValues.ASTORE_3:
                case OpcodeValues.ALOAD_3:
                    slot = 3;
                    break;
            }
            return slot;
        }

        /// <summary>
        /// Builds the spec from the instruction's first argument. Values that take two slots push a
        /// Top entry after the typed entry, matching the two-slot layout of long and double.
        /// </summary>
        private InstructionFrameSpec DetermineArgumentSpecificSpec(Instruction instruction)
        {
            InstructionFrameSpec returnValue = new InstructionFrameSpec();
            InstructionFrameSpecUnit unit = null;
            BasicArgument basicArgument = null;
            object basicConstant = null;
            BaseDescriptor fieldDesc = null;
            MethodDescriptor methodDesc = null;
            MethodDescriptor invokeDynamicDesc = null;
            returnValue.OpcodeValue = instruction.OpcodeDetail.Value;

            if(instruction.BasicArguments.Length > 0)
            {
                basicArgument = instruction.BasicArguments[0];
                basicConstant = basicArgument.ConstantValue;
                if(string.IsNullOrEmpty(basicArgument.FieldDescriptorPart) == false)
                {
                    fieldDesc = new BaseDescriptor(basicArgument.FieldDescriptorPart);
                }
                if (string.IsNullOrEmpty(basicArgument.MethodDescriptorPart) == false)
                {
                    methodDesc = new MethodDescriptor(basicArgument.MethodDescriptorPart);
                }
                if (string.IsNullOrEmpty(basicArgument.DynamicDescriptor) == false)
                {
                    invokeDynamicDesc = new MethodDescriptor(basicArgument.DynamicDescriptor);
                }
            }
            switch (instruction.OpcodeDetail.Value)
            {
                //Process: LDC, LDC_W
                case OpcodeValues.LDC:
                case OpcodeValues.LDC_W:
                    unit = new InstructionFrameSpecUnit();
                    unit.Action = InstructionFrameSpecUnitAction.StackPush;
                    unit.DataUnit = (basicArgument != null && basicArgument.Class) ? new GenericStackEntry(new BaseDescriptor("Ljava/lang/Class;")) : this.StackEntryFromConstant(basicConstant);
                    returnValue.SpecUnits.Add(unit);
                    break;

                //Process: LDC2_W
                case OpcodeValues.LDC2_W:
                    unit = new InstructionFrameSpecUnit();
                    unit.Action = InstructionFrameSpecUnitAction.StackPush;
                    unit.DataUnit = this.StackEntryFromConstant(basicConstant);
                    returnValue.SpecUnits.Add(unit);
                    unit = new InstructionFrameSpecUnit();
                    unit.Action = InstructionFrameSpecUnitAction.StackPush;
                    unit.DataUnit = GenericStackEntry.TopInstance;
                    returnValue.SpecUnits.Add(unit);
                    break;

                //Process: GETSTATIC
                case OpcodeValues.GETSTATIC:
                    if(fieldDesc != null)
                    {
                        unit = new InstructionFrameSpecUnit();
                        unit.Action = InstructionFrameSpecUnitAction.StackPush;
                        unit.DataUnit = this.StackEntryFromDescriptor(fieldDesc);
                        returnValue.SpecUnits.Add(unit);
                        // AllocationCount above 1 marks a two-slot field type, so a second push or
                        // pop keeps slot counts aligned.
                        if(fieldDesc.AllocationCount > 1)
                        {
                            unit = new InstructionFrameSpecUnit();
                            unit.Action = InstructionFrameSpecUnitAction.StackPush;
                            unit.DataUnit = GenericStackEntry.TopInstance;
                            returnValue.SpecUnits.Add(unit);
                        }
                    }
                    else
                    {
                        throw new GlassException("Expected descriptor was not found for field access during stack map frame calculation.");
                    }
                    break;

                //Process: PUTSTATIC
                case OpcodeValues.PUTSTATIC:
                    if (fieldDesc != null)
                    {
                        unit = new InstructionFrameSpecUnit();
                        unit.Action = InstructionFrameSpecUnitAction.StackPop;
                        returnValue.SpecUnits.Add(unit);
                        if (fieldDesc.AllocationCount > 1)
                        {
                            unit = new InstructionFrameSpecUnit();
                            unit.Action = InstructionFrameSpecUnitAction.StackPop;
                            returnValue.SpecUnits.Add(unit);
                        }
                    }
                    else
                    {
                        throw new GlassException("Expected descriptor was not found for field access during stack map frame calculation.");
                    }
                    break;

                //Process: GETFIELD
                case OpcodeValues.GETFIELD:
                    if(fieldDesc != null)
                    {
                        unit = new InstructionFrameSpecUnit();
                        unit.Action = InstructionFrameSpecUnitAction.StackPop;
                        // One pop for the object reference, then the field value is pushed.
                        returnValue.SpecUnits.Add(unit); //Pop the "this" ref
                        unit = new InstructionFrameSpecUnit();
                        unit.Action = InstructionFrameSpecUnitAction.StackPush;
                        unit.DataUnit = this.StackEntryFromDescriptor(fieldDesc);
                        returnValue.SpecUnits.Add(unit);
                        if(fieldDesc.AllocationCount > 1)
                        {
                            unit = new InstructionFrameSpecUnit();
                            unit.Action = InstructionFrameSpecUnitAction.StackPush;
                            unit.DataUnit = GenericStackEntry.TopInstance;
                            returnValue.SpecUnits.Add(unit);
                        }
                    }
                    else
                    {
                        throw new GlassException("Expected descriptor was not found for field access during stack map frame calculation.");
                    }
                    break;

                //Process: PUTFIELD
                case OpcodeValues.PUTFIELD:
                    if (fieldDesc != null)
                    {
                        unit = new InstructionFrameSpecUnit();
                        unit.Action = InstructionFrameSpecUnitAction.StackPop;
                        // Pops the value and the object reference, plus one more pop when the
                        // value takes two slots.
                        returnValue.SpecUnits.Add(unit); //Pop from the object in fieldref
                        unit = new InstructionFrameSpecUnit();
                        unit.Action = InstructionFrameSpecUnitAction.StackPop;
                        returnValue.SpecUnits.Add(unit); //Pop the arguments in fieldref
                        if (fieldDesc.AllocationCount > 1)
                        {
                            unit = new InstructionFrameSpecUnit();
                            unit.Action = InstructionFrameSpecUnitAction.StackPop;
                            returnValue.SpecUnits.Add(unit);
                        }
                    }
                    else
                    {
                        throw new GlassException("Expected descriptor was not found for field access during stack map frame calculation.");
                    }
                    break;

                //Process: INVOKEVIRTUAL
                case OpcodeValues.INVOKEVIRTUAL:
                    returnValue = this.InvokeProcessing(methodDesc, true);
                    break;

                //Process: INVOKESPECIAL
                case OpcodeValues.INVOKESPECIAL:
                    // The spec is built when ObtainSpec is called, before its pops are applied, so
                    // the receiver lies beneath the argument slots. Its copies on the stack are
                    // replaced by an Object entry rather than changed, since frames and branch
                    // states recorded earlier share them.
                    returnValue = this.InvokeProcessing(methodDesc, true);
                    HasVerificationType invokeSpecialPeek = null;
                    int argumentSlots = methodDesc.GetParameters().Sum(p => p.AllocationCount);
                    if(this.CurrentStack.Count > argumentSlots)
                    {
                        invokeSpecialPeek = this.CurrentStack.ElementAt(argumentSlots);
                        GenericStackEntry initialized = this.EntryFor(invokeSpecialPeek, -1);
                        initialized.VerificationTypeModel.Category = VerificationCategory.Object;
                        // Once a constructor calls another, its 'this' is initialized wherever it is held.
                        bool initializesThis = invokeSpecialPeek.VerificationTypeModel.Category == VerificationCategory.UninitializedThis;
                        this.CurrentStack = new Stack<HasVerificationType>(this.CurrentStack.Reverse().Select(e => ReferenceEquals(e, invokeSpecialPeek)
                            || initializesThis && e.VerificationTypeModel.Category == VerificationCategory.UninitializedThis ? initialized : e));
                        if (initializesThis)
                        {
                            this.CurrentVariables = this.CurrentVariables.Select(v => v.VerificationTypeModel.Category != VerificationCategory.UninitializedThis ? v
                                : this.EntryFor(initialized, v.VerificationTypeModel.LocalSlotPosition)).ToList();
                        }
                    }
                    break;

                //Process: INVOKESTATIC
                case OpcodeValues.INVOKESTATIC:
                    returnValue = this.InvokeProcessing(methodDesc, false);
                    break;

                //Process: INVOKEINTERFACE
                case OpcodeValues.INVOKEINTERFACE:
                    returnValue = this.InvokeProcessing(methodDesc, true);
                    break;

                //Process: INVOKEDYNAMIC
                case OpcodeValues.INVOKEDYNAMIC:
                    returnValue = this.InvokeProcessing(invokeDynamicDesc, false);
                    break;

                //Process: MULTIANEWARRAY
                case OpcodeValues.MULTIANEWARRAY:
                    returnValue = this.MultiArrayProcessing(instruction);
                    break;

                //Process: ALOAD, ALOAD_n: the type of the local
                case OpcodeValues.ALOAD:
                case OpcodeValues.ALOAD_0:
                case OpcodeValues.ALOAD_1:
                case OpcodeValues.ALOAD_2:
                case OpcodeValues.ALOAD_3:
                    int loadedSlot = this.AffectedSlot(instruction);
                    HasVerificationType local = this.CurrentVariables.FirstOrDefault(v => v.VerificationTypeModel.LocalSlotPosition == loadedSlot);
                    unit = new InstructionFrameSpecUnit();
                    unit.Action = InstructionFrameSpecUnitAction.StackPush;
                    unit.DataUnit = local != null ? this.EntryFor(local, -1) : GenericStackEntry.ObjectInstance;
                    returnValue.SpecUnits.Add(unit);
                    break;

                //Process: AALOAD: the element type of the array beneath the index
                case OpcodeValues.AALOAD:
                    BaseDescriptor arrayDesc = this.CurrentStack.Count > 1 ? this.CurrentStack.ElementAt(1).VerificationTypeModel.Descriptor : null;
                    for (int i = 0; i < 2; i++)
                    {
                        unit = new InstructionFrameSpecUnit();
                        unit.Action = InstructionFrameSpecUnitAction.StackPop;
                        returnValue.SpecUnits.Add(unit);
                    }
                    unit = new InstructionFrameSpecUnit();
                    unit.Action = InstructionFrameSpecUnitAction.StackPush;
                    unit.DataUnit = arrayDesc != null && arrayDesc.Dimensions > 0 ? new GenericStackEntry(new BaseDescriptor(arrayDesc.ToString().Substring(1))) : GenericStackEntry.ObjectInstance;
                    returnValue.SpecUnits.Add(unit);
                    break;

                //Process: CHECKCAST, NEWARRAY, ANEWARRAY: the cast class, or the array of the element type
                case OpcodeValues.CHECKCAST:
                case OpcodeValues.NEWARRAY:
                case OpcodeValues.ANEWARRAY:
                    string className = GlassUtils.InternalClassName(basicArgument.ClassName ?? GlassUtils.FindArrayType((byte)basicArgument.IntegerValue));
                    unit = new InstructionFrameSpecUnit();
                    unit.Action = InstructionFrameSpecUnitAction.StackPop;
                    returnValue.SpecUnits.Add(unit);
                    unit = new InstructionFrameSpecUnit();
                    unit.Action = InstructionFrameSpecUnitAction.StackPush;
                    // An array class is its own descriptor; a primitive element type is decoded.
                    string classDesc = className.StartsWith("[") ? className : "L" + className + ";";
                    unit.DataUnit = new GenericStackEntry(new BaseDescriptor(instruction.OpcodeDetail.Value == OpcodeValues.CHECKCAST ? classDesc
                        : instruction.OpcodeDetail.Value == OpcodeValues.ANEWARRAY ? "[" + classDesc : GlassUtils.GenDescriptor(className + "[]")));
                    returnValue.SpecUnits.Add(unit);
                    break;

                //Process: NEW
                case OpcodeValues.NEW:
                    if(instruction.BasicArguments.Length > 0)
                    {
                        BaseDescriptor newDesc = new BaseDescriptor(GlassUtils.GenDescriptor(instruction.BasicArguments[0].ClassName));
                        unit = new InstructionFrameSpecUnit();
                        unit.Action = InstructionFrameSpecUnitAction.StackPush;
                        GenericStackEntry entry = this.StackEntryFromDescriptor(newDesc);
                        // The new object stays Uninitialized on the stack until an INVOKESPECIAL
                        // reaches it; a frame names it by this instruction.
                        entry.VerificationTypeModel.Category = VerificationCategory.Uninitialized;
                        entry.VerificationTypeModel.NewTag = instruction;
                        unit.DataUnit = entry;
                        returnValue.SpecUnits.Add(unit);
                    }
                    break;

                // Reaching here means the opcode was marked argument specific without a case in
                // this switch.
                default:
                    throw new GlassException("DetermineArgumentSpecificSpec failed because an instruction was defined as ArgumentDependent");
            }
            return returnValue;
        }

        //Process: INVOKE instructions
        private InstructionFrameSpec InvokeProcessing(MethodDescriptor md, bool instance)
        {
            InstructionFrameSpec retVal = new InstructionFrameSpec();
            InstructionFrameSpecUnit unit = null;
            int resultCount = md.GetReturns().AllocationCount;
            if (instance)
            {
                unit = new InstructionFrameSpecUnit();
                unit.Action = InstructionFrameSpecUnitAction.StackPop;
                retVal.SpecUnits.Add(unit); //Pop the "this" ref
            }
            foreach (MethodArgument ma in md.GetParameters())
            {
                for (int i = 0; i < ma.AllocationCount; i++)
                {
                    unit = new InstructionFrameSpecUnit();
                    unit.Action = InstructionFrameSpecUnitAction.StackPop;
                    retVal.SpecUnits.Add(unit); //Pop the associated arguments
                }
            }
            if (resultCount > 0)
            {
                unit = new InstructionFrameSpecUnit();
                unit.Action = InstructionFrameSpecUnitAction.StackPush;
                unit.DataUnit = this.StackEntryFromDescriptor(md.GetReturns());
                retVal.SpecUnits.Add(unit);
                if (resultCount == 2)
                {
                    unit = new InstructionFrameSpecUnit();
                    unit.Action = InstructionFrameSpecUnitAction.StackPush;
                    unit.DataUnit = GenericStackEntry.TopInstance;
                    retVal.SpecUnits.Add(unit);
                }
            }
            return retVal;
        }

        //Process: MULTIANEWARRAY
        private InstructionFrameSpec MultiArrayProcessing(Instruction instruction)
        {
            InstructionFrameSpec retVal = new InstructionFrameSpec();
            InstructionFrameSpecUnit unit = null;
            BasicArgument[] basicArguments = instruction.BasicArguments;
            int dimensionsPop = 0;
            BaseDescriptor basicDescriptor = null;

            if(basicArguments != null)
            {
                if (basicArguments.Length != 2)
                {
                    throw new GlassException("Invalid arguments for the MULTIANEWARRAY instruction. Expected two arguments and found: " + basicArguments.Length.ToString());
                }
                dimensionsPop = basicArguments[1].IntegerValue;
                if(dimensionsPop < 1)
                {
                    throw new GlassException("Invalid arguments for the MULTIANEWARRAY instruction. The number of dimensions specified is invalid (dimensions count must be >0): " + dimensionsPop.ToString());
                }
                basicDescriptor = new BaseDescriptor(basicArguments[0].ClassName);
                for(int i=0; i<dimensionsPop; i++)
                {
                    unit = new InstructionFrameSpecUnit();
                    unit.Action = InstructionFrameSpecUnitAction.StackPop;
                    retVal.SpecUnits.Add(unit);
                }
                unit = new InstructionFrameSpecUnit();
                unit.Action = InstructionFrameSpecUnitAction.StackPush;
                unit.DataUnit = new GenericStackEntry(basicDescriptor);
                retVal.SpecUnits.Add(unit);
            }
            else
            {
                throw new GlassException("Invalid arguments for the MULTIANEWARRAY instruction. Arguments are missing.");
            }

            return retVal;
        }

        /// <summary>
        /// Java has no narrower stack types than int, so char, sbyte, short and bool constants all
        /// map to the integer entry. A null constant maps to the null entry, and unmatched types
        /// map to a generic object entry.
        /// </summary>
        private GenericStackEntry StackEntryFromConstant(object instance)
        {
            GenericStackEntry ge = null;
            if(instance == null)
            {
                ge = GenericStackEntry.NullInstance;
            }
            else if(instance is System.Int32)
            {
                ge = GenericStackEntry.IntegerInstance;
            }
            else if(instance is char)
            {
                ge = GenericStackEntry.IntegerInstance;
            }
            else if(instance is sbyte)
            {
                ge = GenericStackEntry.IntegerInstance;
            }
            else if(instance is short)
            {
                ge = GenericStackEntry.IntegerInstance;
            }
            else if(instance is bool)
            {
                ge = GenericStackEntry.IntegerInstance;
            }
            else if(instance is System.Int64)
            {
                ge = GenericStackEntry.LongInstance;
            }
            else if(instance is System.Single)
            {
                ge = GenericStackEntry.FloatInstance;
            }
            else if(instance is System.Double)
            {
                ge = GenericStackEntry.DoubleInstance;
            }
            else if(instance is string)
            {
                ge = GenericStackEntry.StringInstance;
            }
            else
            {
                ge = GenericStackEntry.ObjectInstance;
            }
            return ge;
        }

        private GenericStackEntry StackEntryFromDescriptor(BaseDescriptor desc)
        {
            return new GenericStackEntry(desc);
        }

        /// <summary>
        /// Always writes a full frame. Locals stand by slot: a slot not set is top, and a long or
        /// double is one entry for its two slots. Stack&lt;T&gt; enumerates from the top down, so
        /// the first element of Stack is the top of the operand stack.
        /// </summary>
        private void AssignStackMapFrameEntry(Instruction instruction)
        {
            StackMapFrameModel retVal = null;
            retVal = new StackMapFrameModel();
            retVal.FrameType = FrameTagType.FullFrame;
            int slot = 0;
            foreach(VerificationTypeModel variable in this.CurrentVariables.Select(v => v.VerificationTypeModel).OrderBy(v => v.LocalSlotPosition))
            {
                if (variable.LocalSlotPosition < slot)
                {
                    continue;
                }
                for (; slot < variable.LocalSlotPosition; slot++)
                {
                    retVal.Locals.Add(GenericStackEntry.TopInstance.VerificationTypeModel);
                }
                retVal.Locals.Add(variable);
                slot += IsWide(variable) ? 2 : 1;
            }
            // A Stack enumerates from the top; a frame lists its stack from the bottom, a long or
            // double as one entry without the top half above it.
            bool covered = false;
            foreach(HasVerificationType item in this.CurrentStack.Reverse())
            {
                if (!covered)
                {
                    retVal.Stack.Add(item.VerificationTypeModel);
                }
                covered = !covered && IsWide(item.VerificationTypeModel);
            }
            instruction.StackFrameModel = retVal;
        }
    }
}
