using System.Collections.Generic;
using System.Linq;
using RENSAREN.VALMELOR.LookingGlass.Foundation;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public static class ValidationManager
    {
        /// <summary>
        /// Validates the specified method addition operation by determining functional duplicates.
        /// If one is to be found, an exception would be thrown, otherwise the method proceeds with
        /// no code path.
        /// </summary>
        /// <param name="cm">The class with the target method addition operation.</param>
        /// <param name="mm">The proposed method to be added to the class.</param>
        /// <exception cref="DuplicateMethodSignatureException">When a method is in the class with a matching runtime signature.</exception>
        public static void ValidateAddMethod(ClassModel cm, MethodModel mm)
        {
            // With validation turned off in Configuration, any method is accepted, even a
            // duplicate.
            if (!Configuration.Validate)
                return;
            // Uses the method models' own duplicate test rather than plain name equality.
            bool hasDuplicateMethodSignature =
                cm.Methods.Any(m => m.FunctionalDupSignatureEquals(mm));
            if (hasDuplicateMethodSignature)
                throw new DuplicateMethodSignatureException("A method with the definition '" + mm.SourceView + "' already exists in the class model. The proposed AddMethod operation would add a duplicate method signature.");
        }

        /// <summary>
        /// Validates the specified field addition operation by determining whether a field
        /// of the same name already exists in the class. If so, an exception is thrown. Otherwise,
        /// this method may be called and no exception will be thrown.
        /// </summary>
        /// <param name="cm">The class with the target field addition operation.</param>
        /// <param name="fm">The proposed field to be added to the class.</param>
        /// <exception cref="DuplicateFieldNameException">When a field with the same name is in the class.</exception>
        public static void ValidateAddField(ClassModel cm, FieldModel fm)
        {
            // With validation turned off in Configuration, every field is accepted.
            if (!Configuration.Validate)
                return;
            // Only the name is compared, so two fields with different types and the same name
            // still count as duplicates.
            bool hasDuplicateFieldName =
                cm.Fields.Any(f => f.Name == fm.Name);
            if (hasDuplicateFieldName)
                throw new DuplicateFieldNameException("A field with the name '" + fm.Name + "' already exists in the class model. The proposed AddField operation would add a duplicate field name.");
        }

        /// <summary>
        /// Validates the specified method and its code according to constraints of the Java Virtual Machine:
        /// the ACC_STRICT flag is rejected for class major versions above 60, and the JSR, RET and JSR_W
        /// instructions are rejected for class major versions of 51 and later.
        /// </summary>
        /// <param name="cm">The class holding the method.</param>
        /// <param name="method">The method to validate.</param>
        public static void ValidateMethodCodeRules(ClassModel cm, MethodModel method)
        {
            // With validation turned off in Configuration, the code rules are not checked.
            if (!Configuration.Validate)
                return;
            // Version numbers are compared as decimal; the version text in the message is printed
            // in hex, e.g. 61 prints as 003D.
            if (method != null && method.Strict && cm.MajorVersion > 60)
            {
                throw new ClassFileVerificationException("The method '" + method.Name + "' has the ACC_STRICT flag (0x0800) set, which is not permitted in Java SE 17 and later (class major version > 60). The class major version is " + cm.MajorVersion.ToString("X4") + ".");
            }
            // A method with no code block or no instructions passes this check.
            if (method != null && cm.MajorVersion >= 51)
            {
                CodeBlock codeBlock = method.Block;
                if (codeBlock != null)
                {
                    List<Instruction> instructions = codeBlock.GetInstructions();
                    if (instructions != null)
                    {
                        foreach (Instruction i in instructions)
                        {
                            if (i != null)
                            {
                                OpcodeValues value = i.OpcodeDetail.Value;
                                if (value == OpcodeValues.JSR || value == OpcodeValues.RET || value == OpcodeValues.JSR_W)
                                {
                                    throw new ClassFileVerificationException("The method '" + method.Name + "' contains the instruction '" + i.OpcodeDetail.Value.ToString() + "' which is not supported in Java 1.7 and later. The class major version is " + cm.MajorVersion.ToString("X4") + ".");
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
