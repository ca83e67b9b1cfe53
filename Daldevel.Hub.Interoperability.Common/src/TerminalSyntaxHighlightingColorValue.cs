/*
 * Eight base colors take 0 to 7 and their bold forms 8 to 15, so a bold value is its base plus 8;
 * for example Red 1 becomes RedBold 9.
 */
namespace Daldevel.Hub.Interoperability.Common
{
    public enum TerminalSyntaxHighlightingColorValue
    {
        Black = 0,
        Red = 1,
        Green = 2,
        Yellow = 3,
        Blue = 4,
        Magenta = 5,
        Cyan = 6,
        White = 7,
        BlackBold = 8,
        RedBold = 9,
        GreenBold = 10,
        YellowBold = 11,
        BlueBold = 12,
        MagentaBold = 13,
        CyanBold = 14,
        WhiteBold = 15,
    }
}
