/// <summary>
/// Declares integer enumerations shared with native code: connection states, sort and selection
/// modes, event kind codes in two parallel enums, flag sets and many small ordinal scales. Only the
/// numbers cross the boundary, so each must stay as written. Several enums have no zero member, so
/// their default value matches no name. ReadMode gives one value two names, which affects ToString
/// and switch labels.
/// </summary>
internal enum ConnectionState
{
    Closed = 0,
    Connecting = 1,
    Connected = 2,
    Faulted = 3,
    Disposed = 4,
}

internal enum SortOrder
{
    Ascending = 0,
    Descending = 1,
    Unsorted = 2,
}

/// <summary>
/// No member is 0, so default(SelectionMode) matches none of them; None is -1.
/// </summary>
internal enum SelectionMode
{
    None = -1,
    Single = 1,
    Multiple = 2,
    Range = 3,
    Toggle = 4,
    All = 5,
}

/// <summary>
/// The tag values are compared as raw uint numbers, so keep each exactly as written.
/// </summary>
internal enum DeviceTag : uint
{
    TagA = 892425810u,
    TagB = 909203026u,
    TagC = 875714130u,
    TagD = 842225234u,
    TagE = 1094862674u,
    TagF = 842094169u,
    TagG = 808596553u,
    TagH = 842094158u,
    TagI = 844715353u,
    TagJ = 1498831189u,
    TagK = 808596554u,
    TagL = 842150985u,
    TagM = 1095911234u,
}

internal enum ReadMode
{
    Off = 0,
    On = 1,
    Auto = 2,
    /// <summary>
    /// OnAlias shares 1 with On, so a switch cannot list both, and ToString of 1 may return either
    /// name.
    /// </summary>
    OnAlias = 1,
}

/// <summary>
/// Codes fall in blocks: 0 to 6, then 256 to 285, 512 to 516, 768 to 771, 1024 to 1026, 1282 and
/// 1283, and 1536 to 1546; numbers in the gaps are not members.
/// </summary>
internal enum KeyCode
{
    MediaMetaChanged = 0,
    MediaSubItemAdded = 1,
    MediaDurationChanged = 2,
    MediaParsedChanged = 3,
    MediaFreed = 4,
    MediaStateChanged = 5,
    MediaSubItemTreeAdded = 6,
    Code256 = 256,
    MediaPlayerNothingSpecial = 257,
    MediaPlayerOpening = 258,
    MediaPlayerBuffering = 259,
    MediaPlayerPlaying = 260,
    MediaPlayerPaused = 261,
    MediaPlayerStopped = 262,
    Code263 = 263,
    Code264 = 264,
    MediaPlayerEndReached = 265,
    MediaPlayerEncounteredError = 266,
    MediaPlayerTimeChanged = 267,
    MediaPlayerPositionChanged = 268,
    MediaPlayerSeekableChanged = 269,
    Code270 = 270,
    Code271 = 271,
    Code272 = 272,
    MediaPlayerLengthChanged = 273,
    Code274 = 274,
    Code275 = 275,
    Code276 = 276,
    Code277 = 277,
    Code278 = 278,
    Code279 = 279,
    Code280 = 280,
    Code281 = 281,
    Code282 = 282,
    Code283 = 283,
    Code284 = 284,
    Code285 = 285,
    Code512 = 512,
    Code513 = 513,
    Code514 = 514,
    Code515 = 515,
    Code516 = 516,
    Code768 = 768,
    Code769 = 769,
    Code770 = 770,
    Code771 = 771,
    Code1024 = 1024,
    Code1025 = 1025,
    Code1026 = 1026,
    Code1282 = 1282,
    Code1283 = 1283,
    Code1536 = 1536,
    Code1537 = 1537,
    Code1538 = 1538,
    Code1539 = 1539,
    Code1540 = 1540,
    Code1541 = 1541,
    Code1542 = 1542,
    Code1543 = 1543,
    Code1544 = 1544,
    Code1545 = 1545,
    Code1546 = 1546,
}

internal enum Priority
{
    Level1 = 1,
    Level2 = 2,
    Level3 = 3,
    Level4 = 4,
}

/// <summary>
/// Flags combine bitwise: Read | Write is 3, and HasFlag(Read) on 3 is true.
/// </summary>
[System.Flags]
internal enum Permissions
{
    None = 0,
    Read = 1,
    Write = 2,
    Execute = 4,
    Delete = 8,
}

internal enum Phase
{
    Init = 0,
    Run = 1,
    Done = 2,
}

internal enum Step2
{
    Stage0 = 0,
    Stage1 = 1,
    Stage2 = 2,
    Stage3 = 3,
    Stage4 = 4,
    Stage5 = 5,
}

internal enum Offset
{
    Unset = -1,
    Zero = 0,
    One = 1,
    Two = 2,
    Three = 3,
    Four = 4,
    Five = 5,
    Six = 6,
    Seven = 7,
    Eight = 8,
}

internal enum Index : uint
{
    Index0 = 0u,
    Index1 = 1u,
    Index2 = 2u,
    Index3 = 3u,
    Index4 = 4u,
    Index5 = 5u,
    Index6 = 6u,
    Index7 = 7u,
    Index8 = 8u,
    Index9 = 9u,
    Index10 = 10u,
    Index11 = 11u,
    Index12 = 12u,
    Index13 = 13u,
    Index14 = 14u,
    Index15 = 15u,
    Index16 = 16u,
    Index17 = 17u,
}

