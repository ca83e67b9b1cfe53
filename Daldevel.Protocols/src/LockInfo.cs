/*
 * Mutable bundle of counts, cursor position and three flags. It is copied by value, so editing a
 * copy leaves the source unchanged.
 */
namespace Daldevel.Protocols;

public struct LockInfo
{
    public int NewLineCount;
    public int BackscrollLineCount;
    public int ColumnCount;
    public int RowCount;
    public int DeletedLineCount;
    public int DeletedCount;
    public int TailDeleteLine;
    public int TailDeleteX;
    public int CursorX;
    public int CursorY;
    public int EndIndex;
    public bool IsAlternate;
    public bool IsCursorVisible;
    public bool NeedsRedraw;
}
