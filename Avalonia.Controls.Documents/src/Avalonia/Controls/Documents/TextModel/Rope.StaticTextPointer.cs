using System;

namespace Avalonia.Controls.Documents.TextModel;

/// <summary>
/// A stable, computed position in text that can be compared
/// without holding a reference to the underlying <see cref="TextStore"/>.
/// For the live, dynamic pointer used for cursor movement, see <see cref="Avalonia.Controls.Documents.TextModel.TextPointer"/>.
/// </summary>
public readonly record struct StaticTextPointer(int Offset, LogicalDirection Direction) : IComparable<StaticTextPointer>
{
    /// <summary>
    /// Ordering uses only Offset. Record equality also compares Direction, so CompareTo can return
    /// 0 while == is false.
    /// </summary>
    public int CompareTo(StaticTextPointer other) => Offset.CompareTo(other.Offset);

    public override string ToString() => $"TextPosition(Offset={Offset}, Dir={Direction})";

    #region Comparison operators

    /// <summary>
    /// These operators also ignore Direction, matching CompareTo.
    /// </summary>
    public static bool operator <(StaticTextPointer left, StaticTextPointer right) => left.Offset < right.Offset;

    public static bool operator >(StaticTextPointer left, StaticTextPointer right) => left.Offset > right.Offset;

    public static bool operator <=(StaticTextPointer left, StaticTextPointer right) => left.Offset <= right.Offset;

    public static bool operator >=(StaticTextPointer left, StaticTextPointer right) => left.Offset >= right.Offset;

    #endregion
}
