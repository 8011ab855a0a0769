/**
 * CodeBlock represents the set of Instructions that make up
 * a 'Code' attribute in a 'method_info' structure.
 */

namespace RENSAREN.VALMELOR.LookingGlass;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Keeps instructions in order together with labelMap, a label-to-instruction cache. Get(string)
/// rebuilds the cache when it is empty, and Remove and the InstructionsList setter rebuild it from
/// scratch.
/// </summary>
public class CodeBlock
{
    /// <summary>
    /// AutoAllocateLocals only ever raises this value; a declared limit above the computed one is
    /// kept.
    /// </summary>
    private int localAllocation;
    [XmlAttribute(AttributeName = "local")]
    public int LocalAllocation { get { return localAllocation; } set { localAllocation = value; } }

    /// <summary>
    /// AutoAllocateStack only ever raises this value, in the same way as the locals limit.
    /// </summary>
    private int stackSize;
    [XmlAttribute(AttributeName = "stack")]
    public int StackSize { get { return stackSize; } set { stackSize = value; } }

    private List<Instruction> instructions = new List<Instruction>();
    private List<ExceptionHandlerModel> handlers = new List<ExceptionHandlerModel>();
    /// <summary>
    /// Each label maps to the instruction it marks.
    /// </summary>
    private Dictionary<string, Instruction> labelMap = new Dictionary<string, Instruction>();
    /// <summary>
    /// Created on the first AutoAllocate with that call's methodModel and reused afterwards, so a
    /// later call with a different model still runs the first analyzer.
    /// </summary>
    private StackMapFrameAnalyzer stackMapFrameUtility;

    [XmlIgnore]
    public int Count { get { return instructions.Count; } }

    [XmlIgnore]
    public List<string> Labels
    {
        get {
            List<string> result = new List<string>();
            // Returns an empty list whenever the cache is empty, even if instructions carry
            // labels. Otherwise it lists labels in instruction order, taken from each instruction
            // rather than from the map.
            if (labelMap.Count > 0) {
              foreach (var instr in instructions) {
                if (instr.Labels != null) {
                  foreach (var label in instr.Labels) {
                    result.Add(label);
                  }
                }
              }
            }
            return result;
        }
    }

    public CodeBlock()
    {
    }

    public List<Instruction> GetInstructions() {
      // This is the live list: adding or removing through it bypasses labelMap, which then holds
      // stale or missing entries until the cache is rebuilt.
      return instructions;
    }

    /// <summary>
    /// If a label is already mapped, the new instruction takes over the map entry, while the
    /// earlier instruction still lists the label in its own Labels.
    /// </summary>
    public void AddInstruction(Instruction one)
    {
        if (one.Labels != null)
        {
            foreach(var singleLabel in one.Labels) {
                labelMap[singleLabel] = one;
            }
        }
        instructions.Add(one);
    }

    public void AddTemplate(CodeTemplate template)
    {
        bool first = true;
        // Committing first lets a subclass build its conditional instructions before they are
        // copied in; a template with no instructions drops its Label.
        template.CommitInstructions();
        foreach (var one in template.Instructions)
        {
            if (first) {
                first = false;
                if (template.Label != null) {
                    one.Labels.Add(template.Label);
                }
            }
            AddInstruction(one);
        }
    }

    /// <summary>
    /// Adds or overwrites map entries but never removes stale ones, and it skips blank labels,
    /// which AddInstruction does not.
    /// </summary>
    public void Update(Instruction one)
    {
      if (one.Labels != null) {
        foreach (var singleLabel in one.Labels) {
          if (!String.IsNullOrWhiteSpace(singleLabel))
            labelMap[singleLabel] = one;
        }
      }
    }

