using System.Linq;
using System.IO;
using System.Collections.Generic;
using RENSAREN.VALMELOR.LookingGlass.Foundation;

namespace RENSAREN.VALMELOR.LookingGlass.ByteCodeEngine
{
    /// <summary>
    ///Project:RENSAREN.VALMELOR.LookingGlass
    ///Class:ClassDeconstructor
    ///
    ///    This class and associated classes were designed to create a class that is
    ///    similar to BCEL's JavaClass class. This class allows for the reading of class
    ///    file data into a single class.
    ///
    ///
    /// Modifications:
    /// --------------
    ///
    /// 02/19/2014 - Initial creation.
    /// 04/29/2020 - New Foundation Code
    ///</summary>
    ///

    public class ClassDeconstructor
    {

        /// <summary>
        /// Gets or sets the editor.
        /// </summary>
        /// <value>The editor.</value>
        public ClassEditor Editor { get; set; }

        /// <summary>
        /// Labels are this prefix plus a byte-code pc, e.g. orig_pc_42. Every place that builds or
        /// matches a label uses the same form, or references will not meet.
        /// </summary>
        internal const string LABEL_PREFIX = "orig_pc_";

        // the KeyValue of an argument naming an interface method (the InterfaceMethodref tag)
        internal const int INTERFACE_METHOD_KEY = 11;

        /// <summary>
        /// Initializes a new instance of the <see cref="LookingGlass.ByteCodeEngine.ClassDeconstructor"/> class.
        /// </summary>
        /// <param name="editor">An LG2J ClassEditor.</param>
        public ClassDeconstructor(ClassEditor editor)
        {
            // The editor is not checked here; a null editor first fails when ClassModel is read.
            Editor = editor;
            return;
        }

        /// <summary>
        /// Gets the class model.
        /// </summary>
        /// <value>The class model.</value>
        public ClassModel ClassModel
        {
            get
            {
                // Each read builds a new model and repeats all resolution against the editor, so
                // read it once and keep the result when it is needed more than once.
                ClassModel mc = new ClassModel();

                Editor.GenerateOpcodesOnInput = true;

                mc.ClassName = Editor.ClassName;
                mc.SuperClassName = Editor.SuperClassName;
                mc.Modifiers = Editor.Modifiers;

                // assigning a signature to the class model forces the super class to be
                // null - if there's no signature, the class model must have the class's
                // super class name identified.

                mc.Signature = Editor.Signature;

                // This must stay after the Signature assignment, which the note above says clears
                // the super class. A null signature puts the name back.
                if (Editor.Signature == null)
                {
                    mc.SuperClassName = Editor.SuperClassName;
                }

                mc.Emulation = Editor.Emulation;
                mc.MinorVersion = Editor.MinorVersion;
                mc.Deprecated = Editor.Deprecated;

                // deep copy? - might be same references that were passed in - but that's fine.

                mc.InterfaceList = Editor.Interfaces;

                mc.SourceFilename = Editor.SourceFilename;
                mc.SourceDebugExtension = Editor.SourceDebugExtension;

                // Annotations are implemented as lists - and should be always non-null

                mc.Annotations = L2MAnnotationEntryList(GenerateAnnotations(Editor, false));
                mc.TypeAnnotations = GenerateTypeAnnotations(Editor, null);

                mc.InnerClasses = DetermineInnerClasses();

                mc.EnclosingClassName = DetermineEnclosingClassName();
                mc.EnclosingMethod = DetermineEnclosingMethod();
                mc.NestHost = DetermineNestHost();
                // Every NestMembers attribute contributes. Names go from internal slash form to
                // dotted form, and the list is empty when there is no such attribute.
                mc.NestMembers = Editor.Attributes.OfType<NestMembersAttributeInfo>().SelectMany(n => n.GetClassIndexTable()).Select(i => Editor.GetClassConstantsValue(i).Replace('/', '.')).ToList();

                foreach (FieldEditor fieldent in Editor.Fields)
                {
                    FieldModel mf = GenerateFieldModel(fieldent);
                    mc.AddField(mf);
                }

                foreach (MethodEditor methodent in Editor.Methods)
                {
                    MethodModel mm = GenerateMethodModel(methodent);
                    mc.AddMethod(mm);
                    // FramesRead is filled only for methods whose code carries a stack map table,
                    // and only after the method has been added to the class model.
                    if (methodent.CodeAttribute?.Attributes.OfType<StackMapTableAttributeInfo>().Any() == true)
                        mm.FramesRead = mm.CodeFingerprint(mc.ClassName);
                }

                List<RecordComponentModel> recs = DetermineRecordComponents();

                // A Record attribute with no components leaves Record false, the same as having no
                // attribute at all.
                mc.Record = (recs.Count > 0);
                mc.RecordComponents = recs;

                var permsubclasses = DeterminePermittedSubclasses();

                foreach (string psc in permsubclasses)
                {
                    // Unlike the nest host and nest members, permitted subclass names stay in
                    // internal slash form.
                    mc.AddPermittedSubclass(psc);
                }

                mc.ModuleInfo = DetermineModuleInfo();

                return mc;
            }
        }

        // generate a field model - annotations too
        // field models only need field constants
        private FieldModel GenerateFieldModel(FieldEditor fe)
        {
            // Builds one field model from its editor. Only the ConstantValue, Deprecated and
            // annotation attributes are read.
            FieldModel fm = null;

            fm = new FieldModel();
            fm.Name = fe.Name;
            fm.Modifiers = fe.Modifiers;
            fm.Signature = fe.Signature;

            // figure out if there's a constant to add

            // important note about constants with field constants:
            // technially the JVM isn't supposed to like field constants
            // that don't have static modifiers applied, but the fact is
            // that as long as they're explicitly applied in the code,
            // they aren't an issue.  To make things simpler on the
            // reconstructor, we're going to store as much about the
            // constant as possible in the fieldconst object so any
            // values we might need or want to explicitly add to the
            // code including initialization code in the static
            // initializer blocks can be implemented independently.

            foreach (ConstantAttributeInfo cai in fe.Attributes.Where(i => i is ConstantAttributeInfo).Cast<ConstantAttributeInfo>())
            {
                FieldConst fc = null;
                // Every ConstantValue attribute is read, and a later recognised constant replaces
                // an earlier one. A root type not listed below leaves ConstantValue as it was.
                BCEConstantWrapper cw = Editor.GetConstantsValue(cai.ValueIndex);

                switch (cw.ValuesClass.RootType)
                {
                    case "int":
                        {
                            // These casts unbox, so cw.Value must hold exactly the boxed type the
                            // root type names, or an InvalidCastException follows. Only the int
                            // case sets StorageType here; the others keep what the constructor
                            // set.
                            fc = new FieldConst((int)cw.Value);
                            fc.StorageType = FieldConstantStorageType.Integer;
                            break;
                        }

                    case "float":
                        {
                            fc = new FieldConst((float)cw.Value);
                            break;
                        }

                    case "double":
                        {
                            fc = new FieldConst((double)cw.Value);
                            break;
                        }

                    case "long":
                        {
                            fc = new FieldConst((long)cw.Value);
                            break;
                        }

                    case "java.lang.String":
                        {
                            fc = new FieldConst((string)cw.Value);
                            break;
                        }
                }

                if (fc != null)
                {
                    fm.ConstantValue = fc;
                }
            }

            // now that the field constant is done - we can figure out the actual type
            // descriptor

            fm.Descriptor = fe.Descriptor;
            // Deprecated holds if either the editor flag is set or a Deprecated attribute is
            // present.
            fm.Deprecated = fe.Deprecated || (fe.FindAttribute("Deprecated") != null);

            fm.Annotations = L2MAnnotationEntryList(GenerateAnnotations(fe, false));
            fm.TypeAnnotations = GenerateTypeAnnotations(fe, null);

            return fm;
        }

        // routine to return an annotation list from an attribute holder object

