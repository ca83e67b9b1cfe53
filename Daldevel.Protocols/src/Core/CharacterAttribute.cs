namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Flags of Attribute.Flags. The host sets the first group through SGR; syntax coloring sets
    /// the highlight group (and the URL mark), which is cleared and laid again as the text changes.
    /// </summary>
    internal static class CharacterAttribute
    {
        public const uint CA_BOLD = 0x1;
        public const uint CA_UNDERLINE = 0x2;
        public const uint CA_ITALIC = 0x4;
        public const uint CA_INVERSE = 0x8;
        public const uint CA_TEXT_COLOR = 0x20;
        public const uint CA_BACK_COLOR = 0x40;
        public const uint CA_TEXT_RGB = 0x100;
        public const uint CA_BACK_RGB = 0x200;

        public const uint CA_HIGHLIGHT_UNDERLINE = 0x10;
        public const uint CA_HIGHLIGHT_BOLD = 0x80;
        public const uint CA_TEXT_HIGHLIGHT = 0x400;
        public const uint CA_BACK_HIGHLIGHT = 0x800;
        public const uint CA_TEXT_HIGHLIGHT_RGB = 0x1000;
        public const uint CA_BACK_HIGHLIGHT_RGB = 0x2000;
        public const uint CA_URL = 0x4000;

        public const uint CA_HIGHLIGHT = CA_HIGHLIGHT_UNDERLINE | CA_HIGHLIGHT_BOLD | CA_TEXT_HIGHLIGHT | CA_BACK_HIGHLIGHT
            | CA_TEXT_HIGHLIGHT_RGB | CA_BACK_HIGHLIGHT_RGB | CA_URL;
    }
}
