namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Only the type of ClassEquationParser.ISyntaxXmlFileHolder.SyntaxType is named; nothing
    /// implements that interface, so no rule type is known.
    /// </summary>
    public class ClassDutCommon
    {
        public enum SyntaxRuleType
        {
        }
    }
}