        private List<BCEAnnotationEntry> GenerateAnnotations(AttributeHolder ah, bool paramonly)
        {
            // Visible entries are listed before invisible ones. The Visible flag is written onto
            // the entry objects as each attribute returns them.
            List<BCEAnnotationEntry> entrylist = new List<BCEAnnotationEntry>();

            if (paramonly == true)
            {
                // paramonly indicates that we only have param annotations and don't have
                // normal annotations - not that you can actually distinguish between the
                // two categories because they all have the same flags - confusing!!

                foreach (RuntimeVisibleParameterAnnotationsAttributeInfo rvai in ah.Attributes.Where(i => i is RuntimeVisibleParameterAnnotationsAttributeInfo).Cast<RuntimeVisibleParameterAnnotationsAttributeInfo>())
                {
                    foreach (BCEAnnotationEntry ae in rvai.Entries)
                    {
                        ae.Visible = true;
                        entrylist.Add(ae);
                    }
                }

                foreach (RuntimeInvisibleParameterAnnotationsAttributeInfo rvai in ah.Attributes.Where(i => i is RuntimeInvisibleParameterAnnotationsAttributeInfo).Cast<RuntimeInvisibleParameterAnnotationsAttributeInfo>())
                {
                    foreach (BCEAnnotationEntry ae in rvai.Entries)
                    {
                        ae.Visible = false;
                        entrylist.Add(ae);
                    }
                }

            }
            else
            {
                // do the normal annotation lists here

                foreach (RuntimeVisibleAnnotationsAttributeInfo rvai in ah.Attributes.Where(i => i is RuntimeVisibleAnnotationsAttributeInfo).Cast<RuntimeVisibleAnnotationsAttributeInfo>())
                {
                    foreach (BCEAnnotationEntry ae in rvai.Entries)
                    {
                        ae.Visible = true;
                        entrylist.Add(ae);
                    }
                }

                foreach (RuntimeInvisibleAnnotationsAttributeInfo rvai in ah.Attributes.Where(i => i is RuntimeInvisibleAnnotationsAttributeInfo).Cast<RuntimeInvisibleAnnotationsAttributeInfo>())
                {
                    foreach (BCEAnnotationEntry ae in rvai.Entries)
                    {
                        ae.Visible = false;
                        entrylist.Add(ae);
                    }
                }

            }

            // resolve each annotation entry  - which will likely have a subcollection of annotation values

            foreach (BCEAnnotationEntry ae in entrylist)
            {
                // Because only pairs with a blank name are touched, running this again over
                // entries already resolved leaves them unchanged.
                ResolveAnnotationEntry(ae);
            }

            return entrylist;
        }

        // type annotations of a class, field or method in the model's form, the reverse of the
        // builder's M2LTypeAnnotationEntry; a throws target names its exception as the hint

        private List<TypeAnnotationEntry> GenerateTypeAnnotations(AttributeHolder ah, List<string> throwns)
        {
            // Classes, fields and record components pass null for throwns. Only a method passes
            // its throws list, which a 0x17 target indexes by ThrowsTypeIndex.
            List<TypeAnnotationEntry> entrylist = new List<TypeAnnotationEntry>();

            foreach (BaseTypeAnnotationsAttributeInfo tai in ah.Attributes.Where(i => i is BaseTypeAnnotationsAttributeInfo).Cast<BaseTypeAnnotationsAttributeInfo>())
            {
                foreach (BCETypeAnnotationEntry te in tai.Entries)
                {
                    // Resolving must come before conversion, because L2MAnnotationEntry copies the
                    // type descriptor and pair values as they stand.
                    ResolveAnnotationEntry(te);
                    AnnotationEntry ae = L2MAnnotationEntry(te);
                    // TypeParameterIndex takes FormalParameterIndex for target 0x16, Offset for
                    // target 0x42, and TypeParameterIndex otherwise. Targets 0x43 and above name
                    // an instruction by its pc label. A local range of [10, 5, 2] becomes
                    // orig_pc_10 to orig_pc_15 with index 2.
                    TypeAnnotationEntry tae = new TypeAnnotationEntry
                    {
                        TypeDescriptor = ae.TypeDescriptor,
                        TypeIndex = ae.TypeIndex,
                        Pairs = ae.Pairs,
                        Visible = tai is RuntimeVisibleTypeAnnotationsAttributeInfo,
                        Target = (TypeUseTarget)te.TargetType,
                        TypeParameterIndex = (te.TargetType == 0x16) ? te.FormalParameterIndex : (te.TargetType == 0x42) ? te.Offset : te.TypeParameterIndex,
                        BoundIndex = te.BoundIndex,
                        SupertypeIndex = te.SupertypeIndex,
                        TargetReferenceHint = (te.TargetType == 0x17) ? throwns[te.ThrowsTypeIndex] : null,
                        InstructionLabel = (te.TargetType >= 0x43) ? LABEL_PREFIX + te.Offset : null,
                        TypeArgumentIndex = te.TypeArgumentIndex,
                        LocalRanges = te.LocalVariableTargets.Select(lv => new TypeAnnotationLocalRange { StartLabel = LABEL_PREFIX + lv[0], EndLabel = LABEL_PREFIX + (lv[0] + lv[1]), Index = lv[2] }).ToList()
                    };
                    // Type path steps are copied in their stored order.
                    foreach (BCETypePathStep step in te.TypePath)
                    {
                        tae.TypePath.Add(new TypePathStep { Kind = (TypePathKind)step.Kind, ArgumentIndex = step.ArgumentIndex });
                    }
                    entrylist.Add(tae);
                }
            }

            return entrylist;
        }

        // recursive resolution of annotation data

        private void ResolveAnnotationEntry(BCEAnnotationEntry ae)
        {
            string attname = null;
            ushort attindex;
            ushort typeindex;
            string typedesc;

            // convert type index to typedescriptor

            typeindex = ae.TypeIndex;
            typedesc = Editor.GetUtfConstantsValue(typeindex);
            ae.TypeDescriptor = typedesc;

            // convert element values to names

            if (ae.NumElementValues > 0)
            {
                foreach (BCEAnnotationEntryElementValuePair bp in ae.Pairs)
                {
                    // The blank-name check makes resolution run once per pair, and the value is
                    // resolved inside it. A pair that arrives already named keeps its name and
                    // value as they are.
                    if (string.IsNullOrWhiteSpace(bp.Name))
                    {
                        attindex = bp.NameIndex;
                        attname = Editor.GetUtfConstantsValue(attindex);
                        bp.Name = attname;
                        ResolveAnnotationValue(bp.Value);
                    }
                }
            }
        }

