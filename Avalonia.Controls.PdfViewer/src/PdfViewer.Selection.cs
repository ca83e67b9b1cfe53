using System;

/// <summary>
/// Tracks a text selection on a page: the anchor page, start and end character indices,
/// and an optional rectangular region given by an anchor point and a current point.
/// </summary>
internal sealed class TextSelection {
	public int AnchorPage { get; set; } = -1;
	public int StartIndex { get; set; } = -1;
	public int EndIndex { get; set; } = -1;
	public bool IsRegion { get; set; }
	public double AnchorX { get; set; }
	public double AnchorY { get; set; }
	public double CurrentX { get; set; }
	public double CurrentY { get; set; }

	/// <summary>
	/// Equal start and end means a click without a drag, which is not counted as a selection.
	/// </summary>
	public bool HasSelection => AnchorPage >= 0 && StartIndex >= 0 && EndIndex >= 0 && StartIndex != EndIndex;

	/// <summary>
	/// Start and end may be in either order when the drag goes backwards, so readers use First and
	/// Last.
	/// </summary>
	public int FirstIndex => Math.Min(StartIndex, EndIndex);
	public int LastIndex => Math.Max(StartIndex, EndIndex);
	public int SpanLength {
		get {
			if (!HasSelection) {
				return 0;
			}
			// Both ends are inclusive, e.g. start 7 and end 3 give 7 - 3 + 1 = 5 characters.
			return LastIndex - FirstIndex + 1;
		}
	}

	/// <summary>Clears all selection state to "no selection".</summary>
	public void Reset() {
		AnchorPage = -1;
		StartIndex = -1;
		EndIndex = -1;
		IsRegion = false;
		AnchorX = 0;
		AnchorY = 0;
		CurrentX = 0;
		CurrentY = 0;
	}

	/// <summary>Starts a text selection at the given character on the given page.</summary>
	public void BeginSelection(int pageIndex, int charIndex) {
		// AnchorX/Y and CurrentX/Y keep their old values; they only count when IsRegion is true.
		this.AnchorPage = pageIndex;
		this.StartIndex = charIndex;
		this.EndIndex = charIndex;
		this.IsRegion = false;
	}

	/// <summary>Starts a region selection at the given character and point.</summary>
	public void BeginRegion(int pageIndex, int charIndex, double x, double y) {
		this.AnchorPage = pageIndex;
		this.StartIndex = charIndex;
		this.EndIndex = charIndex;
		this.IsRegion = true;
		this.AnchorX = x;
		this.AnchorY = y;
		this.CurrentX = x;
		this.CurrentY = y;
	}

	/// <summary>Updates the end of an active selection.</summary>
	public void ExtendSelection(int endCharIndex) {
		// Ignored until a Begin call has set an anchor, so a stray move event after Reset does
		// nothing.
		if (this.AnchorPage < 0 || this.StartIndex < 0) {
			return;
		}
		// EndIndex may pass StartIndex, which turns the selection around.
		this.EndIndex = endCharIndex;
	}

	/// <summary>Updates the end and the current point of an active selection.</summary>
	public void ExtendRegion(int endCharIndex, double x, double y) {
		if (this.AnchorPage < 0 || this.StartIndex < 0) {
			return;
		}
		this.EndIndex = endCharIndex;
		this.CurrentX = x;
		this.CurrentY = y;
	}

	public event EventHandler? SelectionUpdated;

	/// <summary>Raises the selection-updated event.</summary>
	public void OnSelectionChanged() {
		// Setters do not raise this, so callers invoke it once after a batch of changes.
		SelectionUpdated?.Invoke(this, EventArgs.Empty);
	}
}
