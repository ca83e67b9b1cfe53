using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The terminal options: what a terminal entry uses where its own setting is left at Default, and the
    /// colours used when OverrideColors is on (kept as this object's TerminalColorList part).
    /// </summary>
    [Serializable]
    public class TerminalOption : TerminalColorList
    {
        public DefaultBoolean AlwaysAcceptFingerprint { get; set; }

        public DefaultBoolean AntialiasText { get; set; }

        public TerminalBackspaceKeyMode BackspaceKeyMode { get; set; }

        public TerminalBoldText BoldText { get; set; }

        public DefaultBoolean CopyTextToClipboardOnSelection { get; set; }

        public TerminalCursorBlink CursorBlink { get; set; }

        public TerminalCursorType CursorType { get; set; }

        public string DefaultTerminalType { get; set; }

        public DefaultBoolean DisableControlWheel { get; set; }

        public DefaultBoolean DisableKeypadMode { get; set; }

        public TerminalDisconnectAction DisconnectAction { get; set; }

        public string DoubleClickDelimiters { get; set; }

        public DefaultBoolean EnableCompression { get; set; }

        public DefaultBoolean EnableX11Forwarding { get; set; }

        public DefaultBoolean ErrorDisplayMode { get; set; }

        public string Font { get; set; }

        // The font the macOS terminal uses (family, size in points, bold).
        public string FontMac { get; set; }

        public int FontSizeMac { get; set; }

        public bool FontIsBold { get; set; }

        public int FontHeight { get; set; }

        public TerminalFontQuality FontQuality { get; set; }

        public DefaultBoolean ForceScrollHistory { get; set; }

        public DefaultBoolean InteractiveAuthOnTerminal { get; set; }

        public TerminalKeypadMode KeypadMode { get; set; }

        public TerminalLogOverwriteMode LogOverwriteMode { get; set; }

        public string LogPath { get; set; }

        public bool OverrideColors { get; set; }

        public bool OverrideFont { get; set; }

        public string OverrideTerminalName { get; set; }

        public string PlaybackLogFilePath { get; set; }

        public DefaultBoolean RemoteMonitoring { get; set; }

        public DefaultBoolean ResetScrollOnDisplay { get; set; }

        public bool ShowToolbar { get; set; }

        public string SmartCardPKCSProviderLibNameLinux { get; set; }

        public string SmartCardPKCSProviderPathMac { get; set; }

        public SyntaxHighlightingItem[] SyntaxHighlightingItemArray { get; set; } = Array.Empty<SyntaxHighlightingItem>();

        public SyntaxHighlightingProfile[] SyntaxHighlightingProfileArray { get; set; }

        public string SyntaxhighlightingDefaultProfileID { get; set; }

        public bool TextSearchIsCaseSensitive { get; set; }

        public SSHTerminalSearchType TextSearchType { get; set; }

        public DefaultBoolean WarnOnMultilinePaste { get; set; }

        public string X11AuthorityFilePath { get; set; }

        public string X11DisplayLocation { get; set; }

        public TerminalColorList GetColorList() => this;
    }
}
