/*
 * Registers a factory that creates XpfMediaPlayer instances with the media player registry as soon
 * as this module is initialized.
 */
using System.Runtime.CompilerServices;
using Avalonia.Controls.MediaPlayer.Abstractions;

namespace Avalonia.Controls.MediaPlayer;

internal static class AccelerateInteropInitializer
{
	[ModuleInitializer]
	public static void Initialize()
	{
		AccelerateMediaPlayerRegistry.RegisterFactory(() => new XpfMediaPlayer());
	}
}
