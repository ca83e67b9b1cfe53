namespace Avalonia.Controls;

/// <summary>
/// Snapshot of PDF user-access permissions. Returned by
/// <see cref="PdfViewer.GetPermissionsAsync"/>.
/// <para>
/// Note: AP2 surfaces the raw bitfield only – it does not gate any
/// viewer operation on these flags. Apps that require respecting
/// permissions must consult them and decide what to allow.
/// </para>
/// </summary>
public readonly struct PdfPermissions
{
    // PDF spec permission bit indices (1-based per spec, masked here).
    // https://opensource.adobe.com/dc-acrobat-sdk-docs/acrobatsdk/pdfs/acrobatsdk_developer_guide.pdf
    private const uint PrintBit = 4;            // bit 3
    /// <summary>
    /// Each constant is 1 &lt;&lt; (spec bit number - 1). For example, bit 4 gives 1 &lt;&lt; 3 =
    /// 8.
    /// </summary>
    private const uint ModifyBit = 8;           // bit 4
    private const uint CopyBit = 16;            // bit 5
    private const uint AnnotateBit = 32;        // bit 6
    private const uint FormFillBit = 256;       // bit 9
    private const uint ExtractBit = 512;        // bit 10
    private const uint AssembleBit = 1024;      // bit 11
    private const uint PrintHighQualityBit = 2048; // bit 12

    /// <summary>Initializes a permission snapshot from the raw PDF P bitmask.</summary>
    /// <param name="rawValue">Security handler permission bits.</param>
    public PdfPermissions(uint rawValue)
    {
        // Any uint is accepted. The P value in a PDF is a signed 32-bit integer, so negative
        // values such as -4 arrive here as 0xFFFFFFFC, with the reserved high bits set.
        RawValue = rawValue;
    }

    /// <summary>Gets the raw permission bit mask (security handler P value).</summary>
    public uint RawValue { get; }

    /// <summary>
    /// Tests that every bit in the mask is set; with the single-bit constants here, that means the
    /// one bit. default(PdfPermissions) has RawValue 0, so all Can* properties report false.
    /// </summary>
    private bool Has(uint bit) => (RawValue & bit) == bit;

    /// <summary>Gets whether low-resolution printing is allowed.</summary>
    public bool CanPrint => Has(PrintBit);
    /// <summary>Gets whether document modification is allowed.</summary>
    public bool CanModify => Has(ModifyBit);
    /// <summary>Gets whether text and graphics can be copied or extracted.</summary>
    public bool CanCopyContent => Has(CopyBit);
    /// <summary>Gets whether annotations and form fields can be changed.</summary>
    public bool CanAnnotate => Has(AnnotateBit);
    /// <summary>Gets whether form fields can be filled.</summary>
    public bool CanFillForms => Has(FormFillBit);
    /// <summary>Gets whether content can be extracted for accessibility use.</summary>
    public bool CanExtractForAccessibility => Has(ExtractBit);
    /// <summary>Gets whether pages can be assembled, inserted, rotated, or deleted.</summary>
    public bool CanAssemble => Has(AssembleBit);
    /// <summary>Gets whether high-resolution printing is allowed.</summary>
    public bool CanPrintHighQuality => Has(PrintHighQualityBit);
}
