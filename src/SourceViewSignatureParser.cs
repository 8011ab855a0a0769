/*
 * Parses generic signatures written in source syntax, such as "Map<K, List<V>>" or "<T extends
 * Comparable<T>> extends Base<T> implements Runnable", into SignatureType trees and the class,
 * field, method and variable signature objects that hold them. ParseSignatureType is the core: it
 * peels off wildcard bounds and array suffixes, separates the generic arguments and calls itself
 * on each one. The other public methods split their text at top-level commas, '&', parentheses or
 * keywords and hand each piece to it. Every split counts '<' and '>' depth so that separators
 * inside generic arguments are left alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public static class SourceViewSignatureParser
    {
        /// <summary>
        /// Every call first resets dimension, code, ancestry and arguments, so a blank definition
        /// leaves an int-coded type with no arguments; Name is not reset here and keeps any earlier
        /// value.
        /// </summary>
        public static void ParseSignatureType(string definition, SignatureType st)
        {
            string text = string.Empty;
            string templateArgs = null;
            int ltPos;

            st.Dimension = 0;
            st.DescriptorCode = DescriptorCode.INTEGER;
            st.Ancestry = SignatureType.AncestryModifier.None;
            st.TemplateTypes = new List<SignatureType>();

            if (string.IsNullOrWhiteSpace(definition))
            {
                return;
            }

            text = definition.Trim();

            // Handle wildcards: ? extends ..., ? super ..., ?
            if (text.StartsWith("?"))
            {
                // For "? extends Number" the ancestry becomes Extends and parsing continues on
                // "Number", so the bound's own name, arrays and arguments fill this same st.
                text = text.Substring(1).Trim();
                // "extends " and "super " need the trailing space, so "?extendsFoo" falls to the
                // bare-wildcard branch and becomes the unbounded wildcard.
                if (text.StartsWith("extends "))
                {
                    st.Ancestry = SignatureType.AncestryModifier.Extends;
                    text = text.Substring("extends ".Length).Trim();
                }
                else if (text.StartsWith("super "))
                {
                    st.Ancestry = SignatureType.AncestryModifier.Superclass;
                    text = text.Substring("super ".Length).Trim();
                }
                else
                {
                    // a bare wildcard is the unbounded wildcard, '*' in internal form
                    st.DescriptorCode = (DescriptorCode)'*';
                    st.Name = "?";
                    return;
                }
            }

            // Array suffixes are stripped from the end before arguments are looked for:
            // "List<String>[][]" gives Dimension 2 and continues with "List<String>".
            while (text.EndsWith("[]"))
            {
                st.Dimension++;
                text = text.Substring(0, text.Length - 2).Trim();
            }

            ltPos = text.IndexOf('<');
            if (ltPos >= 0)
            {
                // With no matching '>', templateArgs stays null and the whole text, '<' included,
                // becomes the object's name below.
                int gtPos = FindMatchingClose(text, ltPos);
                // An inner class of a generic class, "Outer<K>.Inner<V>", keeps the outer type with
                // its arguments, in internal form, in its internal name, as javac writes it.
                if (gtPos > ltPos && text.Substring(gtPos + 1).StartsWith("."))
                {
                    // The outer part is parsed from the text up to its closing '>', and the inner
                    // part from just past the '.', so "Outer<K>.Inner<V>" gives "Outer<K>" and
                    // "Inner<V>".
                    SignatureType outerType = new SignatureType();
                    SignatureType innerType = new SignatureType();
                    ParseSignatureType(text.Substring(0, gtPos + 1), outerType);
                    ParseSignatureType(text.Substring(gtPos + 2), innerType);
                    // The names after the outer type are simple names, joined by '.' up to their own arguments.
                    string innerName = innerType.InternalName;
                    int innerArgsPos = innerName.IndexOf('<');
                    if (innerArgsPos < 0)
                    {
                        innerArgsPos = innerName.Length;
                    }
                    st.DescriptorCode = DescriptorCode.OBJECT;
                    // The outer type's string form loses its first character and any trailing ';'
                    // before the inner name is appended; this branch returns with the inner
                    // arguments and skips the name switch.
                    st.InternalName = outerType.ToString().TrimEnd(';').Substring(1) + "." + innerName.Substring(0, innerArgsPos).Replace('/', '.') + innerName.Substring(innerArgsPos);
                    st.TemplateTypes = innerType.TemplateTypes;
                    return;
                }
                if (gtPos > ltPos)
                {
                    // For "Map<String, List<Integer>>" the arguments text is "String,
                    // List<Integer>" and the base name is Map.
                    templateArgs = text.Substring(ltPos + 1, gtPos - ltPos - 1);
                    text = text.Substring(0, ltPos).Trim();
                }
            }

            switch (text)
            {
                case "byte": st.DescriptorCode = DescriptorCode.BYTE; st.Name = "byte"; break;
                case "short": st.DescriptorCode = DescriptorCode.SHORT; st.Name = "short"; break;
                case "int": st.DescriptorCode = DescriptorCode.INTEGER; st.Name = "int"; break;
                case "long": st.DescriptorCode = DescriptorCode.LONG; st.Name = "long"; break;
                case "float": st.DescriptorCode = DescriptorCode.FLOAT; st.Name = "float"; break;
                case "double": st.DescriptorCode = DescriptorCode.DOUBLE; st.Name = "double"; break;
                case "char": st.DescriptorCode = DescriptorCode.CHAR; st.Name = "char"; break;
                case "boolean": st.DescriptorCode = DescriptorCode.BOOLEAN; st.Name = "boolean"; break;
                case "void": st.DescriptorCode = DescriptorCode.VOID; st.Name = "void"; break;
                default:
                    // Names that are not primitives become OBJECT, or TYPEVAR when IsTypeVariable
                    // accepts them; qualified names keep their dots, as in "java.util.List".
                    if (IsTypeVariable(text))
                    {
                        st.DescriptorCode = DescriptorCode.TYPEVAR;
                        st.Name = text;
                    }
                    else
                    {
                        st.DescriptorCode = DescriptorCode.OBJECT;
                        st.Name = text;
                    }
                    break;
            }

            if (templateArgs != null)
            {
                // Arguments split at top-level commas are parsed recursively in order, and empty
                // pieces are skipped. "String, List<Integer>" adds two arguments, the second with
                // one argument of its own.
                string[] args = SeparateSourceTemplateArgs(templateArgs);
                foreach (string arg in args)
                {
                    string a = arg.Trim();
                    if (a.Length > 0)
                    {
                        SignatureType templateST = new SignatureType();
                        ParseSignatureType(a, templateST);
                        st.TemplateTypes.Add(templateST);
                    }
                }
            }
        }

        /// <summary>
        /// A blank definition only marks cs inactive and leaves its earlier contents; otherwise cs
        /// is cleared before the formal parameters and the heritage are parsed.
        /// </summary>
        public static void ParseClassSignature(string definition, ClassSignature cs)
        {
            string text = string.Empty;
            string formal = null;
            string heritage = string.Empty;
            int gtPos;

            if (string.IsNullOrWhiteSpace(definition))
            {
                cs.active = false;
                return;
            }

            cs.Clear();
            cs.active = true;
            text = definition.Trim();

            // Extract leading formal type parameters
            if (text.StartsWith("<"))
            {
                // For "<T extends Comparable<T>> extends Base<T>" the formal text is "T extends
                // Comparable<T>" and the heritage is "extends Base<T>"; without a matching '>' the
                // whole text is treated as heritage.
                gtPos = FindMatchingClose(text, 0);
                if (gtPos > 0)
                {
                    formal = text.Substring(1, gtPos - 1);
                    heritage = text.Substring(gtPos + 1).Trim();
                }
                else
                {
                    heritage = text;
                }
            }
            else
            {
                heritage = text;
            }

            if (formal != null)
            {
                ParseSourceFormalParameters(formal, cs);
            }

            ParseSourceHeritage(heritage, cs);
        }

        /// <summary>
        /// As with class signatures, a blank definition only clears the active flag; otherwise the
        /// trimmed text fills expandedType after a Clear.
        /// </summary>
        public static void ParseFieldSignature(string definition, FieldSignature fs)
        {
            if (string.IsNullOrWhiteSpace(definition))
            {
                fs.active = false;
                return;
            }

            fs.Clear();
            ParseSignatureType(definition.Trim(), fs.expandedType);
            fs.active = true;
        }

        /// <summary>
        /// Expects the form "(param, param) : return". Parameters are separated at top-level
        /// commas, and the return type is read only after a ':' that follows the closing
        /// parenthesis. For "(int, List&lt;String&gt;) : void" it adds int and List&lt;String&gt;
        /// and sets void. Blank text, a missing '(' or an unclosed ')' returns after the Clear
        /// without setting active.
        /// </summary>
        public static void ParseMethodSignature(string definition, MethodSignature ms)
        {
            string text = string.Empty;
            int parenOpen, parenClose;
            string paramTypes;
            string returnPart;
            string returnTypeText = string.Empty;
            int colonPos;

            ms.Clear();

            if (string.IsNullOrWhiteSpace(definition))
            {
                return;
            }

            text = definition.Trim();

            // The opening parenthesis is found by a plain search, while the closing one is
            // searched for outside angle brackets in the text after it.
            parenOpen = text.IndexOf('(');
            if (parenOpen < 0)
            {
                return;
            }

            parenClose = IndexOfOutsideAngles(text.Substring(parenOpen + 1), ')');
            if (parenClose < 0)
            {
                return;
            }

            // Adjust to absolute position
            parenClose = parenOpen + 1 + parenClose;

            paramTypes = text.Substring(parenOpen + 1, parenClose - parenOpen - 1).Trim();
            returnPart = text.Substring(parenClose + 1).Trim();

            // The return type follows ':'
            colonPos = returnPart.IndexOf(':');
            // Text after ')' with no ':' gives no return type, leaving returnType as Clear left
            // it.
            if (colonPos >= 0)
            {
                returnTypeText = returnPart.Substring(colonPos + 1).Trim();
            }

            // Parse parameter types
            if (!string.IsNullOrWhiteSpace(paramTypes))
            {
                List<string> parms = SplitTopLevelCommas(paramTypes);
                foreach (string parm in parms)
                {
                    string p = parm.Trim();
                    if (p.Length > 0)
                    {
                        SignatureType st = new SignatureType();
                        ParseSignatureType(p, st);
                        ms.typesList.Add(st);
                    }
                }
            }

            // Parse return type
            if (!string.IsNullOrWhiteSpace(returnTypeText))
            {
                SignatureType retType = new SignatureType();
                ParseSignatureType(returnTypeText, retType);
                ms.returnType = retType;
            }

            ms.active = true;
        }

        /// <summary>
        /// Only null or empty text clears vs; whitespace-only text reaches ParseSignatureType,
        /// which returns its reset defaults, and vs still becomes active.
        /// </summary>
        public static void ParseVariableSignature(string definition, VariableSignature vs)
        {
            if (string.IsNullOrEmpty(definition))
            {
                vs.Clear();
                return;
            }

            SignatureType st = new SignatureType();
            ParseSignatureType(definition, st);
            vs.accessType = st;
            vs.active = true;
        }

        // ---- Private helper methods ----

        private static void ParseSourceFormalParameters(string formalSection, ClassSignature cs)
        {
            if (string.IsNullOrWhiteSpace(formalSection))
            {
                return;
            }

            // The list is cleared only when there is text to parse, so "K, V extends
            // Comparable<V>" leaves exactly two parameters, K and V.
            List<string> parms = SplitTopLevelCommas(formalSection);
            cs.FormalTypeParameters.Clear();

            foreach (string raw in parms)
            {
                string p = raw.Trim();
                if (p.Length > 0)
                {
                    FormalTypeParameter fp = BuildFormalTypeParameter(p);
                    cs.AddFormalTypeParameter(fp);
                }
            }
        }

        /// <summary>
        /// Splits at the first top-level "implements": for "extends Base&lt;T&gt; implements A,
        /// B&lt;T&gt;" the superclass is Base&lt;T&gt; and the interfaces are A and B&lt;T&gt;. The
        /// superclass text may omit "extends ", and the interface list is cleared only when
        /// interfaces are present.
        /// </summary>
        private static void ParseSourceHeritage(string heritage, ClassSignature cs)
        {
            string superPart = string.Empty;
            string ifacePart = string.Empty;
            string h = string.Empty;
            int implPos;

            if (string.IsNullOrWhiteSpace(heritage))
            {
                return;
            }

            h = heritage.Trim();

            // Separate superclass from implements
            implPos = FindTopLevelKeyword(h, "implements");

            if (implPos >= 0)
            {
                superPart = h.Substring(0, implPos).Trim();
                ifacePart = h.Substring(implPos + "implements".Length).Trim();
            }
            else
            {
                superPart = h;
            }

            // Superclass
            if (!string.IsNullOrWhiteSpace(superPart))
            {
                string sp = superPart;
                if (sp.StartsWith("extends "))
                {
                    sp = sp.Substring("extends ".Length).Trim();
                }

                if (sp.Length > 0)
                {
                    SignatureType st = new SignatureType();
                    ParseSignatureType(sp, st);
                    cs.SuperClass = st;
                }
            }

            // Super interfaces
            if (!string.IsNullOrWhiteSpace(ifacePart))
            {
                List<string> parts = SplitTopLevelCommas(ifacePart);
                cs.SuperInterfaces.Clear();
                foreach (string part in parts)
                {
                    string trimmed = part.Trim();
                    if (trimmed.Length > 0)
                    {
                        SignatureType st = new SignatureType();
                        ParseSignatureType(trimmed, st);
                        cs.AddSuperInterface(st);
                    }
                }
            }
        }

        /// <summary>
        /// The first space outside brackets separates the identifier from the bounds: "T extends
        /// Foo &amp; Bar&lt;T&gt;" gives Id T, class bound Foo and one interface bound
        /// Bar&lt;T&gt;, while "T" alone gets only an Id. Only a space character splits, so a tab
        /// leaves the whole text as the Id. Bounds without an "extends " prefix are parsed as they
        /// stand.
        /// </summary>
        private static FormalTypeParameter BuildFormalTypeParameter(string paramDef)
        {
            FormalTypeParameter fp = new FormalTypeParameter();
            string text = paramDef.Trim();
            int spacePos;
            string bounds = string.Empty;
            List<string> boundParts = null;

            // Split on first whitespace: "T extends Foo & Bar"
            spacePos = IndexOfOutsideAngles(text, ' ');
            if (spacePos < 0)
            {
                fp.Id = text;
                return fp;
            }

            fp.Id = text.Substring(0, spacePos).Trim();
            bounds = text.Substring(spacePos).Trim();

            if (bounds.StartsWith("extends "))
            {
                bounds = bounds.Substring("extends ".Length).Trim();
            }

            // Split bounds on & (top-level)
            boundParts = SplitOnAmpersand(bounds);

            if (boundParts.Count == 0)
            {
                return fp;
            }

            // First bound is the class bound
            SignatureType classBound = new SignatureType();
            ParseSignatureType(boundParts[0].Trim(), classBound);
            fp.ClassBound = classBound;

            // Remaining bounds are interface bounds
            fp.InterfaceBound = new List<SignatureType>();
            // The list is assigned fresh just before this loop, so a single class bound leaves it
            // empty.
            for (int idx = 1; idx < boundParts.Count; idx++)
            {
                SignatureType ifBound = new SignatureType();
                ParseSignatureType(boundParts[idx].Trim(), ifBound);
                fp.InterfaceBound.Add(ifBound);
            }

            return fp;
        }

        /// <summary>
        /// Returns the pieces from SplitTopLevelCommas as an array, with the same handling of empty
        /// pieces.
        /// </summary>
        private static string[] SeparateSourceTemplateArgs(string args)
        {
            return SplitTopLevelCommas(args).ToArray();
        }

        /// <summary>
        /// Pieces are trimmed and only top-level commas split them, so "A&lt;B, C&gt;, D" gives
        /// "A&lt;B, C&gt;" and "D". An empty middle piece stays as "". A trailing comma adds
        /// nothing, unless spaces follow it, which add "", so callers skip empty pieces.
        /// </summary>
        private static List<string> SplitTopLevelCommas(string input)
        {
            List<string> results = new List<string>();
            StringBuilder current = new StringBuilder();
            int angleDepth = 0;

            foreach (char c in input)
            {
                if (c == '<')
                {
                    angleDepth++;
                    current.Append(c);
                }
                else if (c == '>')
                {
                    angleDepth--;
                    current.Append(c);
                }
                else if (c == ',' && angleDepth == 0)
                {
                    results.Add(current.ToString().Trim());
                    current.Length = 0;
                }
                else
                {
                    current.Append(c);
                }
            }

            if (current.Length > 0)
            {
                results.Add(current.ToString().Trim());
            }

            return results;
        }

        /// <summary>
        /// Same depth-tracking split as SplitTopLevelCommas but on '&amp;', so "Foo &amp; Bar&lt;A
        /// &amp; B&gt;" gives "Foo" and "Bar&lt;A &amp; B&gt;".
        /// </summary>
        private static List<string> SplitOnAmpersand(string input)
        {
            List<string> results = new List<string>();
            StringBuilder current = new StringBuilder();
            int angleDepth = 0;

            foreach (char c in input)
            {
                if (c == '<')
                {
                    angleDepth++;
                    current.Append(c);
                }
                else if (c == '>')
                {
                    angleDepth--;
                    current.Append(c);
                }
                else if (c == '&' && angleDepth == 0)
                {
                    results.Add(current.ToString().Trim());
                    current.Length = 0;
                }
                else
                {
                    current.Append(c);
                }
            }

            if (current.Length > 0)
            {
                results.Add(current.ToString().Trim());
            }

            return results;
        }

        /// <summary>
        /// Same matching as in the model parser: the index of the '&gt;' balancing the '&lt;' at
        /// openPos, or -1; for "Outer&lt;K&lt;V&gt;&gt;.Inner" from 5 it returns 10.
        /// </summary>
        private static int FindMatchingClose(string text, int openPos)
        {
            int depth = 0;
            int result = -1;
            for (int i = openPos; i < text.Length; i++)
            {
                if (text[i] == '<')
                {
                    depth++;
                }
                else if (text[i] == '>')
                {
                    depth--;
                    if (depth == 0)
                    {
                        result = i;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Angle characters never match, and the depth count skips anything inside them: for
        /// "Map&lt;K, V&gt; x" a search for ',' returns -1 and a search for ' ' returns 9.
        /// </summary>
        private static int IndexOfOutsideAngles(string text, char target)
        {
            int depth = 0;
            int result = -1;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '<')
                {
                    depth++;
                }
                else if (text[i] == '>')
                {
                    depth--;
                }
                else if (depth == 0 && text[i] == target)
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Matches the keyword ordinally at bracket depth 0 with no letter or digit on either side,
        /// so "extends Foo implements Bar" returns 12, while "Fooimplements" or text inside
        /// brackets does not match.
        /// </summary>
        private static int FindTopLevelKeyword(string text, string keyword)
        {
            int depth = 0;
            int result = -1;
            int len = keyword.Length;

            for (int i = 0; i <= text.Length - len; i++)
            {
                if (text[i] == '<')
                {
                    depth++;
                    continue;
                }
                if (text[i] == '>')
                {
                    depth--;
                    continue;
                }
                if (depth == 0)
                {
                    if (string.Compare(text, i, keyword, 0, len, StringComparison.Ordinal) == 0)
                    {
                        // Verify word boundary before
                        bool beforeOk = (i == 0) || !char.IsLetterOrDigit(text[i - 1]);
                        // Verify word boundary after
                        bool afterOk = (i + len >= text.Length) || !char.IsLetterOrDigit(text[i + len]);
                        if (beforeOk && afterOk)
                        {
                            result = i;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        private static bool IsTypeVariable(string name)
        {
            // Heuristic: an unqualified name made only of uppercase letters is taken as a type variable
            bool result = false;
            // So "T", "K" and also "URL" count as type variables, while "T1", "Foo" and "a.B" do
            // not, and empty text never does.
            if (!string.IsNullOrEmpty(name) && !name.Contains("."))
            {
                result = true;
                foreach (char c in name)
                {
                    if (!char.IsUpper(c))
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }
    }
}
