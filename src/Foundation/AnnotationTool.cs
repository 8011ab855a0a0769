/*
 * Encodes and decodes annotation data for a PrimitiveBag: an entry is a type index, a pair count
 * and name/value pairs, and each value is a tag byte followed by data the tag selects. The output
 * and input methods mirror each other field for field and call each other recursively, since a
 * value may hold a nested entry ('@') or an array of values ('['). Reading appends to the lists of
 * the objects passed in.
 */
using RENSAREN.IO.DataBag;
using System;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
    /// <summary>
    /// A support class for running logic common to MethodAnnotations and AttributeAnnotations in
    /// the Looking Glass .NET API.
    ///
    /// Note: The end user will not use this code generally but will rather call the editor's
    /// annotation methods directly instead.
    /// </summary>
    internal class AnnotationTool
    {
        /// <summary>
        /// Writes the type index, then the pair count, then each pair in list order; the loop runs
        /// NumElementValues times, so Pairs must hold at least that many items.
        /// </summary>
        internal static void OutputAnnotationEntry(PrimitiveBag pb, BCEAnnotationEntry entry)
        {
            pb.PutUnsignedShort(entry.TypeIndex);
            pb.PutUnsignedShort(entry.NumElementValues);
            for (int i = 0; i < entry.NumElementValues; i++)
            {
                var pair = entry.Pairs[i];
                OutputValuePair(pb, pair);
            }
        }

        /// <summary>
        /// Takes the pair count from the stream, not from the entry, and appends each decoded pair,
        /// so any pairs already in entry.Pairs stay ahead of the new ones.
        /// </summary>
        internal static void InputAnnotationEntry(PrimitiveBag pb, BCEAnnotationEntry entry)
        {
            entry.TypeIndex = pb.GetUnsignedShort();
            var num_pairs = pb.GetUnsignedShort();
            for (int i = 0; i < num_pairs; i++)
            {
                var pair = new BCEAnnotationEntryElementValuePair();
                InputValuePair(pb, pair);
                entry.Pairs.Add(pair);
            }
        }

        private static void OutputValuePair(PrimitiveBag pb, BCEAnnotationEntryElementValuePair pair)
        {
            pb.PutUnsignedShort(pair.NameIndex);
            OutputAnnotationValue(pb, pair.Value);
        }

        private static void InputValuePair(PrimitiveBag pb, BCEAnnotationEntryElementValuePair pair)
        {
            // The name index comes before the value in the stream, so it is read first even though
            // it is assigned last.
            var name_index = pb.GetUnsignedShort();
            var av = new BCEAnnotationValue();
            InputAnnotationValue(pb, av);

            pair.Value = av;
            pair.NameIndex = name_index;
        }

        internal static void OutputAnnotationValue(PrimitiveBag pb, BCEAnnotationValue av)
        {
            // The tag is written as one byte, so only characters below 256 survive the round trip;
            // the input side casts the byte back to a char.
            pb.Put((byte)av.TagChar);
            switch (av.TagChar)
            {
                case 'B':
                case 'C':
                case 'D':
                case 'F':
                case 'I':
                case 'J':
                case 'S':
                case 'Z':
                case 's':
                    {
                        // The primitive tags and 's' carry just one constant pool index.
                        pb.PutUnsignedShort(av.ConstValueIndex);
                        break;
                    }
                case 'e':
                    {
                        // Enum values carry two indexes, type name first, and the read side
                        // expects the same order.
                        pb.PutUnsignedShort(av.TypeNameIndex);
                        pb.PutUnsignedShort(av.ConstValueIndex);
                        break;
                    }
                case '@':
                    {
                        OutputAnnotationEntry(pb, av.Annotation);
                        break;
                    }
                case '[':
                    {
                        // The element count is cast to ushort, then each element is written
                        // recursively, so nested arrays and annotations nest in the stream too.
                        pb.PutUnsignedShort((ushort)(av.AnnotationValueArray.Count));
                        foreach (var av_element in av.AnnotationValueArray)
                        {
                            OutputAnnotationValue(pb, av_element);
                        }
                        break;
                    }
                case 'c':
                    {
                        // The 'c' tag also keeps its single index in ConstValueIndex.
                        pb.PutUnsignedShort(av.ConstValueIndex);
                        break;
                    }
                default:
                    {
                        throw new NotSupportedException("Annotation value tag of '" + av.TagChar + "' is not supported.");
                    }
            }
        }

        internal static void InputAnnotationValue(PrimitiveBag pb, BCEAnnotationValue av)
        {
            byte tag = 0;

            // The tag byte is consumed before the switch, so an unsupported tag has already
            // advanced the bag by one byte when the exception is thrown.
            tag = pb.Get();
            av.TagChar = (char)tag;

            switch (av.TagChar)
            {
                case 'B':
                case 'C':
                case 'D':
                case 'F':
                case 'I':
                case 'J':
                case 'S':
                case 'Z':
                case 's':
                    {
                        av.ConstValueIndex = pb.GetUnsignedShort();
                        break;
                    }
                case 'e':
                    {
                        av.TypeNameIndex = pb.GetUnsignedShort();
                        av.ConstValueIndex = pb.GetUnsignedShort();
                        break;
                    }
                case '@':
                    {
                        // A new entry is created first because InputAnnotationEntry fills an
                        // existing object rather than returning one.
                        av.Annotation = new BCEAnnotationEntry();
                        InputAnnotationEntry(pb, av.Annotation);
                        break;
                    }
                case '[':
                    {
                        var num_values = pb.GetUnsignedShort();
                        for (int i = 0; i < num_values; i++)
                        {
                            var child = new BCEAnnotationValue();
                            InputAnnotationValue(pb, child);
                            av.AnnotationValueArray.Add(child);
                        }
                        break;
                    }
                case 'c':
                    {
                        av.ConstValueIndex = pb.GetUnsignedShort();
                        break;
                    }
                default:
                    {
                        throw new NotSupportedException("Annotation value tag of '" + av.TagChar + "' is not supported.");
                    }
            }
        }
    }
}
