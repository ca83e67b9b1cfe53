/*
 * Declares thirteen internal enums. Three are [Flags] types whose values combine with bitwise OR;
 * the other ten number their members from zero in declaration order, and four of the thirteen use
 * uint as the underlying type.
 */
#nullable enable

internal enum ProgressStage
{
    Idle,
    Started,
    Running,
    Paused,
    Finished
}

[System.Flags]
internal enum FeatureFlags
{
    /// <summary>
    /// Values 64, 128 and 256 are left unassigned; for example, Read | Write | Archive is 1 + 2 +
    /// 512 = 515.
    /// </summary>
    None = 0,
    Read = 1,
    Write = 2,
    Execute = 4,
    Delete = 8,
    Create = 16,
    Modify = 32,
    Archive = 512,
    Hidden = 1024,
    Offline = 2048,
    Compressed = 4096,
    Encrypted = 8192,
    Temporary = 16384
}

internal enum CommandId : uint
{
    Unset,
    Open,
    Read,
    Write,
    Seek,
    Flush,
    Close,
    Reset
}

internal enum ImportanceLevel
{
    Lowest,
    Low,
    Normal,
    High
}

internal enum ConnectionState : uint
{
    Closed,
    Opening,
    Open,
    Closing,
    Faulted,
    Disposed
}

internal enum ShapeKind : uint
{
    Point,
    Line,
    Rectangle,
    Ellipse,
    Polygon,
    Path,
    Group,
    Image,
    Text
}

[System.Flags]
internal enum AccessFlags : uint
{
    None = 0,
    Read = 1,
    Write = 2,
    Execute = 4
}

internal enum RenderMode
{
    Off,
    Low,
    Medium,
    High
}

internal enum OperationCode
{
    /// <summary>
    /// Code0 to Code28 take the values 0 to 28, so TextSelect follows as 29.
    /// </summary>
    Code0,
    Code1,
    Code2,
    Code3,
    Code4,
    Code5,
    Code6,
    Code7,
    Code8,
    Code9,
    Code10,
    Code11,
    Code12,
    Code13,
    Code14,
    Code15,
    Code16,
    Code17,
    Code18,
    Code19,
    Code20,
    Code21,
    Code22,
    Code23,
    Code24,
    Code25,
    Code26,
    Code27,
    Code28,
    /// <summary>Not a PDF subtype: the viewer's text-selection tool among its active kinds.</summary>
    TextSelect
}

[System.Flags]
internal enum OptionFlags
{
    /// <summary>
    /// Ten single-bit values from 1 to 512, so any mix fits in ten bits; for example, Alpha | Gamma
    /// is 5.
    /// </summary>
    None = 0,
    Alpha = 1,
    Beta = 2,
    Gamma = 4,
    Delta = 8,
    Epsilon = 16,
    Zeta = 32,
    Eta = 64,
    Theta = 128,
    Iota = 256,
    Kappa = 512
}

internal enum ToggleState
{
    /// <summary>
    /// Off is 0, so a default ToggleState is Off.
    /// </summary>
    Off,
    On
}

internal enum SortOrder
{
    None,
    Ascending,
    Descending
}

internal enum StatusCode
{
    /// <summary>
    /// Ok is 0 and is therefore the default value.
    /// </summary>
    Ok,
    Pending,
    Queued,
    Running,
    Paused,
    Cancelled,
    Failed,
    Retrying,
    Skipped,
    Completed
}
