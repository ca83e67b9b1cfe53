using Avalonia.Controls.Pdf.Core;

/// <summary>
/// The factory PdfAdapterFactory falls back to: adapters over the PDFium library.
/// </summary>
internal sealed class DefaultPdfAdapterFactory : IPdfAdapterFactory
{
    public IPdfAdapter CreateAdapter() => new PdfiumAdapter();

    public bool IsSupported => true;

    public int Priority => 0;
}
