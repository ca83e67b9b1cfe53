namespace Daldevel.RemoteDesktopManager
{
    public enum PasswordCharSet
    {
        BracketChars,
        DigitChars,
        HighAnsiChars,
        LowerChars,
        MinusChars,
        SpaceChars,
        SpecialChars,
        UnderlineChars,
        UpperChars,
    }
}
