/*
 * Tests the LookingGlass signature model with xUnit facts and theories. Generic signature text as
 * javac writes it is parsed into class, method, field and variable signature objects, then checked
 * two ways: printing must give back the exact input, and the dotted source view must match. The
 * reverse path parses source-view text into the same objects and into method and field models. Two
 * tests load compiled classes with ModelFileIO, save them again, and compare javap output. The
 * rest cover descriptor conversion, class-name helpers and instruction selection by type code.
 */
using RENSAREN.VALMELOR.LookingGlass;
using Xunit;

namespace LookingGlass.Tests
{
    /// <summary>Signatures parsed and printed, source-view declarations, descriptors and names.</summary>
    public class SignatureTests
    {
        // ---- signatures as javac writes them ----

        [Fact]
        public void JavacSignaturesParseIntoTheirPartsAndPrintBack()
        {
            // One formal parameter T bounded by Object, superclass Object, and a single
            // superinterface Comparable<T>.
            const string classText = "<T:Ljava/lang/Object;>Ljava/lang/Object;Ljava/lang/Comparable<TT;>;";
            ClassSignature cs = new ClassSignature(classText);
            Assert.Equal("T", Assert.Single(cs.FormalTypeParameters).Id);
            Assert.Equal("java.lang.Object", cs.SuperClass.Name);
            Assert.Equal("java.lang.Comparable<T>", Assert.Single(cs.SuperInterfaces).SourceView);
            // ToString must reproduce the parsed text character for character, while SourceView
            // shows only the formal parameter list and leaves out the Object bound.
            Assert.Equal(classText, cs.ToString());
            Assert.Equal("<T>", cs.SourceView);

            // Formal parameters K and V, two parameter types Map<K, +V> and T[], return type
            // List<-K>, and one thrown type after '^'.
            const string methodText = "<K:Ljava/lang/Object;V:Ljava/lang/Object;>(Ljava/util/Map<TK;+TV;>;[TT;)Ljava/util/List<-TK;>;^Ljava/io/IOException;";
            MethodSignature ms = new MethodSignature(methodText);
            Assert.Equal(new[] { "K", "V" }, ms.FormalTypeParameters.Select(f => f.Id));
            Assert.Equal(2, ms.Types.Count);
            // The Map's second argument is "+TV;", and the '+' prefix is read as Extends.
            Assert.Equal(SignatureType.AncestryModifier.Extends, ms.Types[0].TemplateTypes[1].Ancestry);
            // "[TT;" has one array level, and its element is a type variable, so the code is
            // TYPEVAR.
            Assert.Equal(1, ms.Types[1].Dimension);
            Assert.Equal(DescriptorCode.TYPEVAR, ms.Types[1].DescriptorCode);
            // The '-' prefix on the return type's argument is read as Superclass.
            Assert.Equal(SignatureType.AncestryModifier.Superclass, ms.ReturnType.TemplateTypes[0].Ancestry);
            Assert.Equal(methodText, ms.ToString());
            // The method source view has the form "(params) : return", with no formal parameter
            // list and no throws clause.
            Assert.Equal("(java.util.Map<K, ? extends V>, T[]) : java.util.List<? super K>", ms.SourceView);

            // The unbounded wildcard '*' is kept in the text and shown as "?".
            FieldSignature fs = new FieldSignature("Ljava/util/List<*>;");
            Assert.Equal("Ljava/util/List<*>;", fs.ToString());
            Assert.Equal("java.util.List<?>", fs.SourceView);
        }

