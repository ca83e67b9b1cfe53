using System;
using Avalonia;
using Avalonia.X11;
using Gtk;
using AvaloniaColor = Avalonia.Media.Color;

namespace Client.Views.Controls;

/// <summary>
/// GTK socket showing Avalonia content through Avalonia's XEmbed plug (X11 only). The plug's
/// window joins the socket once the socket is realized, and follows its size and scale factor.
/// </summary>
public class AvaloniaXEmbedGtkSocket : Socket
{
	private readonly XEmbedPlug plug;

	public AvaloniaXEmbedGtkSocket(Gdk.RGBA backgroundColor)
		: this(AvaloniaColor.FromArgb((byte)(backgroundColor.Alpha * 255), (byte)(backgroundColor.Red * 255), (byte)(backgroundColor.Green * 255), (byte)(backgroundColor.Blue * 255)))
	{
	}

	public AvaloniaXEmbedGtkSocket(AvaloniaColor backgroundColor)
	{
		plug = XEmbedPlug.Create();
		plug.BackgroundColor = backgroundColor;

		Realized += (_, _) =>
		{
			AddId((ulong)plug.Handle);
			plug.ScaleFactor = ScaleFactor;
		};
		SizeAllocated += (_, args) => plug.ProcessInteractiveResize(new PixelSize(args.Allocation.Width * ScaleFactor, args.Allocation.Height * ScaleFactor));
		HierarchyChanged += (_, _) => TopLevelChanged?.Invoke(this, EventArgs.Empty);
		AddNotification("scale-factor", (_, _) =>
		{
			plug.ScaleFactor = ScaleFactor;
			ScaleFactorChanged?.Invoke(this, EventArgs.Empty);
		});
	}

	/// <summary>
	/// Raised when the socket moves to another toplevel (its inherited background may change).
	/// </summary>
	public event EventHandler TopLevelChanged;

	public event EventHandler ScaleFactorChanged;

	public object Content
	{
		get => plug.Content;
		set => plug.Content = value;
	}

	public AvaloniaColor BackgroundColor
	{
		get => plug.BackgroundColor;
		set => plug.BackgroundColor = value;
	}

	/// <summary>
	/// GTK's integer scale factor of the monitor showing the socket.
	/// </summary>
	public int ScaleFactor => (int)GetProperty("scale-factor").Val;

	/// <summary>
	/// The scale the Avalonia content renders at.
	/// </summary>
	public double ResolveAvaloniaScaleFactor() => plug.ScaleFactor;

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			plug.Dispose();
		}

		base.Dispose(disposing);
	}
}
