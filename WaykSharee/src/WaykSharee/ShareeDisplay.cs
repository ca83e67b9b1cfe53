/*
 * Immutable description of a display's position, size and optional name, set only through the
 * constructor.
 */
namespace WaykSharee
{
    public class ShareeDisplay
    {
        public int X { get; }
        public int Y { get; }
        public int Width { get; }
        public int Height { get; }
        public string Name { get; }

        public ShareeDisplay(int x, int y, int width, int height, string name = null)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Name = name;
        }
    }
}
