/*
 * An immutable integer rectangle whose Union returns the smallest rectangle covering both inputs,
 * built from their smallest left and top edges and largest right and bottom edges.
 */
using System;

namespace Daldevel.Rdp.Native
{
    internal readonly struct RegionRect
    {
        public RegionRect(int x, int y, int width, int height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        public static RegionRect Empty => default;

        public int X { get; }

        public int Y { get; }

        public int Width { get; }

        public int Height { get; }

        public bool IsEmpty => this.Width <= 0 || this.Height <= 0;

        /// <summary>
        /// An empty input is not skipped and its origin still counts. For example, the union of
        /// (0,0,0,0) and (10,10,5,5) gives (0,0,15,15).
        /// </summary>
        public static RegionRect Union(RegionRect a, RegionRect b)
        {
            var x = Math.Min(a.X, b.X);
            var y = Math.Min(a.Y, b.Y);
            var right = Math.Max(a.X + a.Width, b.X + b.Width);
            var bottom = Math.Max(a.Y + a.Height, b.Y + b.Height);

            return new RegionRect(x, y, right - x, bottom - y);
        }
    }
}
