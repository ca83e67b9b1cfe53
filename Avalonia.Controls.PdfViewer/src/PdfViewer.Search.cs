using System;
using System.Collections.Generic;
using Avalonia.Controls.Pdf.Core;

/// <summary>
/// Holds search results, the current match and a per-page index of matches,
/// with wrap-around navigation between results.
/// </summary>
internal sealed class PdfSearchState {
	/// <summary>
	/// Results are never null; an empty array stands for "no search" so Count and indexing need no
	/// null checks.
	/// </summary>
	private IReadOnlyList<PdfSearchResult> _results = Array.Empty<PdfSearchResult>();
	/// <summary>
	/// -1 means no current match; otherwise it is always a valid index into _results.
	/// </summary>
	private int _currentIndex = -1;
	private readonly Dictionary<int, List<int>> _resultIndicesByPage = new Dictionary<int, List<int>>();

	public event EventHandler? ResultsChanged;

	public IReadOnlyList<PdfSearchResult> Results => _results;

	public int CurrentIndex => _currentIndex;

	public PdfSearchResult? Current {
		get {
			if (_currentIndex < 0 || _currentIndex >= _results.Count) {
				return null;
			}
			return _results[_currentIndex];
		}
	}

	public int Count => _results.Count;

	/// <summary>Replaces the results and selects the first one, if any.</summary>
	public void SetResults(IReadOnlyList<PdfSearchResult>? results) {
		_results = results ?? Array.Empty<PdfSearchResult>();
		// The page index must be rebuilt before listeners run, because handlers may call
		// GetPageMatches.
		RebuildPageIndex(_results);
		_currentIndex = _results.Count > 0 ? 0 : -1;
		ResultsChanged?.Invoke(this, EventArgs.Empty);
	}

	public void Clear() {
		_results = Array.Empty<PdfSearchResult>();
		_resultIndicesByPage.Clear();
		_currentIndex = -1;
		ResultsChanged?.Invoke(this, EventArgs.Empty);
	}

	public void MoveNext() {
		if (_results.Count == 0) {
			return;
		}
		// Wraps from the last result to the first, e.g. index 4 of 5 becomes 0. From -1 it moves
		// to 0.
		_currentIndex = (_currentIndex + 1) % _results.Count;
		ResultsChanged?.Invoke(this, EventArgs.Empty);
	}

	public void MovePrevious() {
		if (_results.Count == 0) {
			return;
		}
		// Adding Count before the modulo keeps the result non-negative, e.g. index 0 of 5 gives (0
		// - 1 + 5) % 5 = 4.
		_currentIndex = (_currentIndex - 1 + _results.Count) % _results.Count;
		ResultsChanged?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>Returns the indices of the results on the given page.</summary>
	public List<int> GetPageMatches(int pageIndex) {
		// The stored list is returned, not a copy. A page with no matches gets a fresh empty list.
		return _resultIndicesByPage.TryGetValue(pageIndex, out var list)
			? list
			: new List<int>();
	}

	/// <summary>Indexes results by page for O(1) page lookup.</summary>
	private void RebuildPageIndex(IReadOnlyList<PdfSearchResult> results) {
		_resultIndicesByPage.Clear();
		for (int i = 0; i < results.Count; i++) {
			int page = results[i].PageIndex;
			if (!_resultIndicesByPage.TryGetValue(page, out var list)) {
				list = new List<int>();
				_resultIndicesByPage[page] = list;
			}
			// Indices are added in result order, so each page's list stays ascending.
			list.Add(i);
		}
	}
}
