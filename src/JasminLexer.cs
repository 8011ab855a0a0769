using System.Collections.Generic;
using System.Text;

namespace RENSAREN.VALMELOR.LookingGlass
{
    // -----------------------------------------------------------------
    // Token types
    // -----------------------------------------------------------------

    internal enum JasminTokenKind
    {
        /// <summary>Any word that is not a directive, label, or numeric literal.</summary>
        Word,

        /// <summary>
        /// A token that starts with '.', e.g. <c>.class</c>, <c>.method</c>.
        /// </summary>
        Directive,

        /// <summary>A token that ends in ':', e.g. <c>Label0:</c>.</summary>
        Label,

        /// <summary>A decimal or hex integer literal without suffix.</summary>
        IntegerLiteral,
        
        /// <summary>An integer literal with an 'L' suffix.</summary>
        LongLiteral,

        /// <summary>A floating-point literal with an 'F' suffix.</summary>
        FloatLiteral,

        /// <summary>A floating-point literal with a 'D' suffix or no suffix.</summary>
        DoubleLiteral,

        /// <summary>A double-quoted string literal (value stored without quotes).</summary>
        StringLiteral,

        /// <summary>A newline boundary (one per line in the source).</summary>
        Newline,

        /// <summary>End-of-input sentinel.</summary>
        EndOfInput
    }

    // -----------------------------------------------------------------
    // Token
    // -----------------------------------------------------------------

    internal class JasminToken
    {
        public JasminTokenKind Kind { get; private set; }

        /// <summary>Normalized text (quotes stripped for string literals).</summary>
        public string Text { get; private set; }

        /// <summary>1-based source line number.</summary>
        public int Line { get; private set; }

        internal JasminToken(JasminTokenKind kind, string text, int line)
        {
            Kind = kind;
            Text = text;
            Line = line;
        }
    }

    // -----------------------------------------------------------------
    // Lexer
    // -----------------------------------------------------------------

    /// <summary>
    /// Converts raw Jasmin source text into a flat list of <see cref="JasminToken"/>
    /// values.  Comments are stripped, string literals are unescaped, and newlines
    /// are preserved as <see cref="JasminTokenKind.Newline"/> tokens so the parser
    /// can track line numbers.
    /// </summary>
    internal static class JasminLexer
    {
        /// <summary>
        /// Tokenizes the supplied Jasmin source text.
        /// </summary>
        public static List<JasminToken> Tokenize(string source)
        {
            List<JasminToken> tokens = new List<JasminToken>();

            if (source == null)
            {
                tokens.Add(new JasminToken(JasminTokenKind.EndOfInput, string.Empty, 1));
                return tokens;
            }

            int pos = 0;
            int line = 1;
            int len = source.Length;

            while (pos < len)
            {
                char c = source[pos];

                // ---- Line endings (handles \r\n, \n, and lone \r) ----

                if (c == '\r')
                {
                    if (pos + 1 < len && source[pos + 1] == '\n')
                    {
                        // The \n of a \r\n pair is skipped here so the pair produces a single
                        // Newline token and one line increment.
                        pos++; // skip the \n half
                    }

                    tokens.Add(new JasminToken(JasminTokenKind.Newline, "\n", line));
                    line++;
                    pos++;
                    continue;
                }

                if (c == '\n')
                {
                    tokens.Add(new JasminToken(JasminTokenKind.Newline, "\n", line));
                    line++;
                    pos++;
                    continue;
                }

                // ---- Horizontal whitespace ----

                if (c == ' ' || c == '\t')
                {
                    pos++;
                    continue;
                }

                // ---- Comments: ; to end-of-line ----

                if (c == ';')
                {
                    // Stops before the line ending without consuming it, so the Newline token and
                    // line count still come from the loop.
                    while (pos < len && source[pos] != '\n' && source[pos] != '\r')
                    {
                        pos++;
                    }
                    // The outer loop will handle the line ending on the next iteration.
                    continue;
                }

                // ---- Double-quoted string literal ----

                if (c == '"')
                {
                    int startLine = line;
                    StringBuilder sb = new StringBuilder();
                    pos++; // skip opening quote

                    // A string cannot cross a line; an unterminated string ends at the line break
                    // and is kept without error.
                    while (pos < len && source[pos] != '"' && source[pos] != '\n' && source[pos] != '\r')
                    {
                        // A backslash as the very last character is appended literally, since
                        // there is nothing after it to escape.
                        if (source[pos] == '\\' && pos + 1 < len)
                        {
                            pos++;
                            switch (source[pos])
                            {
                                case 'n':  sb.Append('\n'); break;
                                case 't':  sb.Append('\t'); break;
                                case 'r':  sb.Append('\r'); break;
                                case '"':  sb.Append('"');  break;
                                case '\\': sb.Append('\\'); break;
                                // Unknown escapes keep just the escaped character, so \q yields q.
                                default:   sb.Append(source[pos]); break;
                            }
                        }
                        else
                        {
                            sb.Append(source[pos]);
                        }
                        pos++;
                    }

                    if (pos < len && source[pos] == '"')
                    {
                        pos++; // skip closing quote
                    }

                    tokens.Add(new JasminToken(JasminTokenKind.StringLiteral, sb.ToString(), startLine));
                    continue;
                }

                // ---- Word / directive / label / literal ----

                {
                    int startLine = line;
                    int start = pos;

                    // Words end only at whitespace, line breaks or a quote; a ';' inside a word is
                    // kept as part of it and does not start a comment.
                    while (pos < len
                        && source[pos] != ' '
                        && source[pos] != '\t'
                        && source[pos] != '\n'
                        && source[pos] != '\r'
                        && source[pos] != '"')
                    {
                        pos++;
                    }

                    string word = source.Substring(start, pos - start);
                    tokens.Add(ClassifyWord(word, startLine));
                }
            }

            tokens.Add(new JasminToken(JasminTokenKind.EndOfInput, string.Empty, line));
            return tokens;
        }

