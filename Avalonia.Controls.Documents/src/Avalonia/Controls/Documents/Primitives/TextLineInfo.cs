using System;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives
{
    /// <summary>
    /// Contains information about a line in a text block.
    /// </summary>
    /// <remarks>
    /// Implemented as a value type and holds a strong reference
    /// to the containing element and a static (non-live) text
    /// pointer.
    /// </remarks>
    public readonly struct TextLineInfo : ITextLine, IEquatable<TextLineInfo>
    {
        /// <summary>
        /// Represents the empty text line information.
        /// </summary>
        public static readonly TextLineInfo Empty;
        private readonly StaticTextPointer _startPosition;
        private readonly StaticTextPointer _endPosition;
        /// <summary>
        /// Only the constructor sets this to true, so Empty and any default instance report IsValid
        /// as false.
        /// </summary>
        private readonly bool _isValid;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextLineInfo"/> struct.
        /// </summary>
        /// <param name="startPosition">
        /// The start position of the line.
        /// </param>
        /// <param name="endPosition">
        /// The end position of the line.
        /// </param>
        /// <param name="bounds">
        /// The bounding rectangle of the line.
        /// </param>
        /// <param name="baseline">
        /// The baseline.
        /// </param>
        /// <param name="hasLineBreak">
        /// A value that indicates whether the line contains a line break.
        /// </param>
        /// <param name="containingElement">
        /// The element that contains the line.
        /// </param>
        public TextLineInfo(
            StaticTextPointer startPosition,
            StaticTextPointer endPosition, 
            Rect bounds, 
            double baseline,
            bool hasLineBreak,
            object containingElement)
        {
            _startPosition = startPosition;
            _endPosition = endPosition;
            // Marks the instance as built from real layout data, as opposed to the default value.
            _isValid = true;
            Bounds = bounds;
            Baseline = baseline;
            HasLineBreak = hasLineBreak;
            ContainingElement = containingElement;
        }

        /// <summary>
        /// Gets a static position in the document that indicates the first character in the line.
        /// </summary>
        /// <returns>
        /// The position in the document that represents the beginning of the line.
        /// </returns>
        public StaticTextPointer StartPosition => _startPosition;

        /// <summary>
        /// Gets a static position in the document that represents the end of the line.
        /// </summary>
        /// <returns>
        /// The position in the document that represents the end of the line.
        /// </returns>
        public StaticTextPointer EndPosition => _endPosition;

        /// <summary>
        /// Gets a <see cref="Rect"/> that represents the bounds of the line.
        /// </summary>
        /// <returns>
        /// A <see cref="Rect"/> that represents the geometry of the text line.
        /// </returns>
        public Rect Bounds { get; }

        /// <summary>
        /// Gets the distance between the top of the line and its baseline.
        /// </summary>
        /// <returns>
        /// The distance between the top of the line and its baseline.
        /// </returns>
        public double Baseline { get; }

        /// <summary>
        /// Gets the height of the text line.
        /// </summary>
        /// <returns>
        /// The height of the text line bounding rectangle.
        /// </returns>
        public double Height => Bounds.Height;

        /// <summary>
        /// Gets the width of the text line.
        /// </summary>
        /// <returns>
        /// The width of the text line bounding rectangle.
        /// </returns>
        public double Width => Bounds.Width;

        /// <summary>
        /// Gets an int value that indicates the number of characters in the line.
        /// </summary>
        /// <returns>
        /// An int value that indicates the number of characters in the line.  Contains 0 if called on
        /// an empty instance of the <see cref="TextLineInfo"/> structure.
        /// </returns>
        public int Length => _endPosition.Offset - _startPosition.Offset;

        /// <summary>
        /// Gets a <see cref="bool"/> value that indicates whether a line break is in the line.
        /// </summary>
        /// <returns>
        /// Contains true if the line contains a line break, false otherwise.  Contains 
        /// false if called on an empty instance of the <see cref="TextLineInfo"/> structure.
        /// </returns>
        public bool HasLineBreak { get; }

        /// <summary>
        /// Returns the element that holds the line.
        /// </summary>
        /// <returns>
        /// A <see cref="object"/> that holds the line.
        /// </returns>
        public object ContainingElement { get; }

        /// <summary>
        /// Gets a Bool value indicating whether this instance is holds valid information.
        /// </summary>
        public bool IsValid => _isValid;

        /// <inheritdoc />
        public bool Equals(TextLineInfo other)
        {
            // Only the two positions and the bounds take part in equality. Baseline, HasLineBreak,
            // ContainingElement and IsValid are not compared, so two lines that differ only in
            // those are equal.
            return _startPosition == other._startPosition &&
                   _endPosition == other._endPosition &&
                   Bounds.Equals(other.Bounds);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is TextLineInfo info && Equals(info);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Overflow wraps instead of throwing, so large pointer or rectangle hashes are safe to
            // combine.
            unchecked
            {
                // Combines the same three fields that Equals compares, which keeps equal instances
                // hashing alike. A field added to Equals must be added here too.
                var hashCode = 17;

                hashCode = hashCode * 31 + _startPosition.GetHashCode();
                hashCode = hashCode * 31 + _endPosition.GetHashCode();
                hashCode = hashCode * 31 + Bounds.GetHashCode();

                return hashCode;
            }
        }

        /// <summary>
        /// Implements equals operator.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>Whether operands are equal.</returns>
        public static bool operator == (TextLineInfo left, TextLineInfo right)
        {
            // Delegates to Equals, so the operators use the same three-field rule.
            return left.Equals(right);
        }

        /// <summary>
        /// Implements unequals operator.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>Whether operands are not equal.</returns>
        public static bool operator != (TextLineInfo left, TextLineInfo right)
        {
            return !left.Equals(right);
        }
    }
}
