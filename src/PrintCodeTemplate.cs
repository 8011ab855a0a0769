/*
 * Emits System.out.print of one value: GETSTATIC of System.out, a load chosen by the first
 * argument kind, then INVOKEVIRTUAL print(String). Each marked load is replaced by caller argument
 * 0 through AddArgumentsArray. An instance field throws, and a method or class kind adds no load
 * at all.
 */
namespace RENSAREN.VALMELOR.LookingGlass;

using System;

public class PrintCodeTemplate : CodeTemplate
{
    protected override void PopulateConditionalInstructions()
    {
        Instruction instr = null;

        instr = new Instruction(OpcodeValues.GETSTATIC);
        instr.AddFieldSpecArgument("java/lang/System", "out", "Ljava/io/PrintStream;");
        AddInstruction(instr);

        if (ArgumentTypes.Count > 0) {
            var one = ArgumentTypes[0];
            switch (one) {
                case TemplateArgumentTypes.Constant:
                    instr = new Instruction(OpcodeValues.LDC);
                    instr.AddConstantArgument(".NODATA.");
                    instr.MarkArgTemplate(0, 0);
                    AddInstruction(instr);
                    break;
                case TemplateArgumentTypes.Field:
                    throw new InvalidOperationException("Instance field not currently supported by this example template.");
                case TemplateArgumentTypes.Static:
                    instr = new Instruction(OpcodeValues.GETSTATIC);
                    instr.AddFieldSpecArgument("NewClass", "strdat", "Ljava/lang/String;");
                    instr.MarkArgTemplate(0, 0);
                    AddInstruction(instr);
                    break;
                case TemplateArgumentTypes.Variable:
                    instr = new Instruction(OpcodeValues.ALOAD);
                    // The slot is replaced by the variable argument built by ArgumentFrom, so
                    // ALOAD uses the model's Id.
                    instr.AddSlotArgument(0);
                    instr.MarkArgTemplate(0, 0);
                    AddInstruction(instr);
                    break;
            }
        } else {
            // Taken when no kinds were recorded before commit, so an LDC is still emitted and the
            // caller's argument 0, if any, replaces it.
            instr = new Instruction(OpcodeValues.LDC);
            instr.AddConstantArgument(".NODATA.");
            instr.MarkArgTemplate(0, 0);
            AddInstruction(instr);
        }

        instr = new Instruction( OpcodeValues.INVOKEVIRTUAL);
        instr.AddMethodSpecArgument("java/io/PrintStream", "print", "(Ljava/lang/String;)V");
        AddInstruction(instr);
    }
}