        /// <summary>
        /// Each row is parsed by both FieldSignature and VariableSignature, and both must agree on
        /// text and view. The rows cover a bare '*' followed by another argument, bounded wildcards
        /// around arrays, '$' kept inside a binary nested name, '.' between a parameterized outer
        /// class and its inner class, an inner class with no arguments, and a whole signature that
        /// is itself a wildcard.
        /// </summary>
        [Theory]
        [InlineData("Ljava/util/Map<*Ljava/lang/String;>;", "java.util.Map<?, java.lang.String>")]
        [InlineData("Ljava/util/Map<-TK;+[Ljava/util/List<TV;>;>;", "java.util.Map<? super K, ? extends java.util.List<V>[]>")]
        [InlineData("[Ljava/util/List<Ljava/lang/String;>;", "java.util.List<java.lang.String>[]")]
        [InlineData("[[TT;", "T[][]")]
        [InlineData("[I", "int[]")]
        [InlineData("Ljava/util/Map<[I+[[J>;", "java.util.Map<int[], ? extends long[][]>")]
        [InlineData("Ljava/util/Map$Entry<TK;TV;>;", "java.util.Map$Entry<K, V>")]
        [InlineData("Lp/Outer<Ljava/lang/String;>.Inner<Ljava/lang/Integer;>;", "p.Outer<java.lang.String>.Inner<java.lang.Integer>")]
        [InlineData("Lp/Outer<TK;>.Plain;", "p.Outer<K>.Plain")]
        [InlineData("+Ljava/lang/Object;", "? extends java.lang.Object")]
        public void FieldAndVariableSignaturesKeepWildcardsArraysInnerClassesAndTypeVariables(string text, string source)
        {
            FieldSignature fs = new FieldSignature(text);
            VariableSignature vs = new VariableSignature(text);
            Assert.Equal(text, fs.ToString());
            Assert.Equal(source, fs.SourceView);
            Assert.Equal(text, vs.ToString());
            Assert.Equal(source, vs.SourceView);
        }

        /// <summary>
        /// Every type after a '^' survives in ToString but is absent from SourceView; one row
        /// throws a type variable. Primitive codes I, J, D and Z appear as int, long, double and
        /// boolean.
        /// </summary>
        [Theory]
        [InlineData("([Ljava/lang/String;J)V", "(java.lang.String[], long) : void")]
        [InlineData("(IJ[[D)[Z^Ljava/lang/Exception;^Ljava/io/IOException;", "(int, long, double[][]) : boolean[]")]
        [InlineData("<X:Ljava/lang/Exception;>(TX;)[Ljava/lang/String;^TX;", "(X) : java.lang.String[]")]
        [InlineData("<E:Ljava/lang/Enum<TE;>;>(Ljava/lang/Class<TE;>;[I)[TE;", "(java.lang.Class<E>, int[]) : E[]")]
        public void MethodSignaturesKeepArrayTypesAndEveryThrownType(string text, string source)
        {
            MethodSignature ms = new MethodSignature(text);
            Assert.Equal(text, ms.ToString());
            Assert.Equal(source, ms.SourceView);
        }

        [Fact]
        public void FormalParametersWithOnlyInterfaceBoundsPrintBack()
        {
            // "K::" gives K an empty class bound followed by an interface bound, and V has the
            // class bound Number plus the interface bound Serializable.
            const string text = "<K::Ljava/lang/Comparable<TK;>;V:Ljava/lang/Number;:Ljava/io/Serializable;>Ljava/util/AbstractMap<TK;TV;>;Ljava/io/Serializable;";
            ClassSignature cs = new ClassSignature(text);
            Assert.Null(cs.FormalTypeParameters[0].ClassBound);
            Assert.Equal(text, cs.ToString());
            // Bounds other than Object are printed, and a second bound is joined with " & ".
            Assert.Equal("<K extends java.lang.Comparable<K>, V extends java.lang.Number & java.io.Serializable>", cs.SourceView);
        }