    /**
     * insert instructions into the .code block before the instruction
     * with the specified 'insertLabel'.
     * @param insertLabel the label name of the instruction that appears just
     * after the inserted instructions.
     * @param instList a list of instructions, these should not have labels 'intermixed', they are
     * simply moved. You should never remove labels as most exception handlers use the labels
     * in the instructions to describe various try...catch..finally
     */
    public void InsertInstructions(string insertLabel, List<Instruction> instList) {
        // Example: with [A(L1), B(L2)], inserting [X, Y] before "L2" gives A, X, Y, B and moves L2
        // from B to X. Nothing changes when the label is unknown or the list is empty.
        int pos = 0;
        Instruction temp = Get(insertLabel);
        Instruction instructOne = null;
        Instruction last = null;
        if (temp != null && instList.Count > 0) {
            pos = instructions.IndexOf(temp);
            if (pos != -1) {
                instructions.InsertRange(pos, instList);
                // Registers any labels that the inserted instructions already carry.
                for (int i = 0; i < instList.Count; i++) {
                    last = instList[i];
                    if (last.Labels != null) {
                        foreach (var singleLabel in last.Labels) {
                            labelMap[singleLabel] = last;
                        }
                    }
                }
            }
            instructOne = instList[0];
            // Moving the label to the first inserted instruction makes branches and handler ranges
            // that named the old target start at the new code.
            temp.Labels.Remove(insertLabel);
            labelMap.Remove(insertLabel);
            instructOne.Labels.Add(insertLabel);
            labelMap[insertLabel] = instructOne;
        }
    }

    /// <summary>
    /// Unlike InsertInstructions, this moves no labels; branches to the instruction now at index
    /// still reach it, not the inserted one.
    /// </summary>
    public void InsertInstruction(int index, Instruction one)
    {
        if (one.Labels != null)
        {
            foreach(var singleLabel in one.Labels) {
                labelMap[singleLabel] = one;
            }
        }
        instructions.Insert(index, one);
    }

    /// <summary>
    /// Rebuilds labelMap from the instructions left, so the removed instruction's labels no longer resolve.
    /// </summary>
    public Instruction Remove(int index)
    {
        Instruction temp = instructions[index];
        instructions.RemoveAt(index);
        labelMap.Clear();
        foreach (var one in instructions) {
            Update(one);
        }
        return temp;
    }

    /// <summary>
    /// Returns -1 for an unknown label, and also for a label whose mapped instruction is no longer
    /// in the list.
    /// </summary>
    public int IndexOfLabel(string label)
    {
        Instruction temp = Get(label);
        int pos = -1;
        if (temp != null) {
            pos = instructions.IndexOf(temp);
        }
        return pos;
    }

    public void Clear()
    {
        // Exception handlers, the stack limit and the locals limit are left as they are.
        instructions.Clear();
        labelMap.Clear();
    }

    public bool Contains(Instruction one)
    {
        return instructions.Contains(one);
    }

    public int IndexOf(Instruction one)
    {
        return instructions.IndexOf(one);
   }

    public int LastIndexOf(Instruction one)
    {
        return instructions.LastIndexOf(one);
    }

    public void AddExceptionHandler(ExceptionHandlerModel ehm)
    {
        handlers.Add(ehm);
    }

    public void ClearExceptionHandlers()
    {
        handlers.Clear();
    }

    /// <summary>
    /// Writes ".stack N" and ".locals M" lines, then one line per instruction and one per handler,
    /// in list order.
    /// </summary>
    public override String ToString()
    {
        StringBuilder tmp = new StringBuilder();
        int sizeOf = Count;
        int i = 0;
        tmp.Append(".stack ");
        tmp.Append(StackSize);
        tmp.AppendLine();
        tmp.Append(".locals ");
        tmp.Append(LocalAllocation);
        tmp.AppendLine();
        for (i = 0; i < sizeOf; i++)
        {
            tmp.Append(Get(i));
            tmp.AppendLine();
        }
        sizeOf = handlers.Count;
        for (i = 0; i < sizeOf; i++)
        {
            tmp.Append(handlers[i]);
            tmp.AppendLine();
        }
        return tmp.ToString();
    }

    [XmlArray(ElementName = "ExceptionHandlers")]
    public List<ExceptionHandlerModel> ExceptionHandlers
    {
        get { return handlers; }
        set { handlers = value; }
    }


    [XmlIgnore()]
    public Instruction this[int indexer]
    {
        get { return Get(indexer); }
        set { Set(indexer, value); }
    }

    [XmlIgnore()]
    public Instruction this[string label]
    {
        get { return Get(label); }
    }

    [XmlArray(ElementName = "Instructions")]
    public List<Instruction> InstructionsList
    {
        get { return instructions; }
        set
        {
            // Replacing the list invalidates every cached label, so the map is rebuilt from the
            // new instructions.
            instructions = value;
            labelMap.Clear();
            foreach(var one in instructions) {
                Update(one);
            }
        }
    }

    internal void AutoAllocate(MethodModel methodModel)
    {
        // Without a message list, limit warnings are dropped and the computed values still replace
        // lower ones.
        AutoAllocate(methodModel, null);
    }

