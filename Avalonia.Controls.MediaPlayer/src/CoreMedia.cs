/// <summary>
/// Declares the value types and enumerations shared with native media code: flag sets, pixel-format
/// codes, error codes, a pair of CmTime bounds and a priority scale. Only the numbers cross the
/// native boundary, so each member must keep its value, and renaming changes nothing on the other
/// side. Some enums give one value two names, which C# allows; those names then compare equal, and
/// a switch cannot use both as case labels because that fails to compile.
/// </summary>
[System.Flags]
internal enum ObjectFlags : ulong
{
    Standard = 1,
    Extended = 2,
    /// <summary>
    /// Combined equals Standard | Extended (1 | 2), so HasFlag(Combined) is true only when both
    /// bits are set.
    /// </summary>
    Combined = 3,
    Advanced = 4,
    Full = 8,
}

[System.Flags]
internal enum AccessFlags : ulong
{
    /// <summary>
    /// None is zero, so HasFlag(None) is true for every value; test with == None instead.
    /// </summary>
    None = 0,
    Granted = 1,
}

/// <summary>
/// The values are uint and are compared as raw numbers, so keep each exactly as written; the small
/// members hold plain integers and the larger ones are verbatim codes.
/// </summary>
internal enum FourCharCode : uint
{
    CodeOne = 1u,
    CodeTwo = 2u,
    CodeFour = 4u,
    CodeEight = 8u,
    OneIndexedGray = 33u,
    TwoIndexedGray = 34u,
    FourIndexedGray = 36u,
    EightIndexedGray = 40u,
    Rgb16BE555 = 16u,
    Rgb24 = 24u,
    Argb32 = 32u,
    Rgb16LE555 = 1278555445u,
    Rgb16LE5551 = 892679473u,
    Rgb16BE565 = 1110783541u,
    Rgb16LE565 = 1278555701u,
    Bgr24 = 842285639u,
    Bgra32 = 1111970369u,
    Abgr32 = 1094862674u,
    Rgba32 = 1380401729u,
    Argb64 = 1647719521u,
    Rgb48 = 1647589490u,
    AlphaGray32 = 1647522401u,
    Gray16 = 1647392359u,
    Rgb30R210 = 1915892016u,
    YpCbCr422_8 = 846624121u,
    YpCbCrA4444_8 = 1983131704u,
    YpCbCrA4444_8R = 1916022840u,
    YpCbCr444_8 = 1983066168u,
    YpCbCr422_16 = 1983000886u,
    YpCbCr422_10 = 1983000880u,
    YpCbCr444_10 = 1983131952u,
    YpCbCr420_8Planar = 2033463856u,
    YpCbCr420_8PlanarFullRange = 1714696752u,
    YpCbCrA422_8BiPlanar = 1630697081u,
    YpCbCr420_8BiPlanarVideoRange = 875704438u,
    YpCbCr420_8BiPlanarFullRange = 875704422u,
    YpCbCr422_8Yuvs = 2037741171u,
    YpCbCr422_8FullRange = 2037741158u,
    Rgb30 = 1378955371u,
    AYpCbCr4444_8 = 2033463352u,
    AYpCbCr4444_16 = 2033463606u,
    OneComponent8 = 1278226488u,
    TwoComponent8 = 843264056u,
    OneComponent16Half = 1278226536u,
    OneComponent32Float = 1278226534u,
    TwoComponent16Half = 843264104u,
    TwoComponent32Float = 843264102u,
    Rgba64Half = 1380411457u,
    Rgba128Float = 1380410945u,
    Rgb30LEPackedWideGamut = 1999843442u,
    Bayer14Grbg = 1735549492u,
    Bayer14Rggb = 1919379252u,
    Bayer14Bggr = 1650943796u,
    Bayer14Gbrg = 1734505012u,
    Argb2101010LEPacked = 1815162994u,
    DisparityFloat16 = 1751411059u,
    DisparityFloat32 = 1717856627u,
    DepthFloat16 = 1751410032u,
    DepthFloat32 = 1717855600u,
    YpCbCr420_10BiPlanarVideoRange = 2016686640u,
    YpCbCr422_10BiPlanarVideoRange = 2016686642u,
    YpCbCr444_10BiPlanarVideoRange = 2016687156u,
    YpCbCr420_10BiPlanarFullRange = 2019963440u,
    YpCbCr422_10BiPlanarFullRange = 2019963442u,
    YpCbCr444_10BiPlanarFullRange = 2019963956u,
    YpCbCr422_8BiPlanarVideoRange = 875704950u,
    YpCbCr422_8BiPlanarFullRange = 875704934u,
    YpCbCr444_8BiPlanarVideoRange = 875836534u,
    YpCbCr444_8BiPlanarFullRange = 875836518u,
    OneComponent10 = 1278226736u,
    OneComponent12 = 1278226738u,
    OneComponent16 = 1278226742u,
    TwoComponent16 = 843264310u,
    VersatileBayer16 = 1651519798u,
    Rgba64DownscaledRaw = 1651521076u,
    Rgba64LE = 1815491698u,
    LosslessBgra32 = 641877825u,
    LosslessRgba64Half = 642934849u,
    LosslessYpCbCr420_8BiPlanarVideoRange = 641234480u,
    LosslessYpCbCr420_8BiPlanarFullRange = 641230384u,
    LosslessYpCbCr420_10PackedBiPlanarVideoRange = 645428784u,
    LosslessYpCbCr422_10PackedBiPlanarVideoRange = 645428786u,
    LosslessYpCbCr420_10PackedBiPlanarFullRange = 645424688u,
    LossyBgra32 = 759318337u,
    LossyYpCbCr420_8BiPlanarVideoRange = 758674992u,
    LossyYpCbCr420_8BiPlanarFullRange = 758670896u,
    LossyYpCbCr420_10PackedBiPlanarVideoRange = 762869296u,
    LossyYpCbCr422_10PackedBiPlanarVideoRange = 762869298u,
}

/// <summary>
/// As a plain int enum, a native result that matches no member still converts without error, so a
/// cast does not prove the value is named.
/// </summary>
internal enum ErrorCode
{
    Success = 0,
    BadRequest = -6660,
    /// <summary>
    /// Shares -6660 with BadRequest: ToString on that value may print either name, and a switch
    /// cannot list both.
    /// </summary>
    BadRequestAlias = -6660,
    Unauthorized = -6661,
    Forbidden = -6662,
    NotFound = -6670,
    Conflict = -6671,
    Gone = -6672,
    TooLarge = -6673,
    Unsupported = -6680,
    Timeout = -6681,
    Unavailable = -6682,
    Overloaded = -6683,
    Aborted = -6689,
    Corrupt = -6690,
    Disconnected = -6691,
    Cancelled = -6699,
}

/// <summary>
/// Two CmTime values bounding a span; as a plain struct, its layout follows declaration order, with
/// Start before End.
/// </summary>
internal struct RangePair
{
    public CmTime Start;
    public CmTime End;
}

internal enum PriorityLevel
{
    Lowest = 1,
    Low = 2,
    Normal = 3,
    High = 4,
    Higher = 5,
    Highest = 6,
    /// <summary>
    /// Default shares 1 with Lowest, so the two cannot be told apart at run time.
    /// </summary>
    Default = 1,
}
