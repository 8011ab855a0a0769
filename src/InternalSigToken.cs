/*
 * Represents one token of signature text. Reserved words and punctuation are classified through a
 * lookup built from the reserved array, and every other text is treated as an identifier.
 */
using System.Collections.Generic;


namespace RENSAREN.VALMELOR.LookingGlass
{
    public class InternalSigToken
    {
        /// <summary>
        /// The first 21 members must stay in the same order as the reserved array, because each
        /// string maps to the member at its own index; IDENTIFIER and LITERAL have no reserved
        /// text.
        /// </summary>
        public enum TType
        {
            PUBLIC, PRIVATE, PROTECTED,
            STATIC, FINAL, SYNCHRONIZED, VOLATILE, NATIVE, INTERFACE, ABSTRACT, STRICT, VARARG,
            COMMA, OPEN_BRC, CLOSE_BRC, OPEN_PRN, CLOSE_PRN, EQUALS, DQUOTE, SQUOTE, SEMICOLON,
            IDENTIFIER, LITERAL,
        }

        private string      text = "";
        private TType       id;

        private static string[]   reserved;
        private static Dictionary<string, TType> lookup = null;

        static InternalSigToken()
        {
            reserved = new string[]
            {
              "public",
              "private",
              "protected",
              "static",
              "final",
              "synchronized",
              "volatile",
              "native",
              "interface",
              "abstract",
              "strict",
              "vararg",
              ",",
              "[",
              "]",
              "(",
              ")",
              "=",
              "\"",
              "'",
              ";",
            };

            lookup = null;
            lookup = new Dictionary<string, TType>();

            for (int cnt = 0; cnt < reserved.Length; cnt++)
            {                                 
              // Example: index 13 is "[" and casts to OPEN_BRC, and index 15 is "(" and gives
              // OPEN_PRN.
              lookup[reserved[cnt]] = (TType)cnt;
            }
                                
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "Public" is an IDENTIFIER. This constructor
        /// never produces LITERAL; only the two-argument constructor can set it.
        /// </summary>
        public InternalSigToken(string text)
        {
            TType type = TType.IDENTIFIER;

            if (lookup.ContainsKey(text))
                type = lookup[text];
            else
                type = TType.IDENTIFIER;

            this.text = text;
            this.id   = type;
        }

        public InternalSigToken(TType id, string text)
        {
            this.id   = id;
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }

        public TType Id { get { return id; } set { id = value; } }
        public string Text { get { return text; } set { text = value; } }
    }
}
