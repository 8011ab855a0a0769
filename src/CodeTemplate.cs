/*
 * Builds an instruction sequence whose template-marked arguments are replaced by arguments the
 * caller supplies. AddData turns raw objects into BasicArguments and records each object's kind in
 * ArgumentTypes. It then calls AddArgumentsArray, which runs CommitInstructions so a subclass's
 * PopulateConditionalInstructions can choose its instructions from those kinds before the
 * arguments are swapped in. Committing happens only once. If CodeBlock.AddTemplate commits first,
 * the subclass sees no recorded kinds.
 */
namespace RENSAREN.VALMELOR.LookingGlass;

using System;
using System.Collections.Generic;

public class CodeTemplate
{
    public List<Instruction> Instructions { get; set; }
    public string Extra { get; set; }
    private bool committed = false;

    /// <summary>
    /// Kinds accumulate across AddData calls while sentArguments is cleared, so a second call
    /// appends after the first call's kinds; subclasses read only index 0.
    /// </summary>
    private List<TemplateArgumentTypes> argumentTypes = new List<TemplateArgumentTypes>();
    public List<TemplateArgumentTypes> ArgumentTypes
    {
        get { return argumentTypes; }
        set { argumentTypes = value; }
    }
    private List<object> sentArguments = new List<object>();
    public List<object> SentArguments
    {
        get { return sentArguments; }
    }
    public string Label { get; set; }

    public CodeTemplate()
    {
        Instructions = new List<Instruction>();
    }

    /// <summary>
    /// Example: AddData(methodModel, classId) yields [method argument, class argument] with kinds
    /// [ClassMethod, Class]. The ClassId after a field or method is checked and then also becomes
    /// its own argument.
    /// </summary>
    public void AddData(params Object[] args)
    {
        var realArgs = new IEmissionArgument[args.Length];
        sentArguments.Clear();
        sentArguments.AddRange(args);

        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] is VariableModel)
            {
                VariableModel vm = args[i] as VariableModel;
                realArgs[i] = BasicArgument.ArgumentFrom(vm);
                argumentTypes.Add(TemplateArgumentTypes.Variable);
            }
            else if (args[i] is FieldModel)
            {
                if (i + 1 >= args.Length)
                    throw new InvalidOperationException("A field access also requires the class that contains the field. (ClassId instance as the next argument after the FieldModel)");
                FieldModel fm = args[i] as FieldModel;
                ClassId ci = args[i + 1] as ClassId;
                if (ci == null)
                    throw new InvalidOperationException("A field access also requires the class that contains the field. (ClassId instance as the next argument after the FieldModel)");
                realArgs[i] = new BasicArgument();
                realArgs[i].FieldDescriptorPart = fm.Descriptor;
                realArgs[i].FieldNamePart = fm.Name;
                realArgs[i].ClassName = ci.InternalClassName;
                if (fm.Static)
                    argumentTypes.Add(TemplateArgumentTypes.Static);
                else
                    argumentTypes.Add(TemplateArgumentTypes.Field);
            }
            else if (args[i] is MethodModel)
            {
                if (i + 1 >= args.Length)
                    throw new InvalidOperationException("A method access also requires the class that contains the method. (ClassId instance as the next argument after the MethodModel)");
                MethodModel mm = args[i] as MethodModel;
                ClassId ci = args[i + 1] as ClassId;
                if (ci == null)
                    throw new InvalidOperationException("A method access also requires the class that contains the method. (ClassId instance as the next argument after the MethodModel)");
                realArgs[i] = new BasicArgument();
                realArgs[i].MethodNamePart = mm.Name;
                ((BasicArgument)realArgs[i]).SetMethodDescriptor(mm.Descriptor);
                realArgs[i].ClassName = ci.InternalClassName;
                if (mm.Static)
                    argumentTypes.Add(TemplateArgumentTypes.ClassMethod);
                else
                    argumentTypes.Add(TemplateArgumentTypes.InstanceMethod);
            }
            else if (args[i] is ClassId)
            {
                ClassId ci = args[i] as ClassId;
                realArgs[i] = new BasicArgument();
                realArgs[i].ClassName = ci.InternalClassName;
                argumentTypes.Add(TemplateArgumentTypes.Class);
            } else {
                // Everything else, including null, becomes a constant and passes through the
                // ConstantValue setter.
                realArgs[i] = new BasicArgument();
                realArgs[i].ConstantValue = args[i];
                argumentTypes.Add(TemplateArgumentTypes.Constant);
            }
        }

        AddArgumentsArray(realArgs);
    }

    public void AddArguments(params IEmissionArgument[] args)
    {
        AddArgumentsArray(args);
    }

    public void AddInstruction(Instruction one)
    {
        Instructions.Add(one);
    }

    internal void CommitInstructions()
    {
        if (!committed) {
            PopulateConditionalInstructions();
            committed = true;
        }
    }

    protected virtual void AddArgumentsArray(IEmissionArgument[] args)
    {
        // Commit happens here, after AddData has recorded kinds, so the conditional instructions
        // exist before their arguments are swapped.
        CommitInstructions();
        foreach (var one in Instructions)
        {
            for (int i = 0; i < one.Arguments.Length; i++)
            {
                var argOne = one.Arguments[i];
                if (argOne != null && argOne.IsTemplate)
                {
                    int pos = argOne.TemplatePosition;
                    // Marked positions beyond the supplied arguments keep their original argument.
                    // Replacements have TemplatePosition -1, so a later call no longer replaces
                    // them.
                    if (pos < args.Length)
                    {
                        one.Arguments[i] = args[pos];
                    }
                }
            }
        }
    }


    /// <summary>
    /// The base adds nothing, so a plain CodeTemplate holds only what AddInstruction put in.
    /// </summary>
    protected virtual void PopulateConditionalInstructions()
    {
    }

}