        [Fact]
        public void ReparsingASignatureKeepsNothingFromTheEarlierText()
        {
            // Setting Representation reparses the signature, so the earlier formal parameter,
            // parameter types and thrown type all disappear from the output.
            MethodSignature ms = new MethodSignature("<T:Ljava/lang/Object;>(TT;I)V^Ljava/io/IOException;");
            ms.Representation = "(J)I";
            Assert.Equal("(J)I", ms.ToString());

            ClassSignature cs = new ClassSignature("<T:Ljava/lang/Object;>Ljava/lang/Object;");
            cs.Representation = "Ljava/lang/Number;";
            Assert.Equal("Ljava/lang/Number;", cs.ToString());

            FieldSignature fs = new FieldSignature("Ljava/util/List<TT;>;");
            fs.Representation = "I";
            // The field now reads as int, and the type reset to "*" shows only "?", with no Map
            // arguments left over.
            Assert.Equal("int", fs.SourceView);
            SignatureType st = new SignatureType("Ljava/util/Map<TK;TV;>;");
            st.Representation = "*";
            Assert.Equal("?", st.SourceView);

            // After Clear, adding one int parameter prints "(I)V", so a cleared method signature
            // has a void return.
            ms.Clear();
            ms.Add(SignatureType.INTEGER);
            Assert.Equal("(I)V", ms.ToString());
            ms.Representation = "(I)Ljava/lang/String;";
            // Parsing just "(long)" replaces both the parameters and the return type: the String
            // return set a moment earlier falls back to V.
            ms.SourceViewFormatParse("(long)");
            Assert.Equal("(J)V", ms.ToString());
        }

        [Fact]
        public void TheSharedObjectTypeKeepsNoWildcard()
        {
            // Sets Extends on the object ParseExternal returns for Object. A later parse of a
            // method taking Object must still print it without a '+' prefix.
            SignatureType.ParseExternal("Ljava/lang/Object;").Ancestry = SignatureType.AncestryModifier.Extends;
            Assert.Equal("(Ljava/lang/Object;)V", new MethodSignature("(Ljava/lang/Object;)V").ToString());
        }

        [Fact]
        public void FieldSignatureTurnedOffAndOnIsTheTypeVariableT()
        {
            // Turning Active off and then on leaves ToString at "TT;", the type variable T, not
            // the array of List the signature was built from.
            FieldSignature fs = new FieldSignature("[Ljava/util/List<TT;>;");
            fs.Active = false;
            fs.Active = true;
            Assert.Equal("TT;", fs.ToString());
        }

        /// <summary>
        /// Each row parses the source form into a FieldSignature and expects the internal text and
        /// the same source back. In these rows "?" becomes '*', "? super K" becomes "-TK;", and
        /// single names such as K, V and E in argument positions become type variables, while Gen
        /// and G become classes.
        /// </summary>
        [Theory]
        [InlineData("java.util.List<? extends java.lang.Number>", "Ljava/util/List<+Ljava/lang/Number;>;")]
        [InlineData("java.util.Map<?, ? super K>[]", "[Ljava/util/Map<*-TK;>;")]
        [InlineData("int[][]", "[[I")]
        [InlineData("Gen<K, V, E>.Inner<java.lang.String>", "LGen<TK;TV;TE;>.Inner<Ljava/lang/String;>;")]
        [InlineData("java.util.LinkedList<E>.ListItr", "Ljava/util/LinkedList<TE;>.ListItr;")]
        [InlineData("G<java.lang.String>.Inner.Deep", "LG<Ljava/lang/String;>.Inner.Deep;")]
        public void SourceViewParserReadsTheSourceFormIntoTheSameParts(string source, string text)
        {
            FieldSignature fs = new FieldSignature();
            fs.SourceViewFormatParse(source);
            Assert.Equal(text, fs.ToString());
            Assert.Equal(source, fs.SourceView);
        }

        [Fact]
        public void SourceViewMethodAndClassSignaturesGiveTheInternalForm()
        {
            MethodSignature ms = new MethodSignature();
            // The source form carries neither formal parameters nor a throws list, so the printed
            // signature has neither.
            ms.SourceViewFormatParse("(java.util.Map<K, ? extends V>, T[]) : java.util.List<? super K>");
            Assert.Equal("(Ljava/util/Map<TK;+TV;>;[TT;)Ljava/util/List<-TK;>;", ms.ToString());

            ClassSignature cs = new ClassSignature();
            // The class source form "<T extends A & B> extends S implements I" turns the '&' bound
            // into a ':' interface bound placed after the class bound.
            cs.SourceViewFormatParse("<T extends java.lang.Number & java.lang.Comparable<T>> extends java.lang.Object implements java.util.List<?>");
            Assert.Equal("<T:Ljava/lang/Number;:Ljava/lang/Comparable<TT;>;>Ljava/lang/Object;Ljava/util/List<*>;", cs.ToString());
        }

