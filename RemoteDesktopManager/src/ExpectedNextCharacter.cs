namespace Daldevel.RemoteDesktopManager
{
    public enum ExpectedNextCharacter
    {
        ClosingBraces,
        ClosingBracket,
        ConditionSeparator,
        ConditionSeparatorAnd,
        ConditionSeparatorEnd,
        ConditionSeparatorOr,
        Number,
        NumberOrClosingBraces,
        OpeningBraces,
        OpeningBracket,
    }
}
