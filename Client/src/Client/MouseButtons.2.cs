/*
 * Integer mouse button codes: 1 to 3 are left, middle and right, 4 and 5 are up and down, and 8
 * and 9 are back and forward.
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
