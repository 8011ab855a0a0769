/*
 * Reads a field or method declaration written as Java source and fills a FieldModel or MethodModel
 * from it. Both entry points split the text with Tokenize, skip everything between angle brackets
 * and record modifier keywords as flags. They also count identifiers, so the first one outside
 * brackets is a type and the second a name. The method parser also builds a parameter descriptor
 * string, the return type, the parameter names and the thrown types, then hands descriptor and
 * return type to GlassUtils.GenMethodDescriptor before renaming the parameter variables. A missing
 * type or name raises ArgumentException after any flags already seen have been set on the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public static class SourceViewModelSignatureParser
    {
        /// <summary>
        /// Only the first two identifiers outside angle brackets count, as type and name, and later
        /// ones such as an initializer value are ignored. Every '[' adds one dimension wherever it
        /// stands, so "int[] a" and "int a[]" both give dimension 1, and "List&lt;String&gt; names"
        /// gives type List with dimension 0.
        /// </summary>
        public static void ParseFieldSourceView(string text, FieldModel fm)
        {
            List<SourceSigToken> tokens = Tokenize(text);
            string type = null;
            string id = null;
            int qualifiers = 0;
            int dim = 0, templatedepth = 0;
            Class cls = null;

            for (int n = 0; n < tokens.Count; n++)
            {
                SourceSigToken t = tokens[n];

                // Skip tokens inside angle brackets (generic type arguments)
                if (t.Id == SourceSigToken.TType.OPEN_ANGLE) { templatedepth++; continue; }
                if (t.Id == SourceSigToken.TType.CLOSE_ANGLE) { templatedepth--; continue; }
                if (templatedepth > 0) { continue; }

                switch (t.Id)
                {
                    // synchronized is accepted but sets nothing; keywords with no case here, such
                    // as native, fall through the switch and are ignored.
                    case SourceSigToken.TType.SYNCHRONIZED: continue;
                    case SourceSigToken.TType.PUBLIC: fm.Public = true; continue;
                    case SourceSigToken.TType.PRIVATE: fm.Private = true; continue;
                    case SourceSigToken.TType.PROTECTED: fm.Protected = true; continue;
                    case SourceSigToken.TType.STATIC: fm.Static = true; continue;
                    case SourceSigToken.TType.FINAL: fm.Final = true; continue;
                    case SourceSigToken.TType.VOLATILE: fm.Volatile = true; continue;
                    case SourceSigToken.TType.TRANSIENT: fm.Transient = true; continue;
                    case SourceSigToken.TType.OPEN_BRC: dim++; continue;
                    case SourceSigToken.TType.IDENTIFIER:
                        qualifiers++;

                        if (qualifiers == 1)
                        {
                            type = t.Text;
                        }

                        if (qualifiers == 2)
                        {
                            id = t.Text;
                        }

                        break;
                }
            }

            if (type == null)
            {
                throw new ArgumentException("Field type missing from signature.");
            }

            if (id == null)
            {
                throw new ArgumentException("Field name missing from signature.");
            }

            // The class is made from the bare type name, with generic arguments already dropped,
            // and then takes the counted dimensions.
            cls = Class.ForName(type);
            cls.Dimensions = dim;
            fm.Class = cls;
            fm.Name = id;
        }

        /// <summary>
        /// Tokens are read in one pass whose state is qualifiers, the identifiers counted since the
        /// last reset, parmsState for inside the parentheses, and exceptionState for after throws.
        /// </summary>
        public static void ParseMethodSourceView(string text, MethodModel mm)
        {
            string rawText = text != null ? text.Trim() : string.Empty;

            // Strip leading formal type parameters: <T> or <K, V> etc.
            if (rawText.StartsWith("<"))
            {
                // An unbalanced '<' leaves the text as it is; its bracket token then never closes,
                // every later token is skipped, and the method ends with the missing-type
                // exception.
                int closeAngle = FindMatchingClose(rawText, 0);
                if (closeAngle > 0)
                {
                    rawText = rawText.Substring(closeAngle + 1).Trim();
                }
            }

            List<SourceSigToken> tokens = Tokenize(rawText);
            string type = null;
            string id = null;
            string name = null;
            int dim = 0, templatedepth = 0;
            int qualifiers = 0, exceptionState = 0;
            int dimTemp;
            bool parmsState = false;
            SourceSigToken prevToken = null;
            StringBuilder parmDescBuilder = new StringBuilder();
            StringBuilder returnTypeBuilder = new StringBuilder();
            string returnType = null;
            bool isConstructor = false;
            List<string> parmNamesList = new List<string>();
            List<string> throwsList = new List<string>();

            for (int n = 0; n < tokens.Count; n++)
            {
                SourceSigToken curToken = tokens[n];

                // Do not process tokens within angle brackets
                if (curToken.Id == SourceSigToken.TType.OPEN_ANGLE) { templatedepth++; prevToken = curToken; continue; }
                // prevToken still advances over bracketed tokens, so after "List<String>" the
                // previous token is the '>' mark.
                if (curToken.Id == SourceSigToken.TType.CLOSE_ANGLE) { templatedepth--; prevToken = curToken; continue; }
                if (templatedepth > 0) { prevToken = curToken; continue; }

                // Once "throws" is seen, each remaining identifier names one thrown exception.
                if (exceptionState != 0)
                {
                    // Commas and other marks after throws are dropped, and prevToken stops
                    // advancing because nothing more is built from it.
                    if (curToken.Id == SourceSigToken.TType.IDENTIFIER) throwsList.Add(curToken.Text);
                }
                else
                {
                    switch (curToken.Id)
                    {
                        case SourceSigToken.TType.PUBLIC: mm.Public = true; break;
                        case SourceSigToken.TType.PRIVATE: mm.Private = true; break;
                        case SourceSigToken.TType.PROTECTED: mm.Protected = true; break;
                        case SourceSigToken.TType.STATIC: mm.Static = true; break;
                        case SourceSigToken.TType.FINAL: mm.Final = true; break;
                        case SourceSigToken.TType.SYNCHRONIZED: mm.Synchronized = true; break;
                        case SourceSigToken.TType.NATIVE: mm.Native = true; break;
                        case SourceSigToken.TType.ABSTRACT: mm.Abstract = true; break;
                        case SourceSigToken.TType.STRICT: mm.Strict = true; break;
                        case SourceSigToken.TType.VARARG: mm.Vararg = true; break;
                        case SourceSigToken.TType.OPEN_BRC: dim++; break;
                        // A comma starts the next parameter: its type and name count from 1 again,
                        // and its brackets from 0.
                        case SourceSigToken.TType.COMMA:
                            dim = 0;
                            qualifiers = 0;
                            break;
                        case SourceSigToken.TType.OPEN_PRN:
                            parmsState = true;

                            // One identifier before '(' means the name sat where a return type
                            // would be, as in "public Foo(int a)": Foo becomes the name and the
                            // return type is void.
                            if (qualifiers == 1)
                            {
                                // No explicit return type: this is a constructor
                                isConstructor = true;
                                returnType = "void";
                                id = type;
                                // The parameter list counts its own type and name pairs from 1.
                                qualifiers = 0;
                            }

                            break;
                        case SourceSigToken.TType.CLOSE_PRN:
                            parmsState = false;
                            // The closing mark is added here because parmsState is already false
                            // when the append block below runs.
                            parmDescBuilder.Append(")");
                            break;
                        case SourceSigToken.TType.THROWS: parmsState = false; exceptionState = 1; break;
                        case SourceSigToken.TType.IDENTIFIER:
                            qualifiers++;

                            if (qualifiers == 1)
                            {
                                type = curToken.Text;
                            }

                            // For "public int[] sum(int a)" the second identifier, sum, is the
                            // name; the return type becomes int plus one "[]" per counted bracket,
                            // giving int[], and the counters reset so the parameter list starts
                            // afresh. Once returnType is set, later second identifiers are only
                            // parameter names.
                            if (qualifiers == 2)
                            {
                                name = curToken.Text;

                                if (id == null)
                                {
                                    id = name;
                                }

                                if (returnType == null)
                                {
                                    dimTemp = dim;
                                    dim = 0;
                                    returnTypeBuilder.Append(type);

                                    for (int x = 0; x < dimTemp; x++)
                                    {
                                        returnTypeBuilder.Append("[]");
                                    }

                                    qualifiers = 0;
                                    returnType = returnTypeBuilder.ToString();
                                }
                            }

                            break;
                    }

                    // Inside the parentheses every parameter type and every mark is copied, and
                    // names are collected separately. A space goes before each identifier that
                    // follows anything but ',' or '(', so "(int a, String b)" builds "(int ,String
                    // )" with names a and b. "(List<String> x)" builds "(List )" because bracketed
                    // tokens never reach this block.
                    if (parmsState)
                    {
                        if (prevToken != null && prevToken.Id != SourceSigToken.TType.COMMA && prevToken.Id != SourceSigToken.TType.OPEN_PRN && curToken.Id == SourceSigToken.TType.IDENTIFIER)
                        {
                            parmDescBuilder.Append(" ");
                        }

                        if (curToken.Id == SourceSigToken.TType.IDENTIFIER)
                        {
                            if (qualifiers == 1)
                            {
                                parmDescBuilder.Append(curToken.Text);
                            }

                            if (qualifiers == 2)
                            {
                                parmNamesList.Add(curToken.Text);
                            }
                        }
                        else
                        {
                            parmDescBuilder.Append(curToken.Text);
                        }
                    }

                    prevToken = curToken;
                }
            }

            if (type == null)
            {
                throw new ArgumentException("Method type missing from signature.");
            }

            if (id == null)
            {
                throw new ArgumentException("Method name missing from signature.");
            }

            // The descriptor must be set before the renaming below, since the renaming reads the
            // parameter variables its setter produced.
            mm.Constructor = isConstructor;
            mm.Descriptor = GlassUtils.GenMethodDescriptor(parmDescBuilder.ToString(), returnType);
            mm.Name = id;
            mm.Throwns = throwsList;

            // The descriptor setter named the parameters arg0, arg1...; the parsed names replace them,
            // and setting the variables again keys the method's name lookup by the new names.
            List<VariableModel> parmVars = mm.ParameterVariables;
            mm.parmNames.Clear();
            // Assumes the descriptor yielded at least as many parameter variables as there are
            // parsed names; an extra name would index past the list and throw.
            for (int p = 0; p < parmNamesList.Count; p++)
            {
                mm.parmNames.Add(parmNamesList[p]);
                parmVars[p].Name = parmNamesList[p];
            }
            mm.Variables = mm.Variables;
        }

        /// <summary>
        /// Splits into runs of letters, digits, '.', '_' and '$' plus single-character punctuation
        /// tokens; whitespace only separates and is dropped.
        /// </summary>
        static List<SourceSigToken> Tokenize(string text)
        {
            List<SourceSigToken> tokens = new List<SourceSigToken>();
            StringBuilder ids = new StringBuilder();
            int n = 0;

            if (string.IsNullOrEmpty(text))
            {
                return tokens;
            }

            foreach (char c in text)
            {
                // We allow the binary name of the field type to be specified as a qualifier
                // This is less than the fully specified canonical name (Class.getCanonicalName)
                if (char.IsLetterOrDigit(c) || (c == '.') || (c == '_') || (c == '$'))
                {
                    ids.Append(c);

                    // Flushing on the last character and then emptying the builder keeps the check
                    // after the loop from adding the same run twice.
                    if (n == (text.Length - 1))
                    {
                        tokens.Add(new SourceSigToken(ids.ToString()));
                        ids.Length = 0;
                    }
                }
                else
                {
                    if (ids.Length > 0)
                    {
                        tokens.Add(new SourceSigToken(ids.ToString()));
                        ids.Length = 0;
                    }

                    if (!char.IsWhiteSpace(c))
                    {
                        // A mark not in the reserved list, such as '@' or '&', becomes a
                        // one-character IDENTIFIER token; for example "int[] a" yields int, [, ],
                        // a.
                        tokens.Add(new SourceSigToken(c.ToString()));
                    }
                }

                n++;
            }

            if (ids.Length > 0)
            {
                tokens.Add(new SourceSigToken(ids.ToString()));
            }

            return tokens;
        }

        /// <summary>
        /// Returns the index of the '&gt;' that closes the '&lt;' at openPos, or -1 if the brackets
        /// never balance; for "&lt;K, V&gt; void m()" it returns 5.
        /// </summary>
        private static int FindMatchingClose(string text, int openPos)
        {
            int depth = 0;
            int result = -1;
            for (int i = openPos; i < text.Length; i++)
            {
                if (text[i] == '<') { depth++; }
                else if (text[i] == '>') { depth--; if (depth == 0) { result = i; break; } }
            }
            return result;
        }
    }
}