        private void ResolveAnnotationValue(BCEAnnotationValue av)
        {
            ushort valueindx = 0;
            PoolEntry pv = null;
            // Array and nested annotation values carry no pool index of their own, so they return
            // before the pool lookup.
            BCEAnnotationValueTag tagvalue = av.Tag;

            // first tag is array, which we don't need the pool entry for - hence the
            // shortcut exit for that case.

            if (tagvalue == BCEAnnotationValueTag.ArrayTag)
            {
                // for array tags, just recursively process the array
                // for annotations, we have to do the same even though
                // to us, they're annotation types

                foreach (BCEAnnotationValue bv in av.AnnotationValueArray)
                {
                    ResolveAnnotationValue(bv);
                }

                return;
            }

            if (tagvalue == BCEAnnotationValueTag.AnnotationTag)
            {
                ResolveAnnotationEntry(av.Annotation);

                return;
            }

            // basic conversions come out here

            valueindx = av.ConstValueIndex;
            // A pool entry of a type not listed below leaves av.Value unchanged.
            pv = Editor.GetConstant(valueindx);

            if (pv is IntegerPoolEntry)
            {
                // A char value is stored in the pool as an integer and is turned back into a char
                // only when the tag says char.
                if (tagvalue == BCEAnnotationValueTag.CharTag)
                {
                    IntegerPoolEntry ipe = pv as IntegerPoolEntry;
                    av.Value = ((char)ipe.Value);
                }
                else
                {
                    IntegerPoolEntry ipe = pv as IntegerPoolEntry;
                    av.Value = ipe.Value;
                }
            }
            else if (pv is LongPoolEntry)
            {
                LongPoolEntry ipe = pv as LongPoolEntry;
                av.Value = ipe.Value;
            }
            else if (pv is FloatPoolEntry)
            {
                FloatPoolEntry ipe = pv as FloatPoolEntry;
                av.Value = ipe.Value;
            }
            else if (pv is DoublePoolEntry)
            {
                DoublePoolEntry ipe = pv as DoublePoolEntry;
                av.Value = ipe.Value;
            }
            else if (pv is ClassPoolEntry)
            {
                ClassPoolEntry ipe = pv as ClassPoolEntry;
                JVMClassId jid = new JVMClassId(ipe.ClassName);
                av.Value = jid;
            }

            // utf8 is tricky - it can have several different meanings, like strings, classes or enum values

            else if (pv is UTF8PoolEntry)
            {
                if (tagvalue == BCEAnnotationValueTag.ClassTag)
                {
                    UTF8PoolEntry ipe = pv as UTF8PoolEntry;
                    // A primitive, void or array value keeps its type in source form, such as int[][].
                    ClassFileBaseDescriptor cfd = new ClassFileBaseDescriptor(ipe.Data);
                    // A class value is a descriptor. With Dimensions 2, two "[]" pairs are
                    // appended to the element name. When the descriptor names no class, FindType
                    // supplies the primitive or void name.
                    JVMClassId jid = new JVMClassId((cfd.ClassName ?? BCEUtils.FindType(ipe.Data)) + string.Concat(Enumerable.Repeat("[]", cfd.Dimensions)));
                    av.Value = jid;
                }
                else if (tagvalue == BCEAnnotationValueTag.EnumTag)
                {
                    UTF8PoolEntry ipe = pv as UTF8PoolEntry;
                    string enumname = ipe.Data;

                    // one of the values of an enum tag is an actual class type that describes the class
                    // that the enum is derived from (only enum types though)

                    ushort attindex = av.TypeNameIndex;
                    // TypeNameIndex holds the enum type's descriptor, while the pool value read
                    // above is the constant's name. Both go into the enum id.
                    ClassFileBaseDescriptor cfd2 = new ClassFileBaseDescriptor(Editor.GetUtfConstantsValue(attindex));
                    string classname = cfd2.ClassName;

                    // we need to store both of those pieces of information in an enumid

                    BCEEnumId beid = new BCEEnumId();
                    beid.ClassId = new JVMClassId(classname);
                    beid.Name = enumname;
                    av.Value = beid;
                }
                else
                {
                    // default case - no tag - just a normal string

                    UTF8PoolEntry bv = (pv as UTF8PoolEntry);
                    // Any other tag over a UTF8 entry is taken as a plain string.
                    av.Value = (bv.Data);
                }
            }

            // update the tags on our player - which may be different than our expectation
            // after some futzing with the data (like long != enum)

            av.Tag = tagvalue;
        }

