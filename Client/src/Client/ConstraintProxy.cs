/*
 * Mutable value type with eleven public integer fields, one per edge, center, baseline and size
 * name, and no methods.
 */
using Foundation;

namespace Client
{
    public struct ConstraintProxy
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
        public int Leading;
        public int Trailing;
        public int CenterX;
        public int CenterY;
        public int Baseline;
        public int Height;
        public int Width;
    }
}