    /// <summary>
    /// Order matters here: locals and stack come before the stack map analysis, which marks the
    /// handler targets.
    /// </summary>
    internal void AutoAllocate(MethodModel methodModel, List<AssemblyMessage> messages)
    {
        AutoAllocateLocals(methodModel, messages);
        AutoAllocateStack(messages);
        AutoAllocateStackMapTableEntries(methodModel);
    }

    /// <summary>
    /// Clears and then resets ExceptionTarget on every call. A handler that several catch classes
    /// share holds them joined through the resolver; without one, or with a catch-all among them,
    /// it holds java/lang/Throwable, which each of them is.
    /// </summary>
    internal void MarkExceptionHandlerTargets(CommonAncestorResolverDelegate resolver = null) {
      foreach (var instr in GetInstructions()) {
        instr.ExceptionTarget = false;
        instr.TargetExceptionDescriptor = null;
        if (instr.HasLabels) {
          // Distinct lets two handlers that catch the same class at one label need no resolver; a
          // null ClassName stands for a catch-all.
          var classes = ExceptionHandlers.Where(ehm => instr.Labels.Contains(ehm.HandlerLabel)).Select(ehm => ehm.ClassName).Distinct().ToList();
          instr.ExceptionTarget = classes.Count > 0;
          string joined = classes.Contains(null) ? null : classes.FirstOrDefault();
          foreach (string other in classes.Skip(1)) {
            joined = (joined == null) ? null : resolver?.Invoke(ClassId.FromInternal(GlassUtils.InternalClassName(joined)), ClassId.FromInternal(GlassUtils.InternalClassName(other)))?.InternalClassName;
          }
          // The join ends up null when a catch-all is present, when two or more classes have no
          // resolver, or when the resolver returns null; in each case TargetExceptionDescriptor
          // stays null.
          if (joined != null) {
            instr.TargetExceptionDescriptor = new BaseDescriptor(GlassUtils.GenDescriptor(Class.ForName(joined)));
          }
        }
      }
    }

    /// <summary>
    /// Example: an instance method taking (long, int) needs 1 + 2 + 1 = 4 slots; an LSTORE to slot
    /// 5 gives a highest slot of 6, so the count is 7. With .locals 5 declared, a warning is added
    /// and 7 is used.
    /// </summary>
    private void AutoAllocateLocals(MethodModel methodModel, List<AssemblyMessage> messages) {
        var instrLength = instructions.Count;
        int i = 0;
        var args = (IEmissionArgument[])null;
        var isStatic = methodModel != null && methodModel.Static;
        int localCount = 0;
        int minLocals = 0;
        int current = 0;
        if (methodModel == null) {
            return;
        }
        foreach (var one in methodModel.MethodDescriptor.GetParameters()) {
            // Only a scalar long or double takes two slots; an array of either is a single
            // reference slot.
            if ((one.TypeCode == 'J' || one.TypeCode == 'D') && (one.Dimensions == 0)) {

                localCount += 2;
            }
            else {
                localCount++;
            }
        }
        if (!isStatic) {
            localCount++;

        }
        minLocals = localCount + i;
        // locals 0 ... localCount
        for (i = 0; i < instrLength; i++) {
            var instr = instructions[i];
            int localCheck = -1;
            args = instr.Arguments;
            // Only stores and IINC are checked; a local that is only ever loaded counts only if it
            // is covered by the parameters.
            switch (instr.OpcodeDetail.Value) {
            case OpcodeValues.ISTORE:
            case OpcodeValues.FSTORE:
            case OpcodeValues.ASTORE:
                localCheck = args[0].VariableNumber;
                break;
            case OpcodeValues.LSTORE:
            case OpcodeValues.DSTORE:
                localCheck = args[0].VariableNumber + 1;
                break;
            case OpcodeValues.ISTORE_0:
            case OpcodeValues.FSTORE_0:
            case OpcodeValues.ASTORE_0:
                localCheck = 0;
                break;
            case OpcodeValues.ISTORE_1:
            case OpcodeValues.FSTORE_1:
            case OpcodeValues.ASTORE_1:
                localCheck = 1;
                break;
            case OpcodeValues.ISTORE_2:
            case OpcodeValues.FSTORE_2:
            case OpcodeValues.ASTORE_2:
                localCheck = 2;
                break;
            case OpcodeValues.ISTORE_3:
            case OpcodeValues.FSTORE_3:
            case OpcodeValues.ASTORE_3:
                localCheck = 3;
                break;
            case OpcodeValues.LSTORE_0:
            case OpcodeValues.DSTORE_0:
                // The wide forms fill two slots, so LSTORE_0 reaches slot 1 and LSTORE_3 reaches
                // slot 4.
                localCheck = 1;
                break;
            case OpcodeValues.LSTORE_1:
            case OpcodeValues.DSTORE_1:
                localCheck = 2;
                break;
            case OpcodeValues.LSTORE_2:
            case OpcodeValues.DSTORE_2:
                localCheck = 3;
                break;
            case OpcodeValues.LSTORE_3:
            case OpcodeValues.DSTORE_3:
                localCheck = 4;
                break;
            case OpcodeValues.IINC:
                localCheck = args[0].VariableNumber;
                break;
            default:
                break;
            }
            // Turns the highest slot index into a count; instructions that name no slot go from -1
            // to 0 and change nothing.
            localCheck += 1;
            if (localCheck > current) {
                current = localCheck;
            }
        }
        if (current < minLocals) {
            current = minLocals;
        }
        if (current > localAllocation) {
            // No warning is issued when the declared value is 0, since that is taken as unset.
            if (localAllocation > 0 && messages != null) {
                messages.Add(new AssemblyMessage(".limit locals " + localAllocation.ToString() + " is too low; the computed minimum is " + current.ToString() + ". The computed value will be used.", AssemblyMessageSeverity.Warning));
            }
            localAllocation = current;
        }
    }

