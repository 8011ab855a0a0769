/*
 * Emits System.out.println of one value: the stream from GETSTATIC, a load chosen by the first
 * argument kind, then INVOKEVIRTUAL println(String). The marked load takes caller argument 0 when
 * AddArgumentsArray runs. An instance field throws, while a method or class kind emits no load.
 */
namespace RENSAREN.VALMELOR.LookingGlass;

using System;

public class PrintlnCodeTemplate : CodeTemplate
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
                    // Replaced by the variable argument, so ALOAD reads the model's Id slot rather
                    // than slot 0.
                    instr.AddSlotArgument(0);
                    instr.MarkArgTemplate(0, 0);
                    AddInstruction(instr);
                    break;
            }
        } else {
            // With no recorded kinds, the default LDC still emits and takes argument 0 if one is
            // supplied.
            instr = new Instruction(OpcodeValues.LDC);
            instr.AddConstantArgument(".NODATA.");
            instr.MarkArgTemplate(0, 0);
            AddInstruction(instr);
        }

        instr = new Instruction( OpcodeValues.INVOKEVIRTUAL);
        instr.AddMethodSpecArgument("java/io/PrintStream", "println", "(Ljava/lang/String;)V");
        AddInstruction(instr);
    }
}