        /// <summary>
        /// An unknown type code, whether at top level or inside type arguments, makes the field
        /// parser throw GlassException.
        /// </summary>
        [Theory]
        [InlineData("Q")]
        [InlineData("Ljava/util/List<Q;>;")]
        public void MalformedTypeTextThrowsTheParsersException(string text)
        {
            Assert.Throws<GlassException>(() => new FieldSignature(text));
        }

        /// <summary>
        /// The same unknown code in a parameter or return position of method text throws
        /// FormatException instead.
        /// </summary>
        [Theory]
        [InlineData("(Q)V")]
        [InlineData("(I)Q")]
        public void MalformedMethodTextThrowsFormatException(string text)
        {
            Assert.Throws<FormatException>(() => new MethodSignature(text));
        }

        [Fact]
        public void GenericSignaturesSurviveAClassReadAndWrite()
        {
            // TestData.Compile is given a class name and its Java source, and returns the
            // directory that G.class is read from.
            string dir = TestData.Compile("G", "import java.util.*;\n"
                + "public class G<K extends Comparable<K>> {\n"
                + "  Map<? super K, List<?>[]> m;\n"
                + "  public <T extends Exception> String[] f(T t, int[][] a) throws T, java.io.IOException { return null; }\n"
                + "}\n");
            string classFile = System.IO.Path.Combine(dir, "G.class");

            // "before" is javap -v -p output for the compiled file. "after" is javap output for
            // the bytes ModelFileIO writes after loading that file.
            string before = TestData.Run("javap", "-v", "-p", classFile);
            string after = TestData.Javap(ModelFileIO.Instance.SaveTo(ModelFileIO.Instance.LoadBinary(classFile)));

            // These are the signatures of class G, field m and method f. K's only bound is the
            // interface Comparable, hence "K::".
            foreach (string sig in new[] { "<K::Ljava/lang/Comparable<TK;>;>Ljava/lang/Object;", "Ljava/util/Map<-TK;[Ljava/util/List<*>;>;",
                                           "<T:Ljava/lang/Exception;>(TT;[[I)[Ljava/lang/String;^TT;^Ljava/io/IOException;" })
            {
                // javap -v prints each Signature attribute's text after "// ", so each signature
                // must appear both before and after the load and save.
                Assert.Contains("// " + sig, before);
                Assert.Contains("// " + sig, after);
            }
        }

        [Fact]
        public void InnerClassesOfGenericClassesParseAndSurviveAClassReadAndWrite()
        {
            // Checks the inner class of a generic outer as plain text before the class-file round
            // trip.
            Assert.Equal("Lp/H<TT;>.Plain;", new FieldSignature("Lp/H<TT;>.Plain;").ToString());
            string dir = TestData.Compile("H", "public class H<T> {\n"
                + "  class Inner<U> {}\n"
                + "  class Plain {}\n"
                + "  H<T>.Inner<java.util.List<H<T>.Plain>> x;\n"
                + "  <U> H<U>.Inner<U> f(H<String>.Plain p) { return null; }\n"
                + "}\n");
            string classFile = System.IO.Path.Combine(dir, "H.class");

            string after = TestData.Javap(ModelFileIO.Instance.SaveTo(ModelFileIO.Instance.LoadBinary(classFile)));

            // The signature of field x, with the inner class Plain nested as a type argument.
            Assert.Contains("// LH<TT;>.Inner<Ljava/util/List<LH<TT;>.Plain;>;>;", after);
            // The signature of method f; its type parameter U gets the Object bound in the written
            // text.
            Assert.Contains("// <U:Ljava/lang/Object;>(LH<Ljava/lang/String;>.Plain;)LH<TU;>.Inner<TU;>;", after);
        }

