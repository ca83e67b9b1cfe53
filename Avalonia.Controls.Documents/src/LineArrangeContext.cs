/*
 * Collects positioned layout items while a stack of scope indices is pushed and popped. The first
 * item added after a scope change stores a snapshot of the stack in Paths and its flags at the
 * same index in Flags. Later items reuse that path until the next push or pop.
 */
using System.Collections.Generic;

internal sealed class LineArrangeContext
{
    private List<(int, int)>? _segments;

    public List<LayoutItem> Items => _items;

    public List<int[]> Paths => _paths;

    public List<LineAlignmentMode?> Flags => _flags;

    public List<(int, int)>? Segments
    {
        get => _segments;
        private set => _segments = value;
    }

    /// <summary>
    /// Pairs the given value with the index of the most recently added item; the list is created on
    /// first use and stays null until then.
    /// </summary>
    public void AddSegmentEnd(int value) => (Segments ??= new()).Add((Items.Count - 1, value));

    public void PushScope(int scope)
    {
        _scopes.Add(scope);
        _currentPath = -1;
    }

    public void PopScope() { _scopes.RemoveAt(_scopes.Count - 1); _currentPath = -1; }

    /// <summary>
    /// Only flags passed with the first item after a scope change are stored; later items share
    /// that entry.
    /// </summary>
    public void AddItem(double x, double y, int level = 0, LineAlignmentMode? flags = default(LineAlignmentMode?))
    {
        if (_currentPath < 0)
        {
            Paths.Add(_scopes.ToArray());
            Flags.Add(flags);
            _currentPath = Paths.Count - 1;
        }

        Items.Add(new LayoutItem(x, y, _currentPath, level));
    }

    private readonly List<int> _scopes = new();

    private int _currentPath = -1;

    private readonly List<LayoutItem> _items = [];

    private readonly List<int[]> _paths = [];

    private readonly List<LineAlignmentMode?> _flags = [];

    internal readonly struct LayoutItem
    {
        private readonly double _x;

        private readonly double _y;

        private readonly int _pathIndex;

        private readonly int _level;

        public LayoutItem(double x, double y, int pathIndex, int level) { _x = x; _y = y; _pathIndex = pathIndex; _level = level; }

        public double X => _x;

        public double Y => _y;

        public int PathIndex => _pathIndex;

        public int Level => _level;
    }
}