        // generate a method model
        private MethodModel GenerateMethodModel(MethodEditor me)
        {
            // Builds one method model. Exception handlers and stack map frames are gathered before
            // the instructions, because both mark labels and frames are attached as instructions
            // are added.
            MethodModel mm = new MethodModel();
            CodeAttributeInfo cai = null;
            CodeBlock bc = null;
            List<string> usedLabels = new List<string>();
            Dictionary<int, StackMapFrameModel> stackframes = new Dictionary<int, StackMapFrameModel>();
            List<(VerificationTypeModel, int)> newTags = new List<(VerificationTypeModel, int)>();

            mm.Modifiers = me.Modifiers;
            mm.Signature = me.Signature;
            mm.Descriptor = me.Descriptor;
            mm.Deprecated = me.Deprecated || (me.FindAttribute("Deprecated") != null);
            mm.Throwns = me.GetThrownExceptions().ToList();

            // <init> is renamed to the simple class name and flagged Constructor.
            if (me.Name.Equals("<init>"))
            {
                mm.Constructor = true;
                mm.Name = BCEUtils.FindSimpleClassName(this.Editor.Name);
            }
            else
            {
                mm.Name = me.Name;
            }

            // <clinit> also takes the simple class name. StaticInitializer and Static are what set
            // it apart from a constructor.
            if (me.Name.Equals("<clinit>"))
            {
                mm.StaticInitializer = true;
                mm.Static = true;
                mm.Name = BCEUtils.FindSimpleClassName(this.Editor.Name);
            }

            cai = me.CodeAttribute;

            if (cai != null)
            {
                // when we generate a method model, we can either generate a CodeBlock with
                // method code block emissions, if there's any code to identify.

                if ((cai.Opcodes != null) && (cai.Opcodes.Count > 0))
                {
                    // A code attribute with no opcodes yields no Block, but annotations and
                    // variables below are still processed.
                    bc = new CodeBlock();
                    bc.LocalAllocation = cai.MaxLocals;
                    bc.StackSize = cai.MaxStack;

                    // manage exception records before generating code because
                    // the exception record pc references need to be assigned
                    // a label around their destination pc.

                    if ((cai.ExceptionTable != null) && (cai.ExceptionTable.Count > 0))
                    {
                        foreach (ExceptionTableEntry exceptionEntry in cai.ExceptionTable)
                        {
                            ExceptionHandlerModel hm = new ExceptionHandlerModel();
                            string startLabel = LABEL_PREFIX + exceptionEntry.StartPc.ToString();
                            string endLabel = LABEL_PREFIX + exceptionEntry.EndPc.ToString();
                            string handlerLabel = LABEL_PREFIX + exceptionEntry.HandlerPc.ToString();
                            string exceptiontype = exceptionEntry.CatchTypeClass;

                            // ensure that the labels we'll be creating are flagged to be emitted
                            usedLabels.Add(startLabel);
                            usedLabels.Add(endLabel);
                            usedLabels.Add(handlerLabel);

                            // The catch type "NONE" is stored as a null class name, the same as a
                            // handler with no catch type.
                            if (exceptiontype != null)
                            {
                                if (exceptiontype.Equals("NONE"))
                                {
                                    exceptiontype = null;
                                }
                            }

                            hm.ClassName = exceptiontype;
                            hm.StartLabel = startLabel;
                            hm.EndLabel = endLabel;
                            hm.HandlerLabel = handlerLabel;

                            bc.AddExceptionHandler(hm);
                        }
                    }

                    if ((cai.Attributes != null) && (cai.Attributes.Length > 0))
                    {
                        foreach (var att in cai.Attributes)
                        {
                            if (att is StackMapTableAttributeInfo)
                            {
                                // This counter runs across the stack and locals of every frame in
                                // one stack map table. Placeholder names var0, var1 and so on are
                                // therefore unique within the table, not per frame.
                                int varNameCounter = 0;
                                int storedpc = -1;
                                StackMapTableAttributeInfo smt = att as StackMapTableAttributeInfo;

                                foreach (var mentry in smt.Entries)
                                {
                                    int index = 0;
                                    int max;
                                    StackMapFrameModel smentry = new StackMapFrameModel();

                                    smentry.FrameType = (FrameTagType)mentry.TagFrameType;
                                    smentry.Count = mentry.Count;

                                    // load stack record

                                    max = mentry.Stack.Count;

                                    for (index = 0; index < max; index++)
                                    {
                                        VerificationType verstack = mentry.Stack[index];

                                        // start with a default

                                        string restyped = "I";

                                        switch (verstack.Category)
                                        {
                                            case ByteCodeVerificationCategory.Double:
                                                {
                                                    restyped = "D";
                                                    break;
                                                }

                                            case ByteCodeVerificationCategory.Float:
                                                {
                                                    restyped = "F";
                                                    break;
                                                }

                                            case ByteCodeVerificationCategory.Integer:
                                                {
                                                    restyped = "I";
                                                    break;
                                                }

                                            case ByteCodeVerificationCategory.Long:
                                                {
                                                    restyped = "J";
                                                    break;
                                                }

                                            case ByteCodeVerificationCategory.Object:
                                                {
                                                    // An Object entry holds a class pool index and
                                                    // becomes a descriptor, e.g. java/lang/String gives
                                                    // Ljava/lang/String;.
                                                    int cindex = verstack.Index;
                                                    string classstuff = Editor.GetClassConstantsValue(cindex);

                                                    restyped = "L" + classstuff + ";";

                                                    break;
                                                }

                                            // Top, Null and uninitialized entries have no class of
                                            // their own, so they get the Object descriptor. Their
                                            // category still goes to AddStack with the variable.
                                            case ByteCodeVerificationCategory.Top:
                                            case ByteCodeVerificationCategory.Null:
                                            case ByteCodeVerificationCategory.UninitializedThis:
                                            case ByteCodeVerificationCategory.Uninitialized:
                                            case ByteCodeVerificationCategory.NA:
                                                {
                                                    restyped = "Ljava/lang/Object;";
                                                    break;
                                                }
                                        }

                                        // just grab a new local name

                                        VariableModel smvs = new VariableModel();
                                        smvs.Name = "var" + varNameCounter.ToString();
                                        varNameCounter++;
                                        smvs.VariableType = VariableType.Local;
                                        smvs.DescriptorString = restyped;

                                        // stack and locals are processed in reverse order by ANTLR, and need
                                        // that original order of operations - because that's currently how they
                                        // need to be emitted

                                        smentry.AddStack((VerificationCategory)verstack.Category, smvs);
                                        // The new instruction this entry points at cannot be
                                        // looked up yet, because instructions are only added
                                        // further down. The pair is kept and resolved after the
                                        // instruction loop.
                                        if (verstack.Category == ByteCodeVerificationCategory.Uninitialized) newTags.Add((smentry.Stack[^1], verstack.Offset));
                                    }

                                    // load locals records

                                    max = mentry.Locals.Count;

                                    for (index = 0; index < max; index++)
                                    {
                                        VerificationType verlocal = mentry.Locals[index];

                                        // default

                                        string restyped = "I";

                                        switch (verlocal.Category)
                                        {
                                            case ByteCodeVerificationCategory.Double:
                                                {
                                                    restyped = "D";
                                                    break;
                                                }

                                            case ByteCodeVerificationCategory.Float:
                                                {
                                                    restyped = "F";
                                                    break;
                                                }

                                            case ByteCodeVerificationCategory.Integer:
                                                {
                                                    restyped = "I";
                                                    break;
                                                }

                                            case ByteCodeVerificationCategory.Long:
                                                {
                                                    restyped = "J";
                                                    break;
                                                }

                                            case ByteCodeVerificationCategory.Object:
                                                {
                                                    int cindex = verlocal.Index;
                                                    string classstuff = Editor.GetClassConstantsValue(cindex);

                                                    restyped = "L" + classstuff + ";";

                                                    break;
                                                }

                                            // Same mapping as for the stack entries above.
                                            case ByteCodeVerificationCategory.Top:
                                            case ByteCodeVerificationCategory.Null:
                                            case ByteCodeVerificationCategory.UninitializedThis:
                                            case ByteCodeVerificationCategory.Uninitialized:
                                            case ByteCodeVerificationCategory.NA:
                                                {
                                                    restyped = "Ljava/lang/Object;";
                                                    break;
                                                }
                                        }

                                        VariableModel smvs = new VariableModel();
                                        smvs.Name = "var" + varNameCounter.ToString();
                                        varNameCounter++;
                                        smvs.VariableType = VariableType.Local;
                                        smvs.DescriptorString = restyped;

                                        // stack and locals are processed in reverse order by ANTLR, and need
                                        // that original order of operations - because that's currently how they
                                        // need to be emitted

                                        smentry.AddLocal((VerificationCategory)verlocal.Category, smvs);
                                        if (verlocal.Category == ByteCodeVerificationCategory.Uninitialized) newTags.Add((smentry.Locals[^1], verlocal.Offset));
                                    }

                                    // stackframes accumulate differently if they're contiguous so the spec is
                                    // funny about adding 1
                                    if (storedpc == -1)
                                    {
                                        // The first frame sits at its offset_delta itself, and
                                        // each later frame sits at the previous pc plus delta plus
                                        // one. Deltas 5, 3 and 0 give pcs 5, 9 and 10.
                                        storedpc = mentry.OffsetDelta;
                                    }
                                    else
                                    {
                                        storedpc = storedpc + 1 + mentry.OffsetDelta;
                                    }

                                    // A frame that resolves to a pc already seen replaces the
                                    // earlier frame for that pc.
                                    stackframes[storedpc] = smentry;
                                }
                            }
                        }
                    }

                    foreach (Opcode o in cai.Opcodes)
                    {
                        Instruction insl = new Instruction((OpcodeValues)o.OpcodeValue);

                        if (o.LineNumber != Opcode.NOLINE)
                        {
                            insl.Line = o.LineNumber;
                        }
                        else
                        {
                            insl.Line = -1;
                        }

                        // Every instruction starts out labelled with its own pc so that offsets
                        // resolved anywhere in the method can name it. Labels nothing refers to
                        // are removed at the end.
                        insl.AddLabel(LABEL_PREFIX + o.PC.ToString());

                        // the count and zero bytes kept after an invokeinterface or invokedynamic index are no arguments of the model
                        foreach (Argument a in o.Arguments.Where(operand => operand.Type != ArgumentTypes.UNKNOWN))
                        {
                            IEmissionArgument arg = GenerateArgument(a, o.PC);

                            insl.AddArgument(arg);

                            // Types 5 and 6 are branch offsets, and their target label must
                            // survive pruning.
                            if ((a.Type == 5) || (a.Type == 6))
                            {
                                // it's a branch argument -> need a label for it

                                string blabel = arg.LabelValue;
                                usedLabels.Add(blabel); // it's on the opcode - so that part is ok
                            }
                        }

                        // Argument 0 of invokedynamic is its pool index. The bootstrap method's
                        // static arguments are appended after the call-site argument, in table
                        // order.
                        if ((insl.OpcodeDetail.Value == OpcodeValues.INVOKEDYNAMIC) && (Editor.GetConstant(o.Arguments[0].Value) is InvokeDynamicPoolEntry idp))
                        {
                            // the bootstrap method's static arguments follow as loadable constants, method
                            // handles (a member with its kind) and method types (a descriptor only)
                            foreach (ushort bidx in FindBootstrapMethodEntry(idp.BootstrapMethodIndex).ArgumentsIndices)
                            {
                                if (Editor.GetConstant(bidx) is MethodHandlePoolEntry mhpe)
                                {
                                    insl.AddArgument(GenerateHandleArgument(mhpe, o.PC));
                                }
                                else if (Editor.GetConstant(bidx) is MethodTypePoolEntry mtpe)
                                {
                                    insl.AddArgument(new BasicArgument() { MethodDescriptorPart = mtpe.Descriptor });
                                }
                                else
                                {
                                    // Any static argument that is neither a handle nor a method
                                    // type goes through the type-12 constant path.
                                    insl.AddArgument(GenerateArgument(new Argument() { Type = 12, Value = bidx }, o.PC));
                                }
                            }
                        }

                        if (insl.OpcodeDetail.Value == OpcodeValues.LOOKUPSWITCH)
                        {
                            // we want to move the default to the end of the list without any number,
                            // so switch it out with the 0th element

                            int max = insl.Arguments.Length;

                            // A lookupswitch's raw arguments start with the default label and a
                            // second leading entry. Both are dropped, and the default label is
                            // appended last. With 6 raw arguments, entries 2..5 move to slots 0..3
                            // and the default lands in slot 4, so the array shrinks by one.
                            if (max >= 2)
                            {
                                // this is an actual lookupswitch

                                IEmissionArgument[] nll = new IEmissionArgument[max - 1];
                                string deflabel = insl.Arguments[0].LabelValue;

                                for (int idx = 0; idx < max - 2; idx++)
                                {
                                    nll[idx] = insl.Arguments[idx + 2];
                                }

                                // The default gets a fresh argument holding only its label, so it
                                // carries no match value; the original default argument object is
                                // not kept.
                                nll[max - 2] = new BasicArgument();
                                nll[max - 2].LabelValue = deflabel;

                                insl.Arguments = nll;
                            }
                        }

                        if (insl.OpcodeDetail.Value == OpcodeValues.TABLESWITCH)
                        {
                            // we want to move the default to the end of the list without any number,
                            // so switch it out with the 0th element

                            int max = insl.Arguments.Length;

                            // A tableswitch drops only the leading default label. With 5 raw
                            // arguments, entries 1..4 move to slots 0..3 and the default fills
                            // slot 4, so the length stays 5.
                            if (max > 1)
                            {
                                // this is an actual tableswitch

                                IEmissionArgument[] nll = new IEmissionArgument[max];
                                string deflabel = insl.Arguments[0].LabelValue;

                                for (int idx = 0; idx < max - 1; idx++)
                                {
                                    nll[idx] = insl.Arguments[idx + 1];
                                }

                                nll[max - 1] = new BasicArgument();
                                nll[max - 1].LabelValue = deflabel;

                                insl.Arguments = nll;
                            }
                        }

                        if (stackframes.ContainsKey(o.PC))
                        {
                            // A frame recorded for this pc is attached here, and the instruction's
                            // own label is kept.
                            insl.StackFrameModel = stackframes[o.PC];
                            usedLabels.Add(LABEL_PREFIX + o.PC.ToString());
                        }

                        bc.AddInstruction(insl);
                    }

                    // an uninitialized entry points at the new instruction that made it, which keeps its label

                    foreach ((VerificationTypeModel vtm, int offset) in newTags)
                    {
                        // This lookup needs every instruction already in the block with its
                        // orig_pc_ label still present, so it must run before the pruning pass
                        // below.
                        vtm.NewTag = bc[LABEL_PREFIX + offset];
                        usedLabels.Add(LABEL_PREFIX + offset);
                    }

                    // the instructions that start and end a local variable's range keep their labels,
                    // so that the range follows them when the code is written again

                    foreach (LocalVariableTableEntry lvte in cai.Locals)
                    {
                        // A range's end label is start plus length. StartPC 4 with Length 20 keeps
                        // orig_pc_4 and orig_pc_24.
                        usedLabels.Add(LABEL_PREFIX + lvte.StartPC.ToString());
                        usedLabels.Add(LABEL_PREFIX + (lvte.StartPC + lvte.Length).ToString());
                    }

                    // as do the instructions and ranges that type annotations in the code name

                    foreach (BCETypeAnnotationEntry te in cai.Attributes.OfType<BaseTypeAnnotationsAttributeInfo>().SelectMany(t => t.Entries))
                    {
                        // These must match the labels built in GenerateTypeAnnotations, which uses
                        // the same offsets and start-plus-length ends.
                        if (te.TargetType >= 0x43) usedLabels.Add(LABEL_PREFIX + te.Offset);
                        usedLabels.AddRange(te.LocalVariableTargets.SelectMany(lv => new[] { LABEL_PREFIX + lv[0], LABEL_PREFIX + (lv[0] + lv[1]) }));
                    }

                    foreach (Instruction v in bc.InstructionsList)
                    {
                        if (v.HasLabels == true)
                        {
                            // Pruning must come last, because a label added to usedLabels after
                            // this loop would name a label that is already gone. An instruction
                            // keeps only the labels that a handler, branch, frame, uninitialized
                            // entry, local range or code type annotation refers to.
                            v.Labels.RemoveAll(l => !usedLabels.Contains(l));
                        }
                    }

                    mm.Block = bc;
                }
            }

            // get the annotations set in the model

            mm.Annotations = L2MAnnotationEntryList(GenerateAnnotations(me, false));
            mm.TypeAnnotations = GenerateTypeAnnotations(me, mm.Throwns);
            // Code-level type annotations are appended after the method's own, and both are
            // resolved against the same throws list.
            if (cai != null) mm.TypeAnnotations.AddRange(GenerateTypeAnnotations(cai, mm.Throwns));

            // get the annotation default if there is one

            foreach (AnnotationDefaultAttributeInfo dai in me.Attributes.Where(i => i is AnnotationDefaultAttributeInfo).Cast<AnnotationDefaultAttributeInfo>())
            {
                BCEAnnotationValue defaultValue = dai.DefaultValue;
                ResolveAnnotationValue(defaultValue);
                mm.AnnotationDefault = L2MAnnotationValue(defaultValue);
                // Only the first AnnotationDefault attribute is used.
                break;
            }

            // get the real annotation location params set in the model

            List<BCEAnnotationEntry> paramAnnotations = GenerateAnnotations(me, true);
            List<VariableModel> parameters = mm.ParameterVariables;
            int max2 = parameters.Count;
            // An annotation's position counts from the first parameter the attribute's count covers.
            mm.ImplicitLeadingParameters = me.Attributes.OfType<BaseAnnotationsAttributeInfo>()
                .Where(i => i is RuntimeVisibleParameterAnnotationsAttributeInfo || i is RuntimeInvisibleParameterAnnotationsAttributeInfo).Select(i => max2 - i.ParamCount).FirstOrDefault();

            // ImplicitLeadingParameters is the model's parameter count minus the count covered by
            // the first parameter annotations attribute, or 0 when there is none. With 3 model
            // parameters and a count of 2, an annotation at position 0 lands on parameter 1.
            for (int index = 0; index < max2; index++)
            {
                // scan each item in the annotation list to see if there's a match in the function for param index

                foreach (BCEAnnotationEntry ae in paramAnnotations)
                {
                    // Every annotation is checked against every parameter. One whose shifted
                    // position falls outside the parameter range is attached nowhere.
                    if (ae.Position + mm.ImplicitLeadingParameters == index)
                    {
                        parameters[index].AddAnnotation(L2MAnnotationEntry(ae));
                    }
                }
            }

            // we've got to resolve the parameter list in the method model if there's an existing entry

            mm.ParameterMetadata = me.Attributes.Any(i => i is MethodParametersAttributeInfo);

            foreach (MethodParametersAttributeInfo mpai in me.Attributes.Where(i => i is MethodParametersAttributeInfo).Cast<MethodParametersAttributeInfo>())
            {
                List<VariableModel> parameterVariables = new List<VariableModel>();

                foreach (VariableModel vm in mm.Variables)
                {
                    if (vm.VariableType == VariableType.Parameter)
                    {
                        parameterVariables.Add(vm);
                    }
                }

                // Only as many entries as both lists hold are applied; extra entries on either
                // side are ignored.
                int max = System.Math.Min(mpai.Parameters.Count, parameterVariables.Count);

                for (int index = 0; index < max; index++)
                {
                    ParameterEntry pe = mpai.Parameters[index];
                    // The parameter is duplicated and the copy is added, so the original parameter
                    // object is not edited in place.
                    VariableModel vm = parameterVariables[index].Duplicate();

                    // A name index of 0 keeps the parameter's existing name.
                    if (pe.NameIndex != 0)
                    {
                        vm.Name = Editor.GetUtfConstantsValue(pe.NameIndex);
                    }

                    vm.Final = ((pe.AccessFlags & RuntimeModifier.FINAL) != 0);
                    vm.Synthetic = ((pe.AccessFlags & RuntimeModifier.SYNTHETIC) != 0);
                    vm.Mandated = ((pe.AccessFlags & RuntimeModifier.MANDATED) != 0);

                    mm.AddVariable(vm);
                }

                // should be only one of these per method - so quick to break

                break;
            }

            // the local variable table names the parameters and adds the other locals; 'this'
            // stays managed by the model

            if (cai != null)
            {
                // VariableTable is set whenever the local variable table has any rows. tableIndex
                // counts every row, 'this' rows included.
                mm.VariableTable = cai.Locals.Count > 0;
                int tableIndex = -1;
                foreach (LocalVariableTableEntry lve in cai.Locals)
                {
                    tableIndex++;
                    // A 'this' row only updates an existing ThisVariable and is never added as a
                    // variable.
                    if ("this".Equals(lve.Name))
                    {
                        if (mm.ThisVariable != null)
                        {
                            mm.ThisVariable.SignatureString = lve.Signature;
                            mm.ThisVariable.TableIndex = tableIndex;
                        }
                        continue;
                    }
                    // Rows are matched to parameters by slot number. A matching parameter is
                    // duplicated so its metadata carries over, and any other row becomes a new
                    // Local. A slot listed under several ranges yields one variable per row.
                    VariableModel param = mm.ParameterVariables.FirstOrDefault(v => v.Id == lve.VariableNumber);
                    VariableModel vm = (param != null) ? param.Duplicate() : new VariableModel { VariableType = VariableType.Local };

                    vm.Name = lve.Name;
                    vm.Id = lve.VariableNumber;
                    vm.DescriptorString = lve.Descriptor;
                    vm.SignatureString = lve.Signature;
                    vm.StartPC = lve.StartPC;
                    vm.LastPC = lve.StartPC + lve.Length;
                    vm.TableIndex = tableIndex;
                    mm.AddVariable(vm);
                }
            }

            return mm;
        }

