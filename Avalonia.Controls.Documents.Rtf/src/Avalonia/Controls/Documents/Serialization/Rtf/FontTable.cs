namespace Avalonia.Controls.Documents.Serialization.Rtf;

/// <summary>
/// Stores a table of names from an RTF document, keyed by numeric index.
/// </summary>
internal sealed class FontTable {
    /// <summary>
    /// Indexes need not be contiguous, so Count is not the highest index plus one.
    /// </summary>
    readonly Dictionary<int, string> _styles = new();

    /// <summary>
    /// Gets or sets the revision value. Reset to 0 by <see cref="Clear"/>.
    /// </summary>
    public int Revision { get; set; }

    /// <summary>
    /// Adds or replaces an entry in the table.
    /// </summary>
    /// <param name="id">The entry index.</param>
    /// <param name="name">The entry name.</param>
    public void Put(int id, string name) {
        // Indexer assignment means a repeated id silently replaces the earlier name instead of
        // throwing, so the last entry read for an index wins.
        _styles[id] = name;
    }

    /// <summary>
    /// Gets an entry name by its index.
    /// </summary>
    /// <param name="id">The entry index.</param>
    /// <returns>The entry name, or null if not found.</returns>
    public string? Get(int id) {
        // An unknown index yields null rather than throwing, so callers must handle gaps.
        return _styles.TryGetValue(id, out var name) ? name : null;
    }

    /// <summary>
    /// Gets the number of entries in the table.
    /// </summary>
    public int Count => _styles.Count;

    /// <summary>
    /// Clears all entries and resets the revision.
    /// </summary>
    public void Clear() {
        _styles.Clear();
        Revision = 0;
    }
}
