namespace Avalonia.Controls.Pdf.Core;

/// <summary>
/// Factory for creating PDF backend adapter instances.
/// </summary>
public interface IPdfAdapterFactory
{
    /// <summary>
    /// Creates a new adapter instance.
    /// </summary>
    /// <returns>A new PDF adapter instance.</returns>
    IPdfAdapter CreateAdapter();

    /// <summary>
    /// Gets whether this adapter is available on the current platform.
    /// </summary>
    bool IsSupported { get; }

    /// <summary>
    /// Gets the priority of this adapter. Higher priority adapters are preferred.
    /// </summary>
    int Priority { get; }
}
