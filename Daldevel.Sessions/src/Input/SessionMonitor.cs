/*
 * Holds one monitor's position, size and primary flag. Every value is set once in the constructor
 * and is read-only after that.
 */
namespace Daldevel.Sessions.Input
{
    public class SessionMonitor
    {
        public bool IsPrimary { get; }

        public int X { get; }
        public int Y { get; }
        public int Width { get; }
        public int Height { get; }

        public SessionMonitor(int x, int y, int width, int height, bool isPrimary)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
            this.IsPrimary = isPrimary;
        }
    }
}
