/*
 * An immutable, init-only settings record with a backend flag, a log verbosity and optional extra
 * arguments.
 */
namespace Avalonia.Media;

public record VlcMediaPlayerOptions
{
    public bool ForceVlcBackend { get; init; }
    public int LogVerbosity { get; init; }
    public string[]? AdditionalArgs { get; init; }
}
