namespace AleProjects.AleLexer {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    
    
    /// <summary>
    /// One piece of the text: a number, a name, an operator, a parenthesis or a bracket.
    /// Value holds the number of a number token and the bool of a TextAtom.
    /// </summary>
    public class AleToken {
        
        public AleTokenType TokenType;
        
        public string Text;
        
        public object Value;
    }
    
    /// <summary>
    /// Splits Text into tokens. Which operator symbols it knows and which extra characters a
    /// name may hold are set by the parser's operation set.
    /// </summary>
    public class AleTokenizer {
        
        public string Text { get; set; }
        
        /// <summary>
        /// Operator symbols; the longest one that matches is taken.
        /// </summary>
        protected List<string> OperatorSymbols = new List<string>();
        
        /// <summary>
        /// Characters allowed in a name besides letters, digits and '_' (not as its first character).
        /// </summary>
        protected string ExtraNameChars = string.Empty;
        
        /// <summary>
        /// Returns the tokens of Text, ending with a NullToken. An UnknownText token stands where
        /// the text can't be read.
        /// </summary>
        protected List<AleToken> Tokenize() {
            var tokens = new List<AleToken>();
            string s = this.Text ?? string.Empty;
            int i = 0;
            while (true) {
                while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                var token = new AleToken();
                tokens.Add(token);
                if (i >= s.Length) {
                    token.TokenType = AleTokenType.NullToken;
                    return tokens;
                }
                
                char c = s[i];
                int start = i;
                if (char.IsDigit(c)) {
                    if (c == '0' && i + 1 < s.Length && (s[i + 1] == 'x' || s[i + 1] == 'X')) {
                        i += 2;
                        while (i < s.Length && Uri.IsHexDigit(s[i])) i++;
                        long hex;
                        token.TokenType = long.TryParse(s.Substring(start + 2, i - start - 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out hex) ? AleTokenType.HexNumber : AleTokenType.UnknownText;
                        token.Value = (hex <= int.MaxValue) ? (object)(int)hex : hex;
                    }
                    else {
                        bool isFloat = false;
                        while (i < s.Length && char.IsDigit(s[i])) i++;
                        if (i + 1 < s.Length && s[i] == '.' && char.IsDigit(s[i + 1])) {
                            isFloat = true;
                            i++;
                            while (i < s.Length && char.IsDigit(s[i])) i++;
                        }
                        if (i < s.Length && (s[i] == 'e' || s[i] == 'E')) {
                            int e = i + 1;
                            if (e < s.Length && (s[e] == '+' || s[e] == '-')) e++;
                            if (e < s.Length && char.IsDigit(s[e])) {
                                isFloat = true;
                                i = e;
                                while (i < s.Length && char.IsDigit(s[i])) i++;
                            }
                        }
                        string number = s.Substring(start, i - start);
                        int n;
                        long l;
                        if (isFloat) {
                            token.TokenType = AleTokenType.FloatNumber;
                            token.Value = double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
                        }
                        else if (int.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out n)) {
                            token.TokenType = AleTokenType.DecimalNumber;
                            token.Value = n;
                        }
                        else if (long.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out l)) {
                            token.TokenType = AleTokenType.DecimalNumber;
                            token.Value = l;
                        }
                        else {
                            token.TokenType = AleTokenType.UnknownText;
                        }
                    }
                }
                else if (char.IsLetter(c) || c == '_') {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || this.ExtraNameChars.IndexOf(s[i]) >= 0)) i++;
                    string name = s.Substring(start, i - start);
                    if (string.Equals(name, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "false", StringComparison.OrdinalIgnoreCase)) {
                        token.TokenType = AleTokenType.TextAtom;
                        token.Value = string.Equals(name, "true", StringComparison.OrdinalIgnoreCase);
                    }
                    else {
                        token.TokenType = AleTokenType.Variable;
                    }
                }
                else if (c == '(' || c == ')') {
                    token.TokenType = AleTokenType.Parentheses;
                    i++;
                }
                else if (c == '[' || c == ']') {
                    token.TokenType = AleTokenType.Brackets;
                    i++;
                }
                else {
                    string symbol = null;
                    foreach (var op in this.OperatorSymbols) {
                        if (string.CompareOrdinal(s, i, op, 0, op.Length) == 0 && (symbol == null || op.Length > symbol.Length)) symbol = op;
                    }
                    if (symbol == null) {
                        token.TokenType = AleTokenType.UnknownText;
                        i++;
                    }
                    else {
                        token.TokenType = AleTokenType.Operator;
                        i += symbol.Length;
                    }
                }
                token.Text = s.Substring(start, i - start);
            }
        }
    }
}
