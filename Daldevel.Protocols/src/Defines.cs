namespace Daldevel.Protocols
{
    /// <summary>
    /// How bold text is shown: by font weight, colour, or both.
    /// </summary>
    public enum BoldText
    {
        /**
         * Change Font to Normal Weight
         */
        ChangeFont = 0,
        /**
         * Change Color 
         */
        ChangeColor = 1,
        /**
         * Change Font and Color 
         */
        ChangeFontAndColor = 2,
    };

    public enum SelectionType
    {
        Normal = 0,
        BackgroundOnly = 1,
        Reverse = 2
    }

    public enum CursorType
    {
        Block = 0,
        BlockType = Block,
        Underline = 1,
        VerticalLine = 2
    };

    /// <summary>
    /// LF sends a line feed alone; RT_LF is the other choice.
    /// </summary>
    public enum LineEndType
    {
        /**
         * LF End-Of-Line
         */
        LF = 0,
        RT_LF = 1,
        CRLF = RT_LF
    };

    /// <summary>
    /// Encoding used for mouse coordinates in reports sent to the host.
    /// </summary>
    public enum MouseFormat
    {
        /**
         * Mouse Cordinate format xterm
         */
        XTERM = 0,
        /**
         * Mouse Cordinate format utf8
         */
        UTF8 = 1,
        /**
         * Mouse Cordinate format urxvt
         */
        URXVT = 2,
        /**
         * Mouse Cordinate format sgr
         */
        SGR = 3,
        /**
         * Mouse Cordinate format sgr-pixel
         */
        SGR_PIXEL = 4
    };

    /// <summary>
    /// Which mouse events are reported to the host; NONE turns reporting off.
    /// </summary>
    public enum MouseMode
    {
        /**
         * No Mouse Report Event
         */
        NONE = 0,
        /**
         * Normal Mouse Track Event
         */
        NORMAL = 1,
        /**
         * HighLight Mouse Track Event
         */
        HIGHLIGHT = 2,
        /**
         * Highlight w/ Drag Event Mouse Track Event
         */
        DRAG = 3,
        /**
         * All Motion Mouse Track Event
         */
        ALL_MOTION = 4
    };

    /// <summary>
    /// Keyboard layouts for the sequences that function and editing keys send.
    /// </summary>
    public enum KeyType
    {
        Tilde = 0,
        Linux = 1,
        Xterm = 2,
        VT400 = 3,
        VT100P = 4,
        Sco = 5,
        Common = 6,
        Alternative = 7,
        HpUx = 8,
        Linux220 = 9,
        LinuxAlternative = 10,
        Pick = 11,
        VT52 = 12,
        Wyse = 13,
        XtermR6 = 14
    }

    public enum RecordingFormat
    {
        Daldevel = 0,
        Asciicast = 1
    }
}
