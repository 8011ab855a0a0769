namespace RENSAREN.VALMELOR.LookingGlass
{
    /// <summary>
    /// Operand of one emitted instruction. Which properties matter depends on the opcode and on
    /// whether the argument is a template placeholder.
    /// </summary>
    public interface IEmissionArgument
    {
        bool Class { get; }
        string FieldDescriptorPart { get; set; }
        string ClassName { get; set; }
        string MethodNamePart { get; set; }        

        string FieldNamePart { get; set; }

        /// <summary>
        /// Read-only, so it is presumably derived from other parts.
        /// </summary>
        string MethodDescriptorPart { get; }

        /// <summary>
        /// Key for lookupswitch or tableswitch entries.
        /// </summary>
        int KeyValue { get; set; }

        object ConstantValue { get; set; }

        int IntegerValue { get; set; }

        int VariableNumber { get; set; }

        string LabelValue { get; set; }
        
        /// <summary>
        /// Used together with DynamicName and DynamicDescriptor for invokedynamic and method handle
        /// operands.
        /// </summary>
        MethodHandleKind MethodHandleKind { get; set; }
        string DynamicName { get; set; }
        string DynamicDescriptor { get; set; }

        int TemplatePosition { get; set; } // value must match ArgumentPosition key of a template
        bool IsTemplate { get; }
        
        bool Variable { get; set; }
        string VariableNamePart { get; set; }
        
        int VariableScope { get; set; } // value is the key in an InstructionRepresentation SymbolTable
        
        // An argument can be a "Variable" argument and still be a Constant. It still has a name, but we
        // should know that the variable descriptor is a constant.
        BaseDescriptor VariableDescriptor { get; set; }

        VariableSignature VariableSignature { get; set; }
    }






}