    private void AutoAllocateStack(List<AssemblyMessage> messages) {
        List<Instruction> tmp = GetInstructions();
        int max = 0;
        int delta = 0;

        foreach (var instr in tmp) {
            // Sums deltas in list order without following branches. If GetStackDelta gives +1, +1
            // and -2 for GETSTATIC, LDC and the print call, the running depth is 1, 2, 0, so the
            // maximum is 2.
            delta += instr.GetStackDelta(this);
            if (delta > max) {
              max = delta;
            }
        }
        if (max > StackSize) {
            if (StackSize > 0 && messages != null) {
                messages.Add(new AssemblyMessage(".limit stack " + StackSize.ToString() + " is too low; the computed minimum is " + max.ToString() + ". The computed value will be used.", AssemblyMessageSeverity.Warning));
            }
            StackSize = max;
        }
    }

    private void AutoAllocateStackMapTableEntries(MethodModel methodModel) {
      if (stackMapFrameUtility == null) {
        stackMapFrameUtility = new StackMapFrameAnalyzer(methodModel);
      }
      stackMapFrameUtility.ControlFlowAnalysisAndUpdate();
    }

    /// <summary>
    /// Unknown keys are ignored; .stack and .locals need exactly one value, and int.Parse throws on
    /// a non-numeric token.
    /// </summary>
    private void ProcessDirective(string[] tokens) {
        string key = tokens[0];
        var ehm = (ExceptionHandlerModel)null;
        if (key.Equals(".exception_handler")) {
            ehm = new ExceptionHandlerModel(tokens);
            AddExceptionHandler(ehm);
        }
        if (key.Equals(".stack") && tokens.Length == 2) {
            StackSize = int.Parse(tokens[1]);
        }
        if (key.Equals(".locals") && tokens.Length == 2) {
            LocalAllocation = int.Parse(tokens[1]);
        }
    }

    private Instruction Get(int index)
    {
        return instructions[index];
    }

    private Instruction Get(string label)
    {
        Instruction temp;
        // An empty map is taken to mean it was never filled, so it is rebuilt from the
        // instructions before lookup; an unknown label yields null.
        if (labelMap.Count == 0) {
            foreach (var one in instructions) {
                Update(one);
            }
        }
        labelMap.TryGetValue(label, out temp);
        return temp;
    }

    private Instruction Set(int index, Instruction one)
    {
        Instruction temp = Get(index);
        if (temp.Labels != null)
        {
            // Copies the replaced instruction's labels onto the new one, so jumps that named the
            // old instruction resolve to its replacement.
            foreach(var singleLabel in temp.Labels) {
                if (one.Labels != null)
                    one.Labels.Add(singleLabel);
                labelMap[singleLabel] = one;
            }
        }
        Instruction previous = instructions[index];
        instructions[index] = one;
        return previous;
    }
}
