/*
 * Wraps a CoreGraphics CGRect as an IRectangle, reading each edge, size and origin value as a
 * double straight from the stored rectangle. The rectangle is taken once at construction and never
 * reassigned.
 */
using Core;
using CoreGraphics;

namespace Client
{
    public class Rectangle : IRectangle
    {
        #region Private Members

        /// <summary>
        /// CGRect is a struct, so this is a copy; later changes to the caller's value do not reach
        /// it.
        /// </summary>
        private CGRect source;

        #endregion

        #region Constructor/Destructor

        public Rectangle(CGRect rectangle)
        {
            source = rectangle;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Edges follow CGRect: Top equals Y, Bottom is Y plus Height, and Right is X plus Width.
        /// Example: (10, 20, 30, 40) gives Left 10, Right 40, Top 20, Bottom 60.
        /// </summary>
        public double Bottom
        {
            get
            {
                return source.Bottom;
            }
        }
        
        public double Height
        {
            get
            {
                return source.Height;
            }
        }
        
        public double Left
        {
            get
            {
                return source.Left;
            }
        }
        
        public CGRect Source
        {
            get
            {
                return source;
            }
        }
        
        public double Right
        {
            get
            {
                return source.Right;
            }
        }
        
        public double Top
        {
            get
            {
                return source.Top;
            }
        }
        
        public double Width
        {
            get
            {
                return source.Width;
            }
        }
        
        public double X
        {
            get
            {
                return source.X;
            }
        }
        
        public double Y
        {
            get
            {
                return source.Y;
            }
        }
        
        #endregion
    }
}
