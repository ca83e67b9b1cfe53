namespace Daldevel.Protocols;

/// <summary>
/// Outcome of one item of a transfer: the path it was about, its result and whether it was a
/// directory.
/// </summary>
public class BaseTransferItem
{
    public string Name { get; init; }

    public CompletionCode Result { get; init; }

    public bool IsDirectory { get; init; }
}