        // ---- source-view declarations into models ----

        [Fact]
        public void SourceViewDeclarationsParseIntoMethodAndFieldModels()
        {
            MethodModel mm = new MethodModel();
            // Fills the model's modifier flags, name, descriptor and parameter variable names from
            // a single declaration line.
            SourceViewModelSignatureParser.ParseMethodSourceView("public static void main(java.lang.String[] args)", mm);
            Assert.True(mm.Public);
            Assert.True(mm.Static);
            Assert.Equal("main", mm.Name);
            Assert.Equal("([Ljava/lang/String;)V", mm.Descriptor);
            Assert.Equal("args", Assert.Single(mm.ParameterVariables).Name);

            FieldModel fm = new FieldModel();
            // Flags that the declaration does not name, such as volatile, stay false.
            SourceViewModelSignatureParser.ParseFieldSourceView("private final transient int[][] grid", fm);
            Assert.True(fm.Private);
            Assert.True(fm.Final);
            Assert.True(fm.Transient);
            Assert.False(fm.Volatile);
            Assert.Equal("grid", fm.Name);
            Assert.Equal("[[I", fm.Descriptor);
        }

        [Fact]
        public void MethodSourceViewKeepsItsThrowsList()
        {
            MethodModel mm = new MethodModel();
            // Assigning SourceView parses the declaration. The throws list lands in Throwns in
            // declared order and is printed again at the end of SourceView.
            mm.SourceView = "public void run(java.lang.String s) throws java.io.IOException, java.lang.InterruptedException";
            Assert.Equal(new[] { "java.io.IOException", "java.lang.InterruptedException" }, mm.Throwns);
            Assert.EndsWith("throws java.io.IOException, java.lang.InterruptedException", mm.SourceView);
        }

        [Fact]
        public void ConstructorSourceViewKeepsItsParameters()
        {
            MethodModel mm = new MethodModel();
            // A declaration with no return type before its name is read as a constructor: JVM name
            // <init> and a void return. Generic arguments are erased in the descriptor.
            SourceViewModelSignatureParser.ParseMethodSourceView("public Foo(int a, java.util.Map<String, T> b)", mm);
            Assert.True(mm.Constructor);
            Assert.Equal("<init>", mm.JVMName);
            Assert.Equal("(ILjava/util/Map;)V", mm.Descriptor);
            Assert.Equal(new[] { "a", "b" }, mm.ParameterVariables.Select(v => v.Name));
        }

        [Theory]
        [InlineData("private java.util.Map$Entry<java.lang.String, java.lang.Integer> entry", "entry", "Ljava/util/Map$Entry;",
                    "public java.util.Map$Entry<K, V> next(java.util.Map$Entry<K, V> entry, int count)", "next", "(Ljava/util/Map$Entry;I)Ljava/util/Map$Entry;")]
        [InlineData("private long a", "a", "J", "public long add(long a, int b)", "add", "(JI)J")]
        public void SourceViewsKeepBinaryNamesAndTheMethodFindsItsParametersByName(string fieldSource, string fieldName, string fieldDescriptor,
                                                                                    string methodSource, string methodName, string methodDescriptor)
        {
            FieldModel fm = new FieldModel();
            // Assigning SourceView fills the name and an erased descriptor. The '$' of the nested
            // Map$Entry name is kept as written.
            fm.SourceView = fieldSource;
            Assert.Equal(fieldName, fm.Name);
            Assert.Equal(fieldDescriptor, fm.Descriptor);

            MethodModel mm = new MethodModel();
            mm.SourceView = methodSource;
            Assert.Equal(methodName, mm.Name);
            Assert.Equal(methodDescriptor, mm.Descriptor);
            // The field is named as the method's first parameter.
            Assert.Same(mm.ParameterVariables[0], mm.GetVariable(fieldName));
            // GetVariable also finds the second parameter by its own name.
            Assert.Same(mm.ParameterVariables[1], mm.GetVariable(mm.ParameterVariables[1].Name));
        }

