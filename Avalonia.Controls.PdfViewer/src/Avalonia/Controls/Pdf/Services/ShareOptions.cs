/*
 * Carries optional title, text, subject, owner window and anchor visual for a share request; every
 * member is nullable.
 */
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Services;
namespace Avalonia.Controls.Pdf.Services;

/// <summary>Options for sharing a document.</summary>
public sealed class ShareOptions
{
    public string? Title { get; set; }
    public string? Text { get; set; }
    public string? Subject { get; set; }
    public TopLevel? Owner { get; set; }
    public Avalonia.Visual? Anchor { get; set; }
}
