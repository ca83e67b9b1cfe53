/*
 * Declares an empty options record that adds no members of its own.
 */
namespace Avalonia.Media;

public record MFMediaPlayerOptions;
