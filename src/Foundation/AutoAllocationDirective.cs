using System;
using System.Collections.Generic;
using System.Linq;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// If an AutoAllocationDirective is provided for any of the operands from Locals, Max Stack size,
    /// StackMaps then they can be automatically calculated by the engine. A higher-level programming language
    /// would be expected to provide the context and coerce outputs onto this structure.
    /// </summary>
    [Flags]
    public enum AutoAllocationDirective : byte
    {
        /// <summary>
        /// Flag values combine, for example Locals | StackSize = 0x03 asks the engine to compute
        /// max locals and max stack but not frames.
        /// </summary>
        None = 0x00,
        Locals = 0x01,
        StackSize = 0x02,
        StackMapFrame = 0x04
    }
}
