/*
 * Lists the categories a token can belong to, from numbers, text and dates to operators, brackets,
 * and the pieces of lists, pairs and key-value entries.
 */
namespace AleProjects.AleLexer {
    /// <summary>
    /// Members are numbered from zero in declaration order, so inserting one renumbers every later
    /// member.
    /// </summary>
    public enum AleTokenType {
        
        NullToken,
        
        UnknownText,
        
        DecimalNumber,
        
        FloatNumber,
        
        HexNumber,
        
        TextConstant,
        
        TextAtom,
        
        DateToken,
        
        Variable,
        
        Operator,
        
        Operation,
        
        Parentheses,
        
        Brackets,
        
        ListToken,
        
        ListElement,
        
        Pair,
        
        PairLeftPart,
        
        PairRightPart,
        
        KeyValue,
        
        KeyValueKey,
        
        KeyValueValue,
        
        InitList,
        
        ObjectConst,
        
        IndexToken,
    }
}
