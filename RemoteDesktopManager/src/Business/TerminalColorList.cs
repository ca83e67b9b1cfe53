/*
 * Holds one terminal color scheme as twenty-two string properties: a normal and a bold entry for
 * each of eight ANSI colors, two cursor colors and four default colors. Nothing here parses or
 * validates them, so any string, null included, can be stored.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// HexColor of color used for protocol.
    /// </summary>
    public class TerminalColorList
    {
        /// <summary>
        /// The ANSI entries are grouped by color name, each plain entry followed by its Bold
        /// counterpart.
        /// </summary>
        public string ColorANSIBlack { get; set; }
        public string ColorANSIBlackBold { get; set; }
        public string ColorANSIBlue { get; set; }
        public string ColorANSIBlueBold { get; set; }
        public string ColorANSICyan { get; set; }
        public string ColorANSICyanBold { get; set; }
        public string ColorANSIGreen { get; set; }
        public string ColorANSIGreenBold { get; set; }
        public string ColorANSIMagenta { get; set; }
        public string ColorANSIMagentaBold { get; set; }
        public string ColorANSIRed { get; set; }
        public string ColorANSIRedBold { get; set; }
        public string ColorANSIWhite { get; set; }
        public string ColorANSIWhiteBold { get; set; }
        public string ColorANSIYellow { get; set; }
        public string ColorANSIYellowBold { get; set; }
        public string ColorCursorColor { get; set; }
        public string ColorCursorText { get; set; }
        /// <summary>
        /// The default background and foreground each have a plain entry and a bold entry.
        /// </summary>
        public string ColorDefaultBackground { get; set; }
        public string ColorDefaultBoldBackground { get; set; }
        public string ColorDefaultBoldForeground { get; set; }
        public string ColorDefaultForeground { get; set; }
    }
}
