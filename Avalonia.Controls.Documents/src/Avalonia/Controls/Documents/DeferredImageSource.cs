using System;
using System.Threading.Tasks;
using Avalonia.Media;

using Avalonia.Controls.Documents.Imaging;

namespace Avalonia.Controls.Documents;

/// <summary>
/// An image named by a URI and loaded on first use by the given loader.
/// </summary>
public sealed class DeferredImageSource(Func<Task<IImage?>> loader, string sourceUri, string? mimeType) : RichImageSource
{
    public override string? SourceUri => sourceUri;

    public override string? MimeType => mimeType;

    protected override Task<IImage?> ResolveCoreAsync() => loader();
}