        // generate argument from the llarg structure
        private IEmissionArgument GenerateArgument(Argument llarg, int pc)
        {
            // An argument type not handled below, or a pool index of 0, is returned with nothing
            // set.
            BasicArgument barg = new BasicArgument();
            BCEConstantWrapper cw;

            switch (llarg.Type)
            {
                case 1: // varaccess
                    barg.VariableNumber = llarg.Value;
                    break;

                case 2: // byte
                case 3: // short
                case 4: // int
                    barg.IntegerValue = llarg.Value;
                    break;

                case 5: // signedoffset
                    // Narrowing to short sign-extends a 16-bit branch offset. At pc 100 a stored
                    // value of 65526 becomes -10, and the target label is orig_pc_90.
                    short soffset = (short)llarg.Value;
                    int pcoff = pc + soffset;
                    string slabel = LABEL_PREFIX + pcoff.ToString();
                    barg.LabelValue = slabel;
                    break;

                case 6: // absoffset
                    // This offset is added without narrowing, so it must already carry its sign.
                    // At pc 40 a value of 12 gives orig_pc_52.
                    int offset = llarg.Value;
                    int realpc = pc + offset;
                    string label = LABEL_PREFIX + realpc.ToString();
                    barg.LabelValue = label;
                    break;

                case 7: // methodreference
                    int mid = llarg.Value;

                    if (mid != 0)
                    {
                        MethodReferencePoolEntry mre = Editor.GetConstant(mid) as MethodReferencePoolEntry;

                        // An interface method entry is redirected before mre is used, so it is
                        // always resolved as an interface method and gets the interface key.
                        if (Editor.GetConstant(mid) is InterfaceMethodReferencePoolEntry)
                        {
                            // invokestatic and invokespecial may name an interface method too
                            goto case 8;
                        }

                        if (mre != null)
                        {
                            // component names resolution - not interpretation - resolution.
                            string methodname = mre.Name;

                            // fill the arglist from the information available

                            barg.ClassName = mre.ClassName;
                            barg.MethodNamePart = methodname;
                            barg.MethodDescriptorPart = mre.Type;
                        }
                    }

                    break;

                case 8: // imethodreference
                    int imid = llarg.Value;

                    if (imid != 0)
                    {
                        InterfaceMethodReferencePoolEntry imre = Editor.GetConstant(imid) as InterfaceMethodReferencePoolEntry;

                        if (imre != null)
                        {
                            // component names resolution - not interpretation - resolution.

                            string methodname = imre.Name;

                            barg.ClassName = imre.ClassName;
                            barg.MethodNamePart = methodname;
                            barg.MethodDescriptorPart = imre.Type;
                            barg.KeyValue = INTERFACE_METHOD_KEY; // written back as an InterfaceMethodref
                        }
                    }

                    break;

                case 9: // fieldreference
                    int fid = llarg.Value;

                    if (fid != 0)
                    {
                        FieldReferencePoolEntry fre = Editor.GetConstant(fid) as FieldReferencePoolEntry;

                        if (fre != null)
                        {
                            barg.ClassName = fre.ClassName;
                            barg.FieldNamePart = fre.Name;
                            barg.FieldDescriptorPart = fre.Type;
                        }
                    }

                    break;

                case 10: // classarray
                case 11:
                    int cid = llarg.Value;

                    if (cid != 0)
                    {
                        // a newarray (type 11) value is an array type code, not a pool index
                        ClassPoolEntry cpe = (llarg.Type == 10) ? Editor.GetConstant(cid) as ClassPoolEntry : null;

                        if (cpe != null)
                        {
                            barg.ClassName = cpe.ClassName;
                        }
                        else
                        {
                            // For type 10 this fallback also runs when the pool entry is not a
                            // class entry, and the value is then read as an array type code.
                            barg.ClassName = GlassUtils.FindArrayType((byte)llarg.Value);
                        }
                    }

                    break;
                case 12: // constantarg and constantarg2
                case 13:
                    // loaded constants are passed through as values,
                    // class constants are flagged as classes

                    cw = Editor.GetConstantsValue(llarg.Value);

                    // Root types not listed here leave the argument without a constant.
                    switch (cw.ValuesClass.RootType)
                    {
                        case "int":
                            {
                                barg.ConstantValue = cw.Value;
                                break;
                            }
                        case "long":
                            {
                                barg.ConstantValue = cw.Value;
                                break;
                            }
                        case "float":
                            {
                                barg.ConstantValue = cw.Value;
                                break;
                            }
                        case "double":
                            {
                                barg.ConstantValue = cw.Value;
                                break;
                            }
                        case "java.lang.String":
                            {
                                barg.ConstantValue = cw.Value;
                                break;
                            }
                        case "java.lang.Class":
                            {
                                // A class constant sets no ConstantValue; ClassName and both class
                                // flags carry it instead.
                                BCEClass bc = cw.Value as BCEClass;
                                barg.ClassName = bc.Name; // an array class keeps its descriptor form
                                barg.Class = true; // breaks the smart path and signals it's a class
                                barg.SpecifyClassFlag(true);
                                break;
                            }
                    }

                    break;
                case 14: // int16 value for iinc
                    {
                        int ival = llarg.Value;

                        barg.KeyValue = ival; // internal use for lookupswitch emissions
                        break;
                    }
                case 15: // invokedynamic arg
                    {
                        int invokeidx = llarg.Value;

                        // A pool index of 0 returns the argument with nothing set.
                        if (invokeidx == 0)
                        {
                            break;
                        }

                        InvokeDynamicPoolEntry idr = Editor.GetConstant(invokeidx) as InvokeDynamicPoolEntry;

                        if (idr != null)
                        {
                            // given the bootstrap method index, find the actual method ref in the bootstrap methods table
                            BootstrapMethodTableEntry bmi = FindBootstrapMethodEntry(idr.BootstrapMethodIndex);

                            if (bmi != null)
                            {
                                // resolve the method handle; the bootstrap method is a method of a class or an interface
                                MethodHandlePoolEntry mpe = Editor.GetConstant(bmi.MethodRefIndex) as MethodHandlePoolEntry;

                                // The handle argument replaces barg entirely. Only its reference
                                // and kind, plus the dynamic name and descriptor set below, are
                                // returned.
                                barg = GenerateHandleArgument(mpe, pc);

                                if (barg.MethodNamePart != null)
                                {
                                    // fill the arglist from the information available

                                    barg.DynamicName = idr.NameAndType.Name;
                                    barg.DynamicDescriptor = idr.NameAndType.Type;
                                }
                                else
                                {
                                    // A handle that resolves to no method name is rejected rather
                                    // than returned incomplete.
                                    throw new System.NotImplementedException("Dynamic reference type is not supported at this time.");
                                }
                            }
                            else
                            {
                                throw new System.InvalidOperationException("Could not find expected bootstrap method table entry.");
                            }
                        }

                        break;
                    }
            } // end of argument type handling stuff

            return barg;
        }

