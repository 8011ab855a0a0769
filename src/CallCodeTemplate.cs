/*
 * Emits a single invoke chosen by the first argument kind: INVOKESTATIC for a static method,
 * INVOKEVIRTUAL for an instance method, and nothing for other kinds or when no kinds have been
 * recorded.
 */
namespace RENSAREN.VALMELOR.LookingGlass;

using System;

public class CallCodeTemplate : CodeTemplate
{
    protected override void PopulateConditionalInstructions()
    {
        Instruction instr = null;
        if (ArgumentTypes.Count > 0) {
            var one = ArgumentTypes[0];
            switch (one) {
                case TemplateArgumentTypes.ClassMethod:
                    instr = new Instruction(OpcodeValues.INVOKESTATIC);
                    instr.AddMethodSpecArgument("java/io/PrintStream", "print", "(Ljava/lang/String;)V");
                    // Marked through MarkArgTemplate(0, 0), so AddArgumentsArray can swap in the
                    // caller's method argument for the fixed print spec.
                    instr.MarkArgTemplate(0, 0);
                    AddInstruction(instr);
                    break;
                case TemplateArgumentTypes.InstanceMethod:
                    instr = new Instruction(OpcodeValues.INVOKEVIRTUAL);
                    instr.AddMethodSpecArgument("java/io/PrintStream", "print", "(Ljava/lang/String;)V");
                    instr.MarkArgTemplate(0, 0);
                    AddInstruction(instr);
                    break;
          }
      }

    }
}
