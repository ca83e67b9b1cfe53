using System;
using System.Collections.Generic;
using System.Text;

namespace Avalonia.Controls.Documents.Primitives;

/// <summary>
/// Represents contextual information about the page being processed within the document paginator.
/// </summary>
public readonly struct PageContext : IEquatable<PageContext>
{
    /// <summary>
    /// Gets the index of the current page.
    /// </summary>
    public int PageNumber { get; init; }
    
    /// <summary>
    /// Gets the total number of pages in the document.
    /// </summary>
    public int PageCount { get; init; }

    /// <summary>
    /// Initializes a new instance of the <see cref="PageContext"/> struct.
    /// </summary>
    /// <param name="PageNumber">The index of the current page.</param>
    /// <param name="PageCount">The total number of pages in the document.</param>
    public PageContext(int PageNumber, int PageCount)
    {
        this.PageNumber = PageNumber;
        this.PageCount = PageCount;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append("PageContext");
        builder.Append(" { ");
        // PrintMembers always returns true, so the text reads "PageContext { PageNumber = 1,
        // PageCount = 3 }".
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("PageNumber = ");
        builder.Append(PageNumber.ToString());
        builder.Append(", PageCount = ");
        builder.Append(PageCount.ToString());
        return true;
    }

    /// <inheritdoc />
    public static bool operator !=(PageContext left, PageContext right) => !(left == right);
    
    /// <inheritdoc />
    public static bool operator ==(PageContext left, PageContext right) => left.Equals(right);

    /// <inheritdoc />
    public override int GetHashCode()
    {
        // Hashes the same two fields as Equals. The multiplier keeps (1,2) and (2,1) from usually
        // colliding.
        return EqualityComparer<int>.Default.GetHashCode(PageNumber) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(PageCount);
    }

    /// <inheritdoc />
    public override bool Equals(object? obj)
    {
        return obj is PageContext other && Equals(other);
    }

    /// <inheritdoc />
    public bool Equals(PageContext other)
    {
        // Two contexts are equal only when both the page number and the page count match.
        return EqualityComparer<int>.Default.Equals(PageNumber, other.PageNumber) && EqualityComparer<int>.Default.Equals(PageCount, other.PageCount);
    }

    /// <inheritdoc />
    public void Deconstruct(out int PageNumber, out int PageCount)
    {
        // Lets callers write var (number, count) = context.
        PageNumber = this.PageNumber;
        PageCount = this.PageCount;
    }
}