        // a method handle argument: the member it names (as a field or method reference argument) and its kind
        private BasicArgument GenerateHandleArgument(MethodHandlePoolEntry mpe, int pc)
        {
            // A field reference handle goes through type 9, and everything else through type 7,
            // which in turn moves interface methods to type 8.
            BasicArgument barg = (BasicArgument)GenerateArgument(new Argument() { Type = (mpe.Reference is FieldReferencePoolEntry) ? 9 : 7, Value = mpe.ReferenceIndex }, pc);
            barg.MethodHandleKind = (MethodHandleKind)mpe.ReferenceKind;
            return barg;
        }

        // deconstruction-specific routines

        // record component models from the class

        private List<RecordComponentModel> DetermineRecordComponents()
        {
            // Only the first Record attribute is read; without one the list is empty.
            List<RecordComponentModel> complist = new List<RecordComponentModel>();
            RecordAttributeInfo rai = null;

            // scan the attribute table for a record attribute entry - just
            // get out once we've got one because we only expect a single
            // one per class.

            foreach (AttributeInfo ai in Editor.Attributes)
            {
                if (ai is RecordAttributeInfo)
                {
                    rai = ai as RecordAttributeInfo;
                    break;
                }
            }

            if (rai == null)
            {
                return complist;
            }

            foreach (RecordComponentEntry recent in rai.Entries)
            {
                RecordComponentModel rcm = new RecordComponentModel();

                // working with strings make this pretty easy

                rcm.Name = Editor.GetUtfConstantsValue(recent.NameIndex);
                rcm.Descriptor = Editor.GetUtfConstantsValue(recent.DescriptorIndex);

                // the record type's own attributes are its signature and annotations

                foreach (AttributeInfo ai in recent.Attributes)
                {
                    // If several Signature attributes appear, the last one wins.
                    if (ai is SignatureAttributeInfo)
                    {
                        SignatureAttributeInfo sai = ai as SignatureAttributeInfo;
                        rcm.Signature = Editor.GetUtfConstantsValue(sai.ValueIndex);
                    }
                }

                rcm.Annotations = L2MAnnotationEntryList(GenerateAnnotations(recent, false));
                rcm.TypeAnnotations = GenerateTypeAnnotations(recent, null);

                complist.Add(rcm);
            }

            return complist;
        }

