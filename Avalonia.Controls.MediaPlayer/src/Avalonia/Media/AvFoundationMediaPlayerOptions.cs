/*
 * Empty record: it holds no settings, so all instances compare equal.
 */
namespace Avalonia.Media;

public record AvFoundationMediaPlayerOptions
{
}
