using System;

namespace Avalonia.Controls.Documents.Serialization.Snapshot;

/// <summary>
/// Ids of the live page bands attached to one section, one nullable slot per
/// (<see cref="PageBandRole"/>, <see cref="PageBandRule"/>) combination.
/// </summary>
public readonly partial record struct PageBandReferences
{
    public Guid? Header { get; init; }

    public Guid? Footer { get; init; }

    public Guid? FirstPageHeader { get; init; }

    public Guid? FirstPageFooter { get; init; }

    /// <summary>True when no band slot carries an id.</summary>
    public bool IsEmpty => Header == null && Footer == null && FirstPageHeader == null && FirstPageFooter == null;

    /// <summary>True when the section names a first-page header or footer.</summary>
    public bool HasFirstPage => FirstPageHeader != null || FirstPageFooter != null;

    // (Default header, Default footer, FirstPage header, FirstPage footer).
    public static readonly (PageBandRole Role, PageBandRule Rule)[] Slots =
    {
        (PageBandRole.Header, PageBandRule.Default),
        (PageBandRole.Footer, PageBandRule.Default),
        (PageBandRole.Header, PageBandRule.FirstPage),
        (PageBandRole.Footer, PageBandRule.FirstPage),
    };

    /// <summary>
    /// Only Header or Footer combined with Default or FirstPage are valid. Any other pair throws
    /// ArgumentOutOfRangeException, named for rule even when role is the unexpected value.
    /// </summary>
    public Guid? this[PageBandRole role, PageBandRule rule] => (role, rule) switch
    {
        (PageBandRole.Header, PageBandRule.Default) => Header,
        (PageBandRole.Footer, PageBandRule.Default) => Footer,
        (PageBandRole.Header, PageBandRule.FirstPage) => FirstPageHeader,
        (PageBandRole.Footer, PageBandRule.FirstPage) => FirstPageFooter,
        _ => throw new ArgumentOutOfRangeException(nameof(rule)),
    };

    /// <summary>
    /// Returns a copy with one slot replaced. Passing null clears that slot, and once all four are
    /// cleared IsEmpty becomes true.
    /// </summary>
    public PageBandReferences With(PageBandRole role, PageBandRule rule, Guid? id) => (role, rule) switch
    {
        (PageBandRole.Header, PageBandRule.Default) => this with { Header = id },
        (PageBandRole.Footer, PageBandRule.Default) => this with { Footer = id },
        (PageBandRole.Header, PageBandRule.FirstPage) => this with { FirstPageHeader = id },
        (PageBandRole.Footer, PageBandRule.FirstPage) => this with { FirstPageFooter = id },
        _ => throw new ArgumentOutOfRangeException(nameof(rule)),
    };
}