        // list of inner class reference models - to define nested types
        private List<InnerClassModel> DetermineInnerClasses()
        {
            List<InnerClassModel> icllist = new List<InnerClassModel>();
            InnerClassesAttributeInfo icai = null;

            // scan the attribute table for an inner classes attribute entry - just
            // get out once we've got one because we only expect a single
            // one per class.

            foreach (AttributeInfo ai in Editor.Attributes)
            {
                if (ai is InnerClassesAttributeInfo)
                {
                    icai = ai as InnerClassesAttributeInfo;
                    break;
                }
            }

            if (icai == null)
            {
                return icllist;
            }

            foreach (InnerClassEntry ice in icai.InnerClasses)
            {
                InnerClassModel iclm = new InnerClassModel();

                // working with strings make this pretty easy

                if (ice.InnerNameIndex != 0)
                {
                    // An inner name index of 0 marks the class anonymous, with a null simple name.
                    iclm.InnerClassName = Editor.GetUtfConstantsValue(ice.InnerNameIndex);
                    iclm.Anonymous = false;
                }
                else
                {
                    iclm.Anonymous = true;
                    iclm.InnerClassName = null;
                }

                // class index maps to the inner class name internal
                iclm.InnerClassInternalName = Editor.GetClassConstantsValue(ice.InnerClassInfoIndex);

                // modifiers
                iclm.Modifiers = ice.InnerClassAccessFlags;

                // storage identification rules
                if (ice.OuterClassInfoIndex != 0)
                {
                    iclm.OuterClassInternalName = Editor.GetClassConstantsValue(ice.OuterClassInfoIndex);
                    iclm.TopLevel = false;
                }
                else
                {
                    // With no outer class, a named class counts as top-level and an anonymous one
                    // never does.
                    iclm.OuterClassInternalName = null;

                    if (iclm.Anonymous)
                    {
                        // anonymous classes are never top-level
                        iclm.TopLevel = false;
                    }
                    else
                    {
                        // not anonymous, no outer class -> top-level

                        iclm.TopLevel = true;
                    }
                }

                // calculation of the relative path of the inner class

                if (!string.IsNullOrEmpty(iclm.InnerClassInternalName))
                {
                    // For example a/b/Outer$Inner becomes a/b/Outer$Inner.class with the platform
                    // separator, a\b\Outer$Inner.class on Windows.
                    iclm.CalculatedRelativePath = iclm.InnerClassInternalName.Replace('/', Path.DirectorySeparatorChar) + ".class";
                }
                else
                {
                    iclm.CalculatedRelativePath = null;
                }

                icllist.Add(iclm);
            }

            return icllist;
        }

        // identification of the enclosing class name
        private string DetermineEnclosingClassName()
        {
            string ecn = null;
            EnclosingMethodAttributeInfo emai = null;

            // scan the attribute table for a enclosing method attribute entry if there is one

            foreach (AttributeInfo ai in Editor.Attributes)
            {
                if (ai is EnclosingMethodAttributeInfo)
                {
                    emai = ai as EnclosingMethodAttributeInfo;
                    break;
                }
            }

            if (emai == null)
            {
                return ecn;
            }

            // Null without an EnclosingMethod attribute; otherwise the name is in dotted form.
            ecn = (Editor.GetClassConstantsValue(emai.ClassIndex)).Replace('/', '.');

            return ecn;
        }

        // identification of the enclosing method record
        private MethodModel DetermineEnclosingMethod()
        {
            MethodModel em = null;
            EnclosingMethodAttributeInfo emai = null;
            NameAndTypePoolEntry ntpe = null;
            string methodname = null;
            string methodtype = null;

            // scan the attribute table for a enclosing method attribute entry if there is one

            foreach (AttributeInfo ai in Editor.Attributes)
            {
                if (ai is EnclosingMethodAttributeInfo)
                {
                    emai = ai as EnclosingMethodAttributeInfo;
                    break;
                }
            }

            if (emai == null)
            {
                return em;
            }

            // A method index of 0 means the attribute names a class but no method, so no model is
            // returned.
            if (emai.MethodIndex == 0)
            {
                return em;
            }

            ntpe = Editor.GetConstant(emai.MethodIndex) as NameAndTypePoolEntry;

            if (ntpe == null)
            {
                return em;
            }

            methodname = Editor.GetUtfConstantsValue(ntpe.NameIndex);
            methodtype = Editor.GetUtfConstantsValue(ntpe.DescriptorIndex);

            // all we can really return in this object is the name and type of the enclosing method - code block not actually handling nested methods

            em = new MethodModel();
            // a constructor is named after its class in the model, as ClassBuilder expects
            em.Name = methodname.Equals("<init>") ? BCEUtils.FindSimpleClassName(BCEUtils.GetNormalClassName(Editor.GetClassConstantsValue(emai.ClassIndex))) : methodname;
            em.Descriptor = methodtype;

            return em;
        }

        // identification of the nest host class for a nest member class (field)
        private string DetermineNestHost()
        {
            string nh = null;
            NestHostAttributeInfo nhai = null;

            // scan the attribute table for a nest host attribute entry - just get out
            // once we've got one because we only expect a single one per class.

            foreach (AttributeInfo ai in Editor.Attributes)
            {
                if (ai is NestHostAttributeInfo)
                {
                    nhai = ai as NestHostAttributeInfo;
                    break;
                }
            }

            if (nhai == null)
            {
                return nh;
            }

            // Null without a NestHost attribute; otherwise the name is in dotted form.
            nh = (Editor.GetClassConstantsValue(nhai.HostClassIndex)).Replace('/', '.');

            return nh;
        }

        // list of the permitted subclasses for a sealed class (field)
        private List<string> DeterminePermittedSubclasses()
        {
            List<string> pscl = new List<string>();
            PermittedSubclassesAttributeInfo psai = null;

            // scan the attribute table for a permitted subclasses attribute entry - just get out
            // once we've got one because we only expect a single one per class.

            foreach (AttributeInfo ai in Editor.Attributes)
            {
                if (ai is PermittedSubclassesAttributeInfo)
                {
                    psai = ai as PermittedSubclassesAttributeInfo;
                    break;
                }
            }

            if (psai == null)
            {
                return pscl;
            }

            var psaitables = psai.GetClassIndexTable();

            foreach (ushort permsc in psaitables)
            {
                // Names stay in internal slash form here.
                pscl.Add(Editor.GetClassConstantsValue(permsc));
            }

            return pscl;
        }

        // LOL, lotsa work here - display module info for a module info class (field)