        [Theory]
        [InlineData("private int")]
        [InlineData("")]
        public void FieldSourceViewWithoutTypeOrNameIsRefused(string text)
        {
            // "private int" has a type but no name, and the empty string has neither; both are
            // refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => SourceViewModelSignatureParser.ParseFieldSourceView(text, new FieldModel()));
        }

        // ---- descriptors and names ----

        [Fact]
        public void DescriptorsAndNamesConvert()
        {
            // DecodeMethod takes the parameter list and the return type in source form and builds
            // the descriptor. The next line runs the reverse through MethodSignature.
            Assert.Equal("([Ljava/lang/String;J)V", DescriptorGenerator.DecodeMethod("(java.lang.String[], long)", "void"));
            Assert.Equal("(java.lang.String[], long) : void", new MethodSignature("([Ljava/lang/String;J)V").SourceView);
            // Class names convert between dotted and slashed forms.
            Assert.Equal("java.util.Map", GlassUtils.ExternalClassName("java/util/Map"));
            Assert.Equal("java/util/Map", GlassUtils.InternalClassName("java.util.Map"));
            // "int" looks up INT_TYPE, and FindArrayType maps BOOLEAN_TYPE back to "boolean".
            Assert.Equal(GlassUtils.INT_TYPE, GlassUtils.LookupArrayType("int"));
            Assert.Equal("boolean", GlassUtils.FindArrayType(GlassUtils.BOOLEAN_TYPE));
            Assert.True(GlassUtils.IsPrimitiveType("boolean"));
            // The Foundation helper agrees that boolean is primitive.
            Assert.True(RENSAREN.VALMELOR.LookingGlass.Foundation.BCEUtils.IsPrimitiveType("boolean"));
        }

        [Fact]
        public void FoundationDescriptorOfAShortIsS()
        {
            // Passing a short value yields the descriptor "S".
            Assert.Equal("S", RENSAREN.VALMELOR.LookingGlass.Foundation.DescriptorUtilities.Generate((short)7));
        }

        [Fact]
        public void MethodDescriptorSplitsArrayAndClassArguments()
        {
            // Array prefixes stay attached to their element type, so "[[Ljava/util/List;" is one
            // parameter. The "[D" return has one dimension.
            MethodDescriptor md = new MethodDescriptor("(I[JLjava/lang/String;[[Ljava/util/List;)[D");
            Assert.Equal(new[] { "I", "[J", "Ljava/lang/String;", "[[Ljava/util/List;" }, md.GetParameters().Select(p => p.ToString()));
            Assert.Equal(1, md.GetReturns().Dimensions);
            // Parameters are named var1, var2 by position. With the flag true, the last array
            // parameter is printed as varargs with "...".
            Assert.Equal("(java.lang.String[]  var1)", GlassUtils.FindSourceView("([Ljava/lang/String;)V", false));
            Assert.Equal("(int var1, java.lang.String...  var2)", GlassUtils.FindSourceView("(I[Ljava/lang/String;)V", true));
            Assert.Equal("java.lang.String[][]", GlassUtils.FindFieldSourceView("[[Ljava/lang/String;"));
        }

        /// <summary>
        /// AdjustInstruction prefixes the instruction with the selector letter. Arrays select 'a',
        /// J selects 'l', and Z selects 'i' as int does. V selects '\0' and leaves "return"
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData("[I", "load", "aload", 'a')]
        [InlineData("J", "store", "lstore", 'l')]
        [InlineData("Z", "load", "iload", 'i')]
        [InlineData("V", "return", "return", '\0')]
        public void InstructionSelectorsFollowTheTypeCode(string descriptor, string instruction, string adjusted, char selected)
        {
            Assert.Equal(adjusted, GlassUtils.AdjustInstruction(descriptor, instruction));
            Assert.Equal(selected, GlassUtils.InstructionSelector(descriptor));
        }
    }
}
