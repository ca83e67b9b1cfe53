/*
 * Fixed integer codes for pointer buttons and scroll directions; values six and seven are not
 * defined here.
 */
namespace Client
{
    public static class MouseButtons
    {
        public const int LEFT = 1;
        public const int MIDDLE = 2;
        public const int RIGHT = 3;
        public const int UP = 4;
        public const int DOWN = 5;
        public const int BACK = 8;
        public const int FORWARD = 9;
    }
}