        private ModuleModel DetermineModuleInfo()
        {
            // Returns null for a class without a Module attribute.
            ModuleModel mm = null;
            AttributeInfo moduleattr = null;

            // scan the attribute table for a module attribute entry - just get out
            // once we've got one because we only expect a single one per class.

            foreach (AttributeInfo ai in Editor.Attributes)
            {
                if (ai is ModuleAttributeInfo)
                {
                    moduleattr = ai as ModuleAttributeInfo;
                    break;
                }
            }

            if (moduleattr == null)
            {
                return mm;
            }

            mm = new ModuleModel();

            ModuleAttributeInfo mattr = moduleattr as ModuleAttributeInfo;

            mm.ModuleName = Editor.GetModuleConstantsValue(mattr.ModuleNameIndex);
            mm.Flags = mattr.ModuleFlags;

            // A version index of 0 means no version, and the version stays unset.
            if (mattr.ModuleVersionIndex != 0)
            {
                mm.Version = Editor.GetUtfConstantsValue(mattr.ModuleVersionIndex);
            }

            foreach (ModuleRequiresEntry mre in mattr.Requires)
            {
                ModuleRequires smr = new ModuleRequires();

                // Module names are taken as stored, while package and class names below are
                // converted to dotted form.
                smr.ModuleName = Editor.GetModuleConstantsValue(mre.RequiresIndex);
                smr.Flags = mre.RequiresFlags;

                if (mre.RequiresVersionIndex != 0)
                {
                    smr.Version = Editor.GetUtfConstantsValue(mre.RequiresVersionIndex);
                }

                mm.Requires.Add(smr);
            }

            foreach (ModuleExportsEntry mze in mattr.Exports)
            {
                ModuleExports xme = new ModuleExports();

                xme.PackageName = (Editor.GetPackageConstantsValue(mze.ExportsIndex)).Replace('/', '.');
                xme.Flags = mze.ExportsFlags;

                foreach (var toIndex in mze.ExportsToIndexes)
                {
                    xme.ExportsTo.Add(Editor.GetModuleConstantsValue(toIndex));
                }

                mm.Exports.Add(xme);
            }

            // context is array of module names

            foreach (ModuleOpensEntry moe in mattr.Opens)
            {
                ModuleOpens xmo = new ModuleOpens();

                xmo.PackageName = (Editor.GetPackageConstantsValue(moe.OpensIndex)).Replace('/', '.');
                xmo.Flags = moe.OpensFlags;

                foreach (var toIndex in moe.OpensToIndexes)
                {
                    xmo.OpensTo.Add(Editor.GetModuleConstantsValue(toIndex));
                }

                mm.Opens.Add(xmo);
            }

            foreach (ushort mui in mattr.UsesIndexes)
            {
                mm.Uses.Add((Editor.GetClassConstantsValue(mui)).Replace('/', '.'));
            }

            // context is array of strings - array of class names

            foreach (ModuleProvidesEntry moe in mattr.Provides)
            {
                ModuleProvides xmp = new ModuleProvides();

                xmp.ServiceName = (Editor.GetClassConstantsValue(moe.ProvidesIndex)).Replace('/', '.');

                foreach (ushort provs in moe.ProvidesWithIndexes)
                {
                    xmp.ProvidesWith.Add((Editor.GetClassConstantsValue(provs)).Replace('/', '.'));
                }

                mm.Provides.Add(xmp);
            }

            // ok this is a bit off - but the data is really part of the main class

            foreach (AttributeInfo ai in Editor.Attributes)
            {
                // Only the first ModuleMainClass attribute is used.
                if (ai is ModuleMainClassAttributeInfo)
                {
                    ModuleMainClassAttributeInfo mmcai = ai as ModuleMainClassAttributeInfo;
                    mm.MainClass = (Editor.GetClassConstantsValue(mmcai.MainClassIndex)).Replace('/', '.');
                    break;
                }
            }

            // the packages listed, none when the class lists none

            ModulePackagesAttributeInfo mpai = Editor.Attributes.OfType<ModulePackagesAttributeInfo>().FirstOrDefault();
            // Once a module model exists, Packages is never null.
            mm.Packages = (mpai == null) ? new List<string>() : mpai.GetPackageIndexTable().Select(i => Editor.GetPackageConstantsValue(i).Replace('/', '.')).ToList();

            return mm;
        }

        // identify the method ref based on index

        private BootstrapMethodTableEntry FindBootstrapMethodEntry(int index)
        {
            // Every BootstrapMethods attribute is searched, and the first with more than index
            // entries supplies the entry. Null is returned when none is long enough.
            BootstrapMethodTableEntry retme = null;

            foreach (var xai in Editor.Attributes)
            {
                // provides a cleaner separation I think
                if (xai is BootstrapMethodsAttributeInfo)
                {
                    var bmai = xai as BootstrapMethodsAttributeInfo;

                    if (bmai.MethodEntries.Count > index)
                    {
                        retme = bmai.MethodEntries[index];
                        break;
                    }
                }
            }

            return retme;
        }

        // conversion routines - these go between the LG model structures.

        // conversion routine for lists between low level and high level
        private List<AnnotationEntry> L2MAnnotationEntryList(List<BCEAnnotationEntry> mentryList)
        {
            List<AnnotationEntry> lilList = new List<AnnotationEntry>();

            // lotsa white space - but who cares.... LOL

            if (mentryList != null)
            {
                // Null or empty input gives an empty list, never null.
                if (mentryList.Count > 0)
                {
                    foreach (BCEAnnotationEntry be in mentryList)
                    {
                        lilList.Add(L2MAnnotationEntry(be));
                    }
                }
            }

            return lilList;
        }

        // convert a low level annotation entry to a high level annotation entry
        private AnnotationEntry L2MAnnotationEntry(BCEAnnotationEntry mentry)
        {
            AnnotationEntry mReturn = new AnnotationEntry();

            // A null entry maps to null.
            if (mentry == null)
            {
                return null;
            }

            mReturn.Position = mentry.Position;
            mReturn.TypeDescriptor = mentry.TypeDescriptor;
            mReturn.TypeIndex = mentry.TypeIndex;
            mReturn.Visible = mentry.Visible;
            var largs = new List<AnnotationEntryElementValuePair>();

            foreach (BCEAnnotationEntryElementValuePair p in mentry.Pairs)
            {
                largs.Add(L2MPair(p));
            }

            mReturn.Pairs = largs;

            return mReturn;
        }

        // convert a low level pair to the presumabvly slightly higher level of the pair - with the value directed to a high level value
        private AnnotationEntryElementValuePair L2MPair(BCEAnnotationEntryElementValuePair mpair)
        {
            AnnotationEntryElementValuePair mRet = new AnnotationEntryElementValuePair();

            if (mpair == null)
            {
                return null;
            }

            mRet.Name = mpair.Name;
            mRet.NameIndex = mpair.NameIndex;
            mRet.Value = L2MAnnotationValue(mpair.Value);

            return mRet;
        }

        private AnnotationValue L2MAnnotationValue(BCEAnnotationValue mvalue)
        {
            AnnotationValue mRet = new AnnotationValue();

            if (mvalue == null)
            {
                return null;
            }

            mRet.ConstValueIndex = mvalue.ConstValueIndex;
            mRet.TypeNameIndex = mvalue.TypeNameIndex;
            mRet.Annotation = L2MAnnotationEntry(mvalue.Annotation);
            // Class and enum values are handed on as the model's ClassId and EnumId, the types
            // AnnotationValue keeps a view of. The value is copied before the tag char, which
            // setting the value overwrites.
            mRet.Value = mvalue.Value is JVMClassId jid ? new ClassId(jid.FullClassName)
                : mvalue.Value is BCEEnumId eid ? new EnumId() { ClassId = new ClassId(eid.ClassId.FullClassName), Name = eid.Name }
                : mvalue.Value;
            mRet.TagChar = mvalue.TagChar;

            var largs = new List<AnnotationValue>();

            foreach (BCEAnnotationValue v in mvalue.AnnotationValueArray)
            {
                AnnotationValue lav = L2MAnnotationValue(v);
                largs.Add(lav);
            }

            // An empty array leaves AnnotationValueArray as the new AnnotationValue had it, rather
            // than setting an empty list.
            if (largs.Count > 0)
            {
                mRet.AnnotationValueArray = largs;
            }

            return mRet;
        }
    }
}
