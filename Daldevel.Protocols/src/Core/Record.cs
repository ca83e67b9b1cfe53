/*
 * Defines the pieces of a session recording: chunk type codes, the packed header that goes with
 * each chunk, and explicitly numbered tags for terminal settings.
 */
namespace Daldevel.Protocols.Core
{
    using System.Runtime.InteropServices;

    internal class Record
    {
        /// <summary>
        /// Equals the size of ChunkHeader, a 4-byte timer plus two 2-byte fields; Pack = 1 rules
        /// out padding.
        /// </summary>
        public const int ChunkHeaderSize = 8;
        /// <summary>
        /// Same value as the implicit ordinal of ChunkType.SIZE_CHANGE (TERMINAL_OUTPUT 0,
        /// USER_INPUT 1, SIZE_CHANGE 2), but typed as ushort to match ChunkHeader.type.
        /// </summary>
        public const ushort CHUNK_SIZE_CHANGE = 2;
        public enum ChunkType
        {
            TERMINAL_OUTPUT,
            USER_INPUT,
            SIZE_CHANGE,
            LOG,
            TERMINAL_SETUP,
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ChunkHeader
        {
            public uint timer;
            public ushort type;
            public ushort size;
        }

        public enum Tag
        {
            TERMINAL_LINE_COUNT_MAX = 19,

            IS_POORMAN_GRAPHIC = 28,
            IS_CURSOR_KEY_ANSI = 34,
            IS_KEYPAD_NORMAL = 35,
            IS_AUTO_WRAP = 36,
            IS_APPLICATION_KEYPAD_DISABLED = 37,
            IS_BACKSPACE_NOT_DESTRUCTIVE = 38,
            IS_NEWLINE_ON_RETURN = 39,
            IS_RETURN_ON_NEWLINE = 40,

            PRINT_SUBSTITUTE_CHAR = 46,
        }

        public Record() { }
    }
}