internal enum Mode
{
    ModeA = 0,
    ModeB = 1,
    ModeC = 2,
}

internal enum Direction
{
    Backward = -1,
    Neutral = 0,
    Forward = 1,
    Reverse = 2,
}

internal enum Alignment
{
    Unset = -1,
    Left = 1,
    Center = 2,
    Right = 3,
    Justify = 4,
    Fill = 5,
}

/// <summary>
/// No member has the value 0, 3 or 9, so casting those numbers yields an unnamed value.
/// </summary>
internal enum Status
{
    Unknown = -1,
    Ok = 1,
    Warning = 2,
    Error = 4,
    Fatal = 5,
    Pending = 6,
    Active = 7,
    Inactive = 8,
    Disabled = 10,
}

internal enum Mode3
{
    ModeX = 0,
    ModeY = 1,
    ModeZ = 2,
}

/// <summary>
/// Matches KeyCode value for value, with F0 to F6 standing for codes 0 to 6, and also defines 1280
/// and 1281, which KeyCode lacks.
/// </summary>
internal enum Flags2
{
    F0 = 0,
    F1 = 1,
    F2 = 2,
    F3 = 3,
    F4 = 4,
    F5 = 5,
    F6 = 6,
    Code256 = 256,
    Code257 = 257,
    Code258 = 258,
    Code259 = 259,
    Code260 = 260,
    Code261 = 261,
    Code262 = 262,
    Code263 = 263,
    Code264 = 264,
    Code265 = 265,
    Code266 = 266,
    Code267 = 267,
    Code268 = 268,
    Code269 = 269,
    Code270 = 270,
    Code271 = 271,
    Code272 = 272,
    Code273 = 273,
    Code274 = 274,
    Code275 = 275,
    Code276 = 276,
    Code277 = 277,
    Code278 = 278,
    Code279 = 279,
    Code280 = 280,
    Code281 = 281,
    Code282 = 282,
    Code283 = 283,
    Code284 = 284,
    Code285 = 285,
    Code512 = 512,
    Code513 = 513,
    Code514 = 514,
    Code515 = 515,
    Code516 = 516,
    Code768 = 768,
    Code769 = 769,
    Code770 = 770,
    Code771 = 771,
    Code1024 = 1024,
    Code1025 = 1025,
    Code1026 = 1026,
    Code1280 = 1280,
    Code1281 = 1281,
    Code1282 = 1282,
    Code1283 = 1283,
    Code1536 = 1536,
    Code1537 = 1537,
    Code1538 = 1538,
    Code1539 = 1539,
    Code1540 = 1540,
    Code1541 = 1541,
    Code1542 = 1542,
    Code1543 = 1543,
    Code1544 = 1544,
    Code1545 = 1545,
    Code1546 = 1546,
}

internal enum Phase2
{
    None = 0,
    Begin = 2,
    Middle = 3,
    End = 4,
}

internal enum Kind2
{
    KindA = 0,
    KindB = 1,
    KindC = 2,
    KindD = 3,
}

internal enum Level
{
    LevelA = 1,
    LevelB = 2,
    LevelC = 3,
    LevelD = 4,
}

[System.Flags]
internal enum Options
{
    None = 0,
    Flag1 = 1,
    Flag2 = 2,
    Flag4 = 4,
    Flag8 = 8,
}

internal enum Encoding2
{
    Utf8 = 0,
    Ascii = 1,
}

internal enum Ordering
{
    Zero = 0,
    One = 1,
    Two = 2,
    Three = 3,
    Four = 4,
    Five = 5,
}

internal enum Rank
{
    Rank0 = 0,
    Rank1 = 1,
    Rank2 = 2,
    Rank3 = 3,
    Rank4 = 4,
    Rank5 = 5,
}

internal enum Mode4
{
    ModeOne = 0,
    ModeTwo = 1,
    ModeThree = 2,
}

internal enum Shift
{
    MinusOne = -1,
    Zero = 0,
    One = 1,
    Two = 2,
    Three = 3,
    Four = 4,
    Five = 5,
    Six = 6,
    Seven = 7,
    Eight = 8,
}

/// <summary>
/// Values are kept verbatim; none is zero, so default(Size2) matches no member.
/// </summary>
internal enum Size2
{
    SizeA = 7471104,
    SizeB = 6750208,
    SizeC = 7929856,
    SizeD = 6422528,
    SizeE = 6881280,
}

/// <summary>
/// Dirty and Locked combine to 3; with no None member, 0 means neither flag is set.
/// </summary>
[System.Flags]
internal enum RecordFlags
{
    Dirty = 1,
    Locked = 2,
}

internal enum Offset2
{
    MinusOne = -1,
    Zero = 0,
    One = 1,
    Two = 2,
}

internal enum Step22
{
    Step0 = 0,
    Step1 = 1,
    Step2 = 2,
    Step3 = 3,
    Step4 = 4,
    Step5 = 5,
}

/// <summary>
/// ModeBig is 256, outside the range of the 0 and 1 used by the other members.
/// </summary>
internal enum Mode5
{
    ModeNone = 0,
    ModeOne = 1,
    ModeBig = 256,
}
