using System;
using System.Collections.Generic;
using RENSAREN.IO.DataBag;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation
{
	/// <summary>
	/// Represents the type annotation information found in the RuntimeVisibleTypeAnnotations and
	/// RuntimeInvisibleTypeAnnotations attributes located throughout the class file
	/// </summary>
	/// <remarks>
	/// Note that this annotation was added to Java 8 to make it possible to annotate local variables
	/// declared in methods in a way that the Annotation Processing Library can get access to the local variables
	/// and their annotations so that the local variable (including its formal parameters) can be transferred
	/// through layer after layer of tools and transformations.
	///
	/// Note that these annotations appear at different levels of a class file compared to the other annotations
	/// that feature the target elements as members (like AnnotationValue and so on). It should also be noted
	/// that the target info is not part of the data stored in (or modeled by) the ElementValue pairs as its
	/// custom format is appended to the data members of the annotation structure in classfile version 52.0 
	/// instead of being a member of an ElementValue structure in an Annotation entry where it doesn't belong.
	/// 
	/// Appears in the following XPath:
	///		field/typeannotation/entry
	///		method/typeannotation/entry[@visible='true']
	///		method/typeannotation/entry[@visible='false']
	///		class/typeannotation/entry[@visible='true']
	///		class/typeannotation/entry[@visible='false']
	///		method/local/typeannotation/entry[@visible='true']
	///		method/local/typeannotation/entry[@visible='false']
	///		method/instructions/ ... instruction ... /typeannotation/entry[@visible='true']
	///		method/instructions/ ... instruction ... /typeannotation/entry[@visible='false']
	/// </remarks>
	public class BCETypeAnnotationEntry : BCEAnnotationEntry
	{
		/// <summary>
		/// Writes the properties associated with the target info sections of the structure.
		/// </summary>
		/// <param name="pb"></param>
		public void OutputTargetInfo(PrimitiveBag pb)
		{
			pb.Put(TargetType);

			// Only these target types write extra target info here. The empty targets (field,
			// return, receiver) go straight from the type byte to the type path.
			switch (TargetType)
			{
				case 0x00:
				case 0x01:
					pb.Put(TypeParameterIndex);
					break;

                case 0x10:
					// The supertype and throws type indices are two bytes. All the other indices
					// written here are single bytes.
					pb.PutUnsignedShort(SupertypeIndex);
					break;

				case 0x11:
				case 0x12:
					pb.Put(TypeParameterIndex);
					pb.Put(BoundIndex);
					break;

				case 0x16:
					pb.Put(FormalParameterIndex);
					break;

				case 0x17:
					pb.PutUnsignedShort(ThrowsTypeIndex);
					break;

				case 0x40:
				case 0x41:
					pb.PutUnsignedShort((ushort)LocalVariableTargets.Count);
					foreach (ushort[] lv in LocalVariableTargets)
					{
						pb.PutUnsignedShort(lv[0]);
						pb.PutUnsignedShort(lv[1]);
						pb.PutUnsignedShort(lv[2]);
					}
					break;

				case 0x42:
				case 0x43:
				case 0x44:
				case 0x45:
				case 0x46:
					pb.PutUnsignedShort(Offset);
					break;

				case 0x47:
				case 0x48:
				case 0x49:
				case 0x4A:
				case 0x4B:
					pb.PutUnsignedShort(Offset);
					pb.Put(TypeArgumentIndex);
					break;
			}

			pb.Put((byte)typePath.Count);

			foreach (BCETypePathStep bcetp in typePath)
				bcetp.Output(pb);
		}

		/// <summary>
		/// Reads the properties associated with the target info sections of the structures.
		/// </summary>
		/// <param name="pb"></param>
		public void InputTargetInfo(PrimitiveBag pb)
		{
			int typepathcount = 0;

			// The read order must match OutputTargetInfo exactly: type byte, target info, then
			// path count and steps.
			TargetType = pb.Get();

			switch (TargetType)
			{
				case 0x00:
				case 0x01:
					TypeParameterIndex = pb.Get();
					break;

				case 0x10:
					SupertypeIndex = pb.GetUnsignedShort();
					break;

				case 0x11:
				case 0x12:
					TypeParameterIndex = pb.Get();
					BoundIndex = pb.Get();
					break;

				case 0x16:
					FormalParameterIndex = pb.Get();
					break;

				case 0x17:
					ThrowsTypeIndex = pb.GetUnsignedShort();
					break;

				case 0x40:
				case 0x41:
					LocalVariableTargets.Clear();
					for (int count = pb.GetUnsignedShort(); count > 0; count--)
					{
						LocalVariableTargets.Add(new ushort[] { pb.GetUnsignedShort(), pb.GetUnsignedShort(), pb.GetUnsignedShort() });
					}
					break;

				case 0x42:
				case 0x43:
				case 0x44:
				case 0x45:
				case 0x46:
					Offset = pb.GetUnsignedShort();
					break;

				case 0x47:
				case 0x48:
				case 0x49:
				case 0x4A:
				case 0x4B:
					Offset = pb.GetUnsignedShort();
					TypeArgumentIndex = pb.Get();
					break;
			}

			typepathcount = pb.Get();
			// The list is cleared first, so reading into a reused instance replaces the old path
			// instead of appending to it.
			typePath.Clear();

			for (int i = 0; i < typepathcount; i++)
			{
				BCETypePathStep bcetp = new();
				bcetp.Input(pb);
				typePath.Add(bcetp);
			}
		}

		public byte TargetType { get; set; } = 0;
		public byte TypeParameterIndex { get; set; } = 0;
		public byte BoundIndex { get; set; } = 0;
		public ushort SupertypeIndex { get; set; } = 0;
		public byte FormalParameterIndex { get; set; } = 0;
		public ushort ThrowsTypeIndex { get; set; } = 0;
		// Code targets: the catch target's exception table index or the instruction offset, the
		// type argument index, and the local variable target's (start pc, length, index) entries.
		public ushort Offset { get; set; } = 0;
		public byte TypeArgumentIndex { get; set; } = 0;
		public List<ushort[]> LocalVariableTargets { get; set; } = new();

		// Container for the type path steps
		private List<BCETypePathStep> typePath = new();
		/// <summary>
		/// A null assignment is replaced with an empty list, so the output loop never sees null.
		/// </summary>
		public List<BCETypePathStep> TypePath { get { return this.typePath; } set { this.typePath = value ?? new List<BCETypePathStep>(); } }
	}
}