        // -----------------------------------------------------------------
        // Word classification
        // -----------------------------------------------------------------

        private static JasminToken ClassifyWord(string word, int line)
        {
            if (string.IsNullOrEmpty(word))
            {
                return new JasminToken(JasminTokenKind.Word, word, line);
            }

            // Directives begin with '.'
            if (word[0] == '.')
            {
                return new JasminToken(JasminTokenKind.Directive, word, line);
            }

            // Labels end with ':'
            if (word[word.Length - 1] == ':')
            {
                // The colon is dropped, so "Label0:" yields label text "Label0".
                return new JasminToken(JasminTokenKind.Label, word.Substring(0, word.Length - 1), line);
            }

            // Long integer literal: Nl / NL
            if (word.Length > 1 && (word[word.Length - 1] == 'L' || word[word.Length - 1] == 'l'))
            {
                if (IsIntegerString(word.Substring(0, word.Length - 1)))
                {
                    // The L suffix stays in the token text; ParseLong strips it later.
                    return new JasminToken(JasminTokenKind.LongLiteral, word, line);
                }
            }

            // Plain integer literal (handles optional leading sign and hex 0x prefix), before the
            // float and double suffixes, so that 0x1F and 0x1D are integers
            if (IsIntegerString(word))
            {
                return new JasminToken(JasminTokenKind.IntegerLiteral, word, line);
            }

            // Float literal: Nf / NF
            if (word.Length > 1 && (word[word.Length - 1] == 'F' || word[word.Length - 1] == 'f'))
            {
                // 1.5f and 3F both qualify because the part before the suffix may be integer or
                // floating-point.
                if (IsNumericString(word.Substring(0, word.Length - 1)))
                {
                    return new JasminToken(JasminTokenKind.FloatLiteral, word, line);
                }
            }

            // Double literal: Nd / ND
            if (word.Length > 1 && (word[word.Length - 1] == 'D' || word[word.Length - 1] == 'd'))
            {
                if (IsNumericString(word.Substring(0, word.Length - 1)))
                {
                    return new JasminToken(JasminTokenKind.DoubleLiteral, word, line);
                }
            }

            // Unadorned floating-point (no suffix): treat as double
            if (IsFloatingPointString(word))
            {
                return new JasminToken(JasminTokenKind.DoubleLiteral, word, line);
            }

            return new JasminToken(JasminTokenKind.Word, word, line);
        }

        private static bool IsIntegerString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }

            // Optional sign
            int start = 0;
            if (s[0] == '-' || s[0] == '+')
            {
                start = 1;
            }

            // A lone sign such as "-" is not an integer.
            if (start >= s.Length)
            {
                return false;
            }

            // Hex: 0x / 0X
            if (s.Length > start + 1 && s[start] == '0' && (s[start + 1] == 'x' || s[start + 1] == 'X'))
            {
                for (int i = start + 2; i < s.Length; i++)
                {
                    if (!System.Uri.IsHexDigit(s[i]))
                    {
                        return false;
                    }
                }
                // "0x" with no digits after it is rejected.
                return s.Length > start + 2;
            }

            // Decimal
            for (int i = start; i < s.Length; i++)
            {
                // char.IsDigit accepts any Unicode decimal digit, not only ASCII 0-9.
                if (!char.IsDigit(s[i]))
                {
                    return false;
                }
            }

            return s.Length > start;
        }

        private static bool IsNumericString(string s)
        {
            return IsIntegerString(s) || IsFloatingPointString(s);
        }

        private static bool IsFloatingPointString(string s)
        {
            // Invariant culture makes '.' the decimal separator whatever the machine's locale is.
            return double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _);
        }
    }
}
