/*
 * Classifies signature text as a modifier keyword, a punctuation mark or an identifier through a
 * lookup table that the static constructor builds from the reserved array; the parsers' tokenizer
 * wraps each run of text in one of these tokens and switches on its Id.
 */
using System;
using System.Collections.Generic;

namespace RENSAREN.VALMELOR.LookingGlass
{
    public class SourceSigToken
    {
        /// <summary>
        /// Position is meaning here: the static constructor turns each entry's index into its
        /// TType, so inserting or moving an entry shifts every later type.
        /// </summary>
        private static string[] reserved = { "public", "private", "protected", "static",
            "final", "synchronized", "volatile", "native", "interface", "abstract", "strict",
            "vararg", ",", "[", "]", "(", ")", "=", "\"", "'", ";","extends","super","implements","throws","?","<", ">" };

        private SourceSigToken.TType id;
        private string text = "";
        private static Dictionary<String, SourceSigToken.TType> lookup = null;

        /// <summary>
        /// Text absent from the lookup becomes an IDENTIFIER, including case variants such as
        /// "Public", because the dictionary matches exactly.
        /// </summary>
        public SourceSigToken(String text) {
            SourceSigToken.TType ltype = TType.IDENTIFIER;

            if (lookup.ContainsKey(text)) {
                ltype = lookup[text];
            }
            else {
                ltype = TType.IDENTIFIER;
            }

            this.text = text;
            this.id = ltype;
        }

        public SourceSigToken(SourceSigToken.TType id, string text) {
            this.id = id;
            this.text = text;
        }

        public override string ToString() {
            return this.text;
        }

        public SourceSigToken.TType Id {
            get { return this.id; }
            set { id = value; }
        }

        public string Text {
            get { return this.text; }
            set { this.text = value; }
        }

        /// <summary>
        /// IDENTIFIER and LITERAL have no reserved text, and TRANSIENT is reached only through its
        /// separate lookup entry.
        /// </summary>
        public enum TType {
            PUBLIC = 0,
            PRIVATE = 1,
            PROTECTED = 2,
            STATIC = 3,
            FINAL = 4,
            SYNCHRONIZED = 5,
            VOLATILE = 6,
            NATIVE = 7,
            INTERFACE = 8,
            ABSTRACT = 9,
            STRICT = 10,
            VARARG = 11,
            COMMA = 12,
            OPEN_BRC = 13,
            CLOSE_BRC = 14,
            OPEN_PRN = 15,
            CLOSE_PRN = 16,
            EQUALS = 17,
            DQUOTE = 18,
            SQUOTE = 19,
            SEMICOLON = 20,
            IDENTIFIER = 21,
            LITERAL = 22,
            EXTENDS = 23,
            SUPER = 24,
            IMPLEMENTS = 25,
            THROWS = 26,
            WILDCARD = 27,
            OPEN_ANGLE = 28,
            CLOSE_ANGLE = 29,
            TRANSIENT = 30
        };

        static SourceSigToken() {
            lookup = new Dictionary<string, TType>();
            for(int x=0;x<21;x++) {
                lookup[reserved[x]] = (TType)x;
            }

            // From index 21 on, the value is the index plus 2, which skips IDENTIFIER and LITERAL:
            // "extends" at 21 becomes EXTENDS (23) and ">" at 27 becomes CLOSE_ANGLE (29).
            for(int x=21;x<reserved.Length;x++) {
                lookup[reserved[x]] = (TType)(x+2);
            }

            lookup["transient"] = TType.TRANSIENT;
        }
    }
}
