/*
 * Builds, saves and loads a table that gives, for each JVM opcode, its effect on a frame's operand
 * stack and locals. GenSpec fills an InstructionFrameSpecLookup with one InstructionFrameSpec per
 * listed opcode. Each spec's ordered SpecUnits hold pops, pushes of a typed GenericStackEntry,
 * local stores, duplications, "no change", or a deferral to the instruction's operand. A long or
 * double is modelled as two slots: its type entry followed by TopInstance. The static constructor
 * builds one XmlSerializer, which both SaveInstructionSpecs and LoadInstructionSpecs use, so a
 * table from GenSpec can be written to XML and read back.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.IO;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass
{
    /// <summary>
    /// Holds no per-instance state, and its only field is the serializer. GenSpec creates a new
    /// lookup, new specs and new units on every call. Adding, removing or replacing specs in a
    /// returned lookup therefore does not change what a later call to GenSpec produces.
    /// </summary>
    public static class InstructionSpecDefinition
    {
        /// <summary>
        /// Assigned once, in the static constructor, for the InstructionFrameSpecLookup type, and
        /// never reassigned in this class. Saving and loading therefore go through the same XML
        /// mapping, which is what lets a file written by SaveInstructionSpecs be read by
        /// LoadInstructionSpecs.
        /// </summary>
        private static XmlSerializer serializer;
        /// <summary>
        /// The runtime runs this before the first use of any member of the class, so the serializer
        /// exists before either file method can run. If building it throws, the class fails to
        /// initialize. Every later use of the class, GenSpec included, then throws
        /// TypeInitializationException.
        /// </summary>
        static InstructionSpecDefinition()
        {
            // Building an XmlSerializer means inspecting the public shape of the root type and
            // every type it reaches, which can be slow. Doing it once here keeps each call to the
            // file methods down to a plain Serialize or Deserialize.
            XmlSerializerFactory factory = new XmlSerializerFactory();
            // Only InstructionFrameSpecLookup is given as the root type, so Serialize expects that
            // type and Deserialize produces it. By default, the element names follow the public
            // members of the lookup and of the spec and unit types reachable from it.
            serializer = factory.CreateSerializer(typeof(InstructionFrameSpecLookup));
        }

        /// <summary>
        /// Builds the table in code, reading no file. It runs as a fixed series of blocks that
        /// follow the JVM's opcode numbering from NOP to IMPDEP2. Each block creates a spec, sets
        /// its OpcodeValue, and appends units in the order they should be applied. It then stores
        /// the spec in the lookup under that opcode. The result is the table that
        /// SaveInstructionSpecs can write out.
        /// </summary>
        public static InstructionFrameSpecLookup GenSpec()
        {
            // Collects every spec built below, keyed by OpcodeValue through the lookup's indexer,
            // and is returned at the end.
            InstructionFrameSpecLookup f = new InstructionFrameSpecLookup();

            // i and u are scratch references reused by every block. Each block starts with new
            // InstructionFrameSpec, and each unit with new InstructionFrameSpecUnit. As a result,
            // no two specs share a spec or unit object, and a later change to one unit affects
            // only the opcode whose list holds it.
            InstructionFrameSpec i = null;
            // u is given a new object before every SpecUnits.Add. Adding one object twice would
            // put the same reference at two positions in the list, so a change through one
            // position would show at the other. Pushing LongInstance and TopInstance relies on two
            // distinct units.
            InstructionFrameSpecUnit u = null;

            #region 0x00
            // NOP changes neither stack nor locals. It is still given one unit, Same, rather than
            // an empty SpecUnits list, so the spec carries an explicit action.
            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.NOP;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            // Stores the spec under its own OpcodeValue, so the key and the spec's field agree. In
            // every block this is the last step, after all units have been added to SpecUnits.
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pushes a single slot holding GenericStackEntry.NullInstance, a type of its own
            // rather than ObjectInstance, so a stack of depth d becomes d + 1.
            i.OpcodeValue = OpcodeValues.ACONST_NULL;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.NullInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Only the pushed type is recorded, never the constant's value. ICONST_M1 through
            // ICONST_5 therefore have identical specs: one IntegerInstance slot each, taking depth
            // 0 to 1.
            i.OpcodeValue = OpcodeValues.ICONST_M1;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ICONST_0;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ICONST_1;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ICONST_2;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ICONST_3;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ICONST_4;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ICONST_5;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // A long takes two stack slots, so LongInstance is pushed and then TopInstance. With
            // the units applied in list order, Top ends uppermost. A stack of depth 3 grows to 5,
            // with the long at index 3 and Top at index 4.
            i.OpcodeValue = OpcodeValues.LCONST_0;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            // Top is a separate unit. Without it the long would count as one slot, and the two
            // pops in LSTORE, L2I or LRETURN would remove one entry more than this push added.
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.LCONST_1;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // A float takes one slot, unlike long and double. FCONST_0 through FCONST_2 each push
            // a single FloatInstance with no Top after it, so depth rises by one.
            i.OpcodeValue = OpcodeValues.FCONST_0;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.FloatInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.FCONST_1;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.FloatInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.FCONST_2;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.FloatInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Same two-slot shape as LCONST_0, with DoubleInstance in the lower slot. DCONST_0 and
            // DCONST_1 are identical here because constant values are not part of a spec.
            i.OpcodeValue = OpcodeValues.DCONST_0;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.DoubleInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.DCONST_1;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.DoubleInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The JVM sign-extends the operand byte to an int, so the push is a fixed
            // IntegerInstance and the operand does not change the frame. SIPUSH below has the same
            // spec for its two-byte operand.
            i.OpcodeValue = OpcodeValues.BIPUSH;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.SIPUSH;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The pushed type depends on the constant-pool entry the operand names: an int, a
            // float, a String, a Class or another loadable constant. No single push can be listed,
            // so the unit is ArgumentDependent.
            i.OpcodeValue = OpcodeValues.LDC;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Same effect as LDC. Only the constant-pool index is two bytes wide, so the push is
            // again left to the operand.
            i.OpcodeValue = OpcodeValues.LDC_W;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Loads a long or double constant, which would take two slots. The spec does not say
            // whether the entry is Long or Double, so that choice, and the Top paired with it, is
            // left to the handling of ArgumentDependent units.
            i.OpcodeValue = OpcodeValues.LDC2_W;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The local index is an operand, but an int local always loads as an int. The push is
            // therefore fixed at IntegerInstance, unlike ALOAD, whose pushed type depends on the
            // slot.
            i.OpcodeValue = OpcodeValues.ILOAD;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Loads a long from a pair of locals and pushes it as LongInstance then TopInstance,
            // raising depth by two: 1 becomes 3.
            i.OpcodeValue = OpcodeValues.LLOAD;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // A single-slot float push. FLOAD_0 through FLOAD_3 below repeat it, with the local
            // index built into the opcode.
            i.OpcodeValue = OpcodeValues.FLOAD;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.FloatInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Mirrors LLOAD with DoubleInstance in the lower slot: an empty stack becomes [Double,
            // Top].
            i.OpcodeValue = OpcodeValues.DLOAD;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.DoubleInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            // A reference local loads as the type the local holds, so the push depends on the slot.
            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ALOAD;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The _0 to _3 forms carry the local index in the opcode itself. Because a spec
            // records only types and slot counts, ILOAD_0 through ILOAD_3 are copies of ILOAD's
            // single IntegerInstance push.
            i.OpcodeValue = OpcodeValues.ILOAD_0;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ILOAD_1;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ILOAD_2;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ILOAD_3;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Copies LLOAD's two pushes. Which locals are read is not part of a spec, only what
            // ends up on the stack, so the four fixed-index long loads match LLOAD.
            i.OpcodeValue = OpcodeValues.LLOAD_0;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.LLOAD_1;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.LLOAD_2;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.LLOAD_3;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The fixed-index float loads repeat FLOAD: one FloatInstance slot each.
            i.OpcodeValue = OpcodeValues.FLOAD_0;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.FloatInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.FLOAD_1;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.FloatInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.FLOAD_2;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.FloatInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.FLOAD_3;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.FloatInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // As with LLOAD_0, the two pushes match DLOAD. The four blocks for indices 0 to 3 are
            // identical.
            i.OpcodeValue = OpcodeValues.DLOAD_0;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.DoubleInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.DLOAD_1;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.DoubleInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.DLOAD_2;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.DoubleInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.DLOAD_3;
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.DoubleInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            // ALOAD_0 to ALOAD_3 match ALOAD.
            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ALOAD_0;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ALOAD_1;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ALOAD_2;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ALOAD_3;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pops two single-slot entries, first the index and then the array reference, and
            // pushes the int element, so depth d becomes d - 1. Neither pop sets a DataUnit, so
            // the spec does not state the type each pop expects.
            i.OpcodeValue = OpcodeValues.IALOAD;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pops the index and array reference, then pushes a two-slot long, so depth is
            // unchanged: [arrayref, index] becomes [Long, Top].
            i.OpcodeValue = OpcodeValues.LALOAD;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The float array load has IALOAD's shape: two pops, then one FloatInstance push.
            i.OpcodeValue = OpcodeValues.FALOAD;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.FloatInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Like LALOAD with DoubleInstance: two pops and two pushes, leaving depth as it was.
            i.OpcodeValue = OpcodeValues.DALOAD;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.DoubleInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            // An element of a reference array is pushed as the array's component type, so the push
            // depends on the array on the stack.
            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.AALOAD;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Byte and boolean elements are widened to int on the JVM stack, so BALOAD pushes
            // IntegerInstance. CALOAD and SALOAD below do the same for char and short elements.
            i.OpcodeValue = OpcodeValues.BALOAD;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.CALOAD;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.SALOAD;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The pop comes before AddLocal, so the value leaves the stack before the local is
            // recorded. AddLocal carries IntegerInstance as the type the local receives. The
            // local's index comes from the operand and is not held in the spec.
            i.OpcodeValue = OpcodeValues.ISTORE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Two pops remove Top and then Long, the two slots a long occupies. A stack [x, Long,
            // Top] drops to [x], and AddLocal then records LongInstance as the local's type.
            i.OpcodeValue = OpcodeValues.LSTORE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.LongInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The float counterpart of ISTORE: one pop, then AddLocal with FloatInstance.
            i.OpcodeValue = OpcodeValues.FSTORE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.FloatInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Like LSTORE: two pops for the double's two slots, then AddLocal with DoubleInstance.
            i.OpcodeValue = OpcodeValues.DSTORE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.DoubleInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            // The stored local takes the type of the popped entry; the ObjectInstance unit only
            // marks the store as a reference.
            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ASTORE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.ObjectInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // ISTORE_0 through ISTORE_3 repeat ISTORE's pop and AddLocal unchanged, because the
            // spec holds no local index.
            i.OpcodeValue = OpcodeValues.ISTORE_0;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ISTORE_1;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ISTORE_2;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ISTORE_3;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Repeats LSTORE's two pops and its AddLocal of LongInstance. The blocks for indices 1
            // to 3 below are identical.
            i.OpcodeValue = OpcodeValues.LSTORE_0;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.LongInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.LSTORE_1;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.LongInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.LSTORE_2;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.LongInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.LSTORE_3;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.LongInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The fixed-index float stores repeat FSTORE: one pop, then AddLocal with
            // FloatInstance.
            i.OpcodeValue = OpcodeValues.FSTORE_0;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.FloatInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.FSTORE_1;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.FloatInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.FSTORE_2;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.FloatInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.FSTORE_3;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.FloatInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Repeats DSTORE's two pops and AddLocal of DoubleInstance for the fixed-index forms 0
            // to 3.
            i.OpcodeValue = OpcodeValues.DSTORE_0;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.DoubleInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.DSTORE_1;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.DoubleInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.DSTORE_2;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.DoubleInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.DSTORE_3;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.DoubleInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // ASTORE_0 through ASTORE_3 use the same pop and the same ObjectInstance AddLocal as
            // ASTORE above.
            i.OpcodeValue = OpcodeValues.ASTORE_0;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.ObjectInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ASTORE_1;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.ObjectInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ASTORE_2;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.ObjectInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ASTORE_3;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.ObjectInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Removes three single slots (the value, the index and the array reference) and pushes
            // nothing, so depth 5 becomes 2.
            i.OpcodeValue = OpcodeValues.IASTORE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Four pops, because the long value fills two slots in addition to the index and the
            // array reference. A stack of exactly [arrayref, index, Long, Top] ends empty.
            i.OpcodeValue = OpcodeValues.LASTORE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The float array store pops three single slots, like IASTORE.
            i.OpcodeValue = OpcodeValues.FASTORE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Same four-pop shape as LASTORE, for a double value with its Top.
            i.OpcodeValue = OpcodeValues.DASTORE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // A reference value is one slot, so AASTORE pops three entries, and its units cannot
            // be told apart from IASTORE's.
            i.OpcodeValue = OpcodeValues.AASTORE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // BASTORE, CASTORE and SASTORE take an int value on the stack, which the JVM narrows
            // when storing. All three therefore pop three single slots, like IASTORE.
            i.OpcodeValue = OpcodeValues.BASTORE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.CASTORE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.SASTORE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Removes one single-slot entry. The JVM does not allow POP on a long or double, since
            // that would split the pair, so no Top handling appears here.
            i.OpcodeValue = OpcodeValues.POP;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Two pops cover both JVM forms: two single-slot values, or one long or double stored
            // as its type entry plus Top. Either way, depth 4 becomes 2.
            i.OpcodeValue = OpcodeValues.POP2;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // One unit, because the copied entry's type is whatever is already on the stack and
            // cannot be fixed here. DUP turns [a] into [a, a].
            i.OpcodeValue = OpcodeValues.DUP;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Dup;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Copies the top entry beneath the second: [b, a] becomes [b... corrected form [a, b,
            // a], with a on top. The rearrangement belongs to whatever applies a DupX1 unit.
            i.OpcodeValue = OpcodeValues.DUP_X1;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.DupX1;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Copies the top entry beneath the third: [c, b, a] becomes [a, c, b, a]. Under the
            // two-slot model, c and b may be a long or double with its Top.
            i.OpcodeValue = OpcodeValues.DUP_X2;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.DupX2;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Copies the top two slots as a pair: [b, a] becomes [b, a, b, a]. When the pair is a
            // long or double with its Top, this duplicates the whole value.
            i.OpcodeValue = OpcodeValues.DUP2;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Dup2;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Places a copy of the top two slots beneath the third: [c, b, a] becomes [b, a, c, b,
            // a], so depth grows by two.
            i.OpcodeValue = OpcodeValues.DUP2_X1;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Dup2X1;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Places a copy of the top two slots beneath the fourth: [d, c, b, a] becomes [b, a,
            // d, c, b, a].
            i.OpcodeValue = OpcodeValues.DUP2_X2;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Dup2X2;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Exchanges the top two single-slot entries, [b, a] to [a, b], without changing depth.
            // The types involved come from the stack, so no DataUnit is set.
            i.OpcodeValue = OpcodeValues.SWAP;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Swap;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pops two int operands and pushes the int result: depth 2 goes to 0, then to 1. The
            // later int arithmetic blocks (ISUB, IMUL, IDIV, IREM) repeat this shape.
            i.OpcodeValue = OpcodeValues.IADD;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Two longs occupy four slots, so four pops precede the two-slot result. [Long, Top,
            // Long, Top] goes to empty and then to [Long, Top], a net change of minus two. LSUB,
            // LMUL, LDIV and LREM match this.
            i.OpcodeValue = OpcodeValues.LADD;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.LongInstance;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.TopInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The float forms pop two single slots and push one FloatInstance, the same counts as
            // IADD.
            i.OpcodeValue = OpcodeValues.FADD;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.FloatInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Mirrors LADD with DoubleInstance: four pops, then Double and Top, for a net change
            // of minus two.
            i.OpcodeValue = OpcodeValues.DADD;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.DoubleInstance;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.TopInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The JVM takes subtraction operands in a fixed order, but a spec only counts and
            // types slots, so ISUB's units are the same as IADD's.
            i.OpcodeValue = OpcodeValues.ISUB;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.LSUB;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.LongInstance;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.TopInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.FSUB;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.FloatInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.DSUB;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.DoubleInstance;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.TopInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IMUL;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.LMUL;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.LongInstance;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.TopInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.FMUL;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.FloatInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.DMUL;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.DoubleInstance;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.TopInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // A zero divisor makes the JVM throw instead of pushing. These units describe the
            // normal result only: two pops and an IntegerInstance push.
            i.OpcodeValue = OpcodeValues.IDIV;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.LDIV;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.LongInstance;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.TopInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.FDIV;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.FloatInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.DDIV;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.DoubleInstance;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.TopInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IREM;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.LREM;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.LongInstance;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.TopInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.FREM;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.FloatInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.DREM;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.DoubleInstance;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.TopInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Negation pops and pushes the same type, so the frame ends as it began. The spec uses
            // Same rather than a pop followed by a push.
            i.OpcodeValue = OpcodeValues.INEG;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Same also holds for the two-slot long: the Long and Top pair stays where it was.
            i.OpcodeValue = OpcodeValues.LNEG;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.FNEG;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.DNEG;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pops the int shift distance and the int value, then pushes an int, so depth 2
            // becomes 1.
            i.OpcodeValue = OpcodeValues.ISHL;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The shift distance is an int even for a long shift, so three pops, not four, precede
            // the two-slot push. [Long, Top, int] becomes [Long, Top]. LSHR and LUSHR below use
            // the same counts.
            i.OpcodeValue = OpcodeValues.LSHL;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ISHR;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.LSHR;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The unsigned int shift has the same counts as ISHL.
            i.OpcodeValue = OpcodeValues.IUSHR;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.LUSHR;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // IAND, IOR and IXOR pop two slots and push one int, the same as IADD.
            i.OpcodeValue = OpcodeValues.IAND;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Unlike the long shifts, both operands here are longs, so LAND, LOR and LXOR pop four
            // slots before the Long and Top push.
            i.OpcodeValue = OpcodeValues.LAND;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IOR;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.LOR;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IXOR;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.LXOR;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // IINC adds a constant to an int local without using the stack, so there is no pop.
            // The AddLocal unit records IntegerInstance for the local named by the operand.
            i.OpcodeValue = OpcodeValues.IINC;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.AddLocal;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Widening changes the slot count: one int pop, then a Long and Top push, so depth 1
            // becomes 2.
            i.OpcodeValue = OpcodeValues.I2L;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Both types take one slot, so this only replaces the type of the top entry.
            i.OpcodeValue = OpcodeValues.I2F;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.FloatInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Like I2L with DoubleInstance: one pop, two pushes.
            i.OpcodeValue = OpcodeValues.I2D;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.DoubleInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Narrowing from two slots to one: the pops remove Top and Long, and the push adds
            // IntegerInstance, so depth 2 becomes 1.
            i.OpcodeValue = OpcodeValues.L2I;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Two pops for the long, then a single FloatInstance push.
            i.OpcodeValue = OpcodeValues.L2F;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.FloatInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Both sides are two slots wide. The Long and Top pair is replaced by Double and Top,
            // leaving depth unchanged.
            i.OpcodeValue = OpcodeValues.L2D;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.DoubleInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Both sides are single slots: one pop, one IntegerInstance push.
            i.OpcodeValue = OpcodeValues.F2I;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // One pop for the float, then two pushes for the long.
            i.OpcodeValue = OpcodeValues.F2L;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // One pop, then Double and Top, so depth rises by one.
            i.OpcodeValue = OpcodeValues.F2D;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.DoubleInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Two pops for the double, then one IntegerInstance push.
            i.OpcodeValue = OpcodeValues.D2I;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The double pair is replaced by a long pair, with depth unchanged.
            i.OpcodeValue = OpcodeValues.D2L;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.LongInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.TopInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Two pops, one FloatInstance push.
            i.OpcodeValue = OpcodeValues.D2F;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.FloatInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // I2B, I2C and I2S narrow the value, but the JVM keeps the result as an int on the
            // stack. Each spec pops one slot and pushes IntegerInstance.
            i.OpcodeValue = OpcodeValues.I2B;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.I2C;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.I2S;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.DataUnit = GenericStackEntry.IntegerInstance;
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Compares two longs (four slots) and pushes an int result (-1, 0 or 1 in the JVM), so
            // depth 4 becomes 1.
            i.OpcodeValue = OpcodeValues.LCMP;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // FCMPL and FCMPG differ only in the result when either operand is NaN, which a spec
            // does not model. Both pop two slots and push one int.
            i.OpcodeValue = OpcodeValues.FCMPL;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.FCMPG;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The double compares pop four slots, like LCMP, and push one int.
            i.OpcodeValue = OpcodeValues.DCMPL;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.DCMPG;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // A conditional branch records only the pop of the tested int. Where control goes is
            // not part of a spec. IFEQ through IFLE each pop one slot.
            i.OpcodeValue = OpcodeValues.IFEQ;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IFNE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IFLT;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IFGE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IFGT;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IFLE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Compares two ints, so two pops and no push. The six IF_ICMP blocks share this shape.
            i.OpcodeValue = OpcodeValues.IF_ICMPEQ;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IF_ICMPNE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IF_ICMPLT;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IF_ICMPGE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IF_ICMPGT;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IF_ICMPLE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // A reference comparison pops two reference slots, the same count as the int
            // comparisons.
            i.OpcodeValue = OpcodeValues.IF_ACMPEQ;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IF_ACMPNE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // An unconditional jump changes neither stack nor locals, hence Same. GOTO_W below
            // differs only in the width of its offset.
            i.OpcodeValue = OpcodeValues.GOTO;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.JSR;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // RET reads a return address from a local and jumps, leaving the stack untouched, so
            // the unit is Same.
            i.OpcodeValue = OpcodeValues.RET;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pops the int key that selects the branch. The jump table in the operand bytes does
            // not otherwise affect the frame.
            i.OpcodeValue = OpcodeValues.TABLESWITCH;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pops the int key like TABLESWITCH. The match and offset pairs in the operand do not
            // affect the frame.
            i.OpcodeValue = OpcodeValues.LOOKUPSWITCH;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pops the single-slot int return value. The frame ends here, so nothing is pushed.
            i.OpcodeValue = OpcodeValues.IRETURN;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Two pops take the long return value's two slots. DRETURN below has the same shape.
            i.OpcodeValue = OpcodeValues.LRETURN;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.FRETURN;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.DRETURN;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // One pop for the reference being returned.
            i.OpcodeValue = OpcodeValues.ARETURN;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // A void return has no value to pop, so the spec is Same.
            i.OpcodeValue = OpcodeValues.RETURN;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // The field descriptor, reached through the operand's constant-pool index, decides
            // both the pushed type and whether it takes one or two slots. No fixed units can be
            // given.
            i.OpcodeValue = OpcodeValues.GETSTATIC;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Whether one or two slots are popped depends on the field type named by the operand.
            i.OpcodeValue = OpcodeValues.PUTSTATIC;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pops the object reference and pushes the field's value. Both the value's type and
            // its slot count come from the operand's field descriptor.
            i.OpcodeValue = OpcodeValues.GETFIELD;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pops the value, whose width depends on the field, and then the object reference, so
            // the pop count varies with the operand.
            i.OpcodeValue = OpcodeValues.PUTFIELD;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pops the receiver and the arguments listed in the method descriptor, then pushes the
            // return value if there is one. Counts and types come from the descriptor the operand
            // names.
            i.OpcodeValue = OpcodeValues.INVOKEVIRTUAL;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Same shape as INVOKEVIRTUAL. When it calls a constructor, the JVM treats the
            // reference created by NEW as initialized afterwards, which is a further way the
            // effect depends on the operand.
            i.OpcodeValue = OpcodeValues.INVOKESPECIAL;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Like INVOKEVIRTUAL, but with no receiver to pop: only the descriptor's arguments,
            // then any return value.
            i.OpcodeValue = OpcodeValues.INVOKESTATIC;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pops a receiver and the descriptor's arguments. Its extra count operand does not
            // change what is popped or pushed.
            i.OpcodeValue = OpcodeValues.INVOKEINTERFACE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // No receiver. The arguments and result come from the call site's descriptor named by
            // the operand.
            i.OpcodeValue = OpcodeValues.INVOKEDYNAMIC;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pushes one reference to an object of the class the operand names, so the pushed type
            // needs the operand.
            i.OpcodeValue = OpcodeValues.NEW;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            // This pops the int length and pushes the new array of the element type given by the
            // operand.
            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.NEWARRAY;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            // This has the same shape as NEWARRAY, the component class being the operand.
            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ANEWARRAY;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pops one array reference and pushes its length as an int, leaving depth unchanged.
            i.OpcodeValue = OpcodeValues.ARRAYLENGTH;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.ATHROW;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            // The pop then push keeps depth unchanged. The checked reference comes back as the
            // target class from the operand.
            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.CHECKCAST;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pops the reference under test and pushes an int of 0 or 1. Unlike CHECKCAST, the
            // class operand does not affect the pushed type, so the units are fixed.
            i.OpcodeValue = OpcodeValues.INSTANCEOF;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPush;
            u.DataUnit = GenericStackEntry.IntegerInstance;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // MONITORENTER and MONITOREXIT each pop the object reference whose monitor is entered
            // or exited, and push nothing.
            i.OpcodeValue = OpcodeValues.MONITORENTER;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.MONITOREXIT;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.WIDE;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // Pops as many int counts as the dimension operand gives, then pushes one array
            // reference of the operand's class. Both the pop count and the pushed type therefore
            // depend on the operand.
            i.OpcodeValue = OpcodeValues.MULTIANEWARRAY;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.ArgumentDependent;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // IFNULL and IFNONNULL pop the tested reference and push nothing, like the
            // single-operand int branches.
            i.OpcodeValue = OpcodeValues.IFNULL;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IFNONNULL;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.StackPop;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.GOTO_W;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.JSR_W;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // BREAKPOINT and the numbered opcodes that follow are all given Same, so the lookup
            // holds an entry with no stack or local effect for them.
            i.OpcodeValue = OpcodeValues.BREAKPOINT;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // OPCODE_203 through OPCODE_253 are not assigned to any instruction in the JVM
            // instruction set. Each receives the same single Same unit.
            i.OpcodeValue = OpcodeValues.OPCODE_203;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_204;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_205;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_206;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_207;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_208;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_209;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_210;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_211;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_212;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_213;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_214;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_215;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_216;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_217;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_218;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_219;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_220;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_221;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_222;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_223;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_224;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_225;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_226;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_227;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_228;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_229;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_230;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_231;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_232;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_233;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_234;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_235;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_236;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_237;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_238;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_239;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_240;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_241;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_242;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_243;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_244;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_245;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_246;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_247;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_248;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_249;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_250;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_251;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_252;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.OPCODE_253;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            // IMPDEP1 and IMPDEP2 are reserved in the JVM for implementation use. They also map to
            // Same, ending the sequence that began at NOP.
            i.OpcodeValue = OpcodeValues.IMPDEP1;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;

            i = new InstructionFrameSpec();
            i.OpcodeValue = OpcodeValues.IMPDEP2;
            u = new InstructionFrameSpecUnit();
            u.Action = InstructionFrameSpecUnitAction.Same;
            i.SpecUnits.Add(u);
            f[i.OpcodeValue] = i;
            #endregion

            // Returns the filled lookup. Nothing else holds a reference to it, so the caller can
            // change it or pass it to SaveInstructionSpecs.
            return f;
        }

        /// <summary>
        /// Writes spec to filepath as XML using the shared serializer. FileMode.Create makes a new
        /// file or truncates an existing one, so any earlier table at that path is replaced. A
        /// missing directory or denied access throws before anything is written.
        /// </summary>
        public static void SaveInstructionSpecs(string filepath, InstructionFrameSpecLookup spec)
        {
            // The using block disposes the stream on normal exit and on exception, releasing the
            // file handle. If Serialize throws partway, the file has already been truncated and
            // keeps only what was written before the failure.
            using (Stream fs = new FileStream(filepath, FileMode.Create))
            {
                // Writes the whole lookup in one call, in the XML shape fixed by the serializer
                // from the static constructor. That is the same shape LoadInstructionSpecs reads.
                serializer.Serialize(fs, spec);
            }
        }

        /// <summary>
        /// Reads a lookup back from XML using the same serializer SaveInstructionSpecs writes with,
        /// so a file produced there can be loaded here.
        /// </summary>
        public static InstructionFrameSpecLookup LoadInstructionSpecs(string filepath)
        {
            // Stays null if the deserialized object is not an InstructionFrameSpecLookup, and null
            // is then what the method returns.
            InstructionFrameSpecLookup result = null;
            // This FileStream constructor opens with read access and lets others only read. The
            // file must therefore be readable, and not held open for writing elsewhere. Otherwise
            // it throws, as it does with FileNotFoundException when the file is absent.
            using (Stream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
                // Deserialize throws InvalidOperationException for malformed XML. The as cast
                // turns an object of another type into null instead of throwing
                // InvalidCastException, so callers should allow for a null result.
                result = serializer.Deserialize(fs) as InstructionFrameSpecLookup;
            }
            // Returned after the stream has been disposed, so the lookup does not keep the file
            // open.
            return result;
        }
    }
}
