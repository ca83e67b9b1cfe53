/*
 * Embeds an Avalonia view in a GTK container through an XEmbed socket when the display is X11, and
 * shows a label instead on any other display. The constructor resolves the view, passes on the
 * engine, hooks theme and size events, builds the socket and starts size-to-content tracking, in
 * that order. Sizes move from Avalonia units to GTK logical points by multiplying by the Avalonia
 * scale and dividing by the socket's GTK scale factor, on realize and again on every scale change.
 * The socket background is sampled from the ancestors' rendered styles, and Dispose detaches each
 * handler before disposing the socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using Window = Gtk.Window;

namespace Client.Views.Controls;

public class AvaloniaWidget<TViewModel> : AvaloniaWidget, IEngine where TViewModel : class
{
	/// <summary>
	/// Stays null on non-X11 displays, so every sizing and coloring path checks it first.
	/// </summary>
	private AvaloniaXEmbedGtkSocket socket;
	private IDisposable sizeToContentPropertySubscription;
	/// <summary>
	/// Non-null exactly while ContentMeasured is observed; SubscribeToContentMeasuredChanges uses
	/// this to avoid subscribing twice.
	/// </summary>
	private IDisposable layoutUpdatedSubscription;

	public AvaloniaWidget(ConnectionEngine engine, TViewModel embeddableViewModel) : this(embeddableViewModel, engine)
	{
	}

	public AvaloniaWidget(TViewModel embeddableViewModel, ConnectionEngine engine = null)
	{
		// The generic lookup runs only on an exact type match; a subclass instance falls through
		// to the runtime-type lookup, and only that path assigns DataContext here.
		if (embeddableViewModel.GetType() == typeof(TViewModel))
		{
			BaseView = ViewLocator.GetViewForViewModel<TViewModel>(embeddableViewModel);
		}

		// If not found that way, try finding a view for the runtime type
		if (BaseView == null)
		{
			BaseView = ViewLocator.GetViewForViewModel(embeddableViewModel.GetType());
			if (BaseView is not null)
			{
				BaseView.DataContext = embeddableViewModel;
			}
		}

		// An explicit engine takes precedence over one the view model exposes through IEngine.
		if (engine != null)
		{
			LoadEngine(engine);
		}
		else if (embeddableViewModel is IEngine { Engine: not null } vm)
		{
			LoadEngine(vm.Engine);
		}

		if (BaseView != null)
		{
			BaseView.SizeChanged += AvaloniaView_OnSizeChanged;
		}

		var app = Avalonia.Application.Current;
		if (app != null)
		{
			app.ActualThemeVariantChanged += Avalonia_OnActualThemeVariantChanged;
		}
		// The socket does not exist yet, so this only sets the base widget's visibility.
		Visible = true;
		Hexpand = true;
		HexpandSet = true;
		Vexpand = true;
		VexpandSet = true;

		// The socket takes BaseView as its Content, so it must be built after the view is
		// resolved.
		InitializeSocket();
		SetupSizeToContentHandling();
	}

	private void Avalonia_OnActualThemeVariantChanged(object sender, EventArgs e)
	{
		UpdateBackgroundColor();
	}

	private void AvaloniaView_OnSizeChanged(object sender, Avalonia.Controls.SizeChangedEventArgs e)
	{
		if (socket != null)
		{
			double avaloniaScale = EffectiveAvaloniaScale;
			// Example: a desired height of 300 at Avalonia scale 2 and GTK scale 2 requests 300
			// points.
			int heightRequest = (int)(BaseView.DesiredViewSize.Height * avaloniaScale / socket.ScaleFactor);
			socket.HeightRequest = heightRequest;
			HeightRequest = heightRequest;
		}
	}

	public new Daldevel.CynoNor.BaseAvaloniaView BaseView
	{
		get => base.View;
		// Settable only during construction.
		private init => base.View = value;
	}

	public Daldevel.CynoNor.BaseAvaloniaView<TViewModel> View => base.View as Daldevel.CynoNor.BaseAvaloniaView<TViewModel>;

	public TViewModel ViewModel => BaseView?.DataContext as TViewModel;

	public new int InitialWidth { get; private set; }
	public new int InitialHeight { get; private set; }

	public new bool Visible
	{
		get => base.Visible;
		set
		{
			base.Visible = value;
			if (socket != null)
			{
				socket.Visible = value;
			}
		}
	}

	public new bool Sensitive
	{
		get => base.Sensitive;
		set
		{
			base.Sensitive = value;
			if (socket != null)
			{
				socket.Sensitive = value;
			}
		}
	}

	public new ConnectionEngine Engine { get; private set; }

	public new void ClearEngine(bool doOnEngineChanged = true)
	{
		// Installs ConnectionEngine.Dummy rather than null.
		LoadEngine(ConnectionEngine.Dummy);
	}

	public new void LoadEngine(ConnectionEngine engine)
	{
		Engine = engine;
		// ViewModel is read from the view's DataContext, so the engine reaches the view model only
		// when a view was found.
		if (ViewModel is IEngine engineViewModel)
		{
			engineViewModel.LoadEngine(engine);
		}
	}

	protected override void OnRealized()
	{
		base.OnRealized();

		try
		{
			// If realizing fails, the socket is rebuilt, but the new one is not realized here.
			socket?.Realize();
		}
		catch (Exception)
		{
			InitializeSocket();
		}

		UpdateBackgroundColor();

		if (BaseView == null)
			return;

		// A zero or NaN size counts as unset and falls back to DesiredSize after measuring with
		// unlimited space.
		bool hasWidth = BaseView.Width != 0 && !double.IsNaN(BaseView.Width);
		bool hasHeight = BaseView.Height != 0 && !double.IsNaN(BaseView.Height);


		try
		{
			BaseView.Measure(Avalonia.Size.Infinity);
		}
		catch (Exception)
		{
			// ignored
		}

		var width = hasWidth ? BaseView.Width : BaseView.DesiredSize.Width;
		var height = hasHeight ? BaseView.Height : BaseView.DesiredSize.Height;

		// These unscaled values are overwritten just below with the scaled ones.
		InitialWidth = (int)width;
		InitialHeight = (int)height;

		double avaloniaScale = EffectiveAvaloniaScale;
		int gtkScaleFactor = socket?.ScaleFactor ?? 1;
		
		// Convert to GTK's logical points once
		InitialWidth = (int)((width * avaloniaScale) / gtkScaleFactor);
		// Example: width 800 at Avalonia scale 1.5 and GTK scale 2 gives (800 * 1.5) / 2 = 600
		// points.
		InitialHeight = (int)((height * avaloniaScale) / gtkScaleFactor);
		
		SizeAllocate(new Rectangle(0, 0, InitialWidth, InitialHeight));
		// Clearing the explicit size lets the view follow the host, and makes a later realize fall
		// back to DesiredSize.
		BaseView.Width = double.NaN;
		BaseView.Height = double.NaN;

		// The minimum is MinWidth/MinHeight when set, otherwise the measured desired size.
		var minWidth = BaseView.MinWidth != 0 && !double.IsNaN(BaseView.MinWidth) ? BaseView.MinWidth : BaseView.DesiredSize.Width;
		var minHeight = BaseView.MinHeight != 0 && !double.IsNaN(BaseView.MinHeight) ? BaseView.MinHeight : BaseView.DesiredSize.Height;

		if (socket != null)
		{
			// Convert to GTK's logical points by accounting for both Avalonia and GTK scaling
			socket.WidthRequest = (int)((minWidth * avaloniaScale) / socket.ScaleFactor);
			socket.HeightRequest = (int)((minHeight * avaloniaScale) / socket.ScaleFactor);
			
			WidthRequest = (int)((minWidth * avaloniaScale) / socket.ScaleFactor);
			HeightRequest = (int)((minHeight * avaloniaScale) / socket.ScaleFactor);
		}

		BaseView.IsActive = true;
		// AvaloniaView_OnSizeChanged later reads this height to set the socket's height request.
		BaseView.DesiredViewSize = new global::Avalonia.Size(minWidth, minHeight);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			var app = Avalonia.Application.Current;
			if (app != null)
			{
				// Handlers are detached before the socket is disposed, so none fire on a disposed
				// socket.
				app.ActualThemeVariantChanged -= Avalonia_OnActualThemeVariantChanged;
			}
			if (BaseView != null)
			{
				BaseView.SizeChanged -= AvaloniaView_OnSizeChanged;
			}
			sizeToContentPropertySubscription?.Dispose();
			layoutUpdatedSubscription?.Dispose();
			if (socket != null) socket.ScaleFactorChanged -= OnSocketScaleFactorChanged;
			socket?.Dispose();
		}
		
		base.Dispose(disposing);
	}

	/// <summary>
	/// Returns the effective Avalonia scale factor, or 1 when there is no socket.
	/// </summary>
	private double EffectiveAvaloniaScale => socket?.ResolveAvaloniaScaleFactor() ?? 1.0;

	/// <summary>
	/// Recomputes size requests for a new scale from the minimum size only; Width and Height are
	/// not consulted, unlike OnRealized.
	/// </summary>
	private void OnSocketScaleFactorChanged(object sender, EventArgs e)
	{
		if (socket == null || BaseView == null) return;

		double avaloniaScale = EffectiveAvaloniaScale;
		int gtkScaleFactor = socket.ScaleFactor;

		double width, height;
		try
		{
			BaseView.Measure(Avalonia.Size.Infinity);
		}
		catch (Exception)
		{
		}

		var minWidth = BaseView.MinWidth != 0 && !double.IsNaN(BaseView.MinWidth) ? BaseView.MinWidth : BaseView.DesiredSize.Width;
		var minHeight = BaseView.MinHeight != 0 && !double.IsNaN(BaseView.MinHeight) ? BaseView.MinHeight : BaseView.DesiredSize.Height;
		width = minWidth;
		height = minHeight;

		socket.WidthRequest = (int)((width * avaloniaScale) / gtkScaleFactor);
		socket.HeightRequest = (int)((height * avaloniaScale) / gtkScaleFactor);

		WidthRequest = (int)((width * avaloniaScale) / gtkScaleFactor);
		HeightRequest = (int)((height * avaloniaScale) / gtkScaleFactor);

		BaseView.DesiredViewSize = new Avalonia.Size(width, height);
		// Asks GTK to lay out again with the new requests.
		QueueResize();
	}

	private void InitializeSocket()
	{
		// On a rebuild from OnRealized, the old socket is removed from the container before it is
		// disposed.
		if (socket != null)
		{
			Remove(socket);
			socket?.Dispose();
			socket = null;
		}

		var display = Display.Default;
		var displayType = display.NativeType;
		var typeString = displayType.ToString();

		// The native display type name is matched case-insensitively against "X11".
		if (typeString.Contains("X11", StringComparison.InvariantCultureIgnoreCase))
		{
			// At construction Parent is usually null, so sampling returns null and the default
			// color is used until a later update.
			socket = new AvaloniaXEmbedGtkSocket(SampleBackgroundColor() ?? AvaloniaColorHelper.DefaultBackgroundColor)
			{
				Content = BaseView
			};
			// A new top level means different ancestors, so the background is sampled again.
			socket.TopLevelChanged += (_, _) =>
			{
				UpdateBackgroundColor();
			};
			socket.ScaleFactorChanged += OnSocketScaleFactorChanged;
			Add(socket);
			socket.Visible = true;
		}
		else
		{
			// The socket stays null here, so scaling, sizing and background updates all skip.
			Add(new Label(UIResources.lblX11RequiredForAvalonia) { UseUnderline = false });
		}
	}

	private void UpdateBackgroundColor()
	{
		if (socket != null)
		{
			socket.BackgroundColor = SampleBackgroundColor() ?? AvaloniaColorHelper.DefaultBackgroundColor;
		}
	}

	private void SetupSizeToContentHandling()
	{
		if (BaseView == null)
			return;

		// The observable also reports the current value, so the starting mode is applied as well
		// as later changes.
		sizeToContentPropertySubscription = Avalonia.AvaloniaObjectExtensions.GetObservable(BaseView, Daldevel.CynoNor.BaseAvaloniaView.SizeToContentProperty).Subscribe(sizeToContent =>
		{
			if (sizeToContent != Avalonia.Controls.SizeToContent.Manual)
			{
				SubscribeToContentMeasuredChanges();
			}
			else
			{
				UnsubscribeToContentMeasuredChanges();
			}
		});
	}

	private void SubscribeToContentMeasuredChanges()
	{
		if (BaseView == null || layoutUpdatedSubscription != null)
			return;

		layoutUpdatedSubscription = System.Reactive.Linq.Observable
			.FromEventPattern<Daldevel.CynoNor.ContentMeasuredEventArgs>(
				h => BaseView.ContentMeasured += h,
				h => BaseView.ContentMeasured -= h)
			.Subscribe(eventPattern =>
			{
				if (BaseView == null)
					return;

				// The mode is read again because it can become Manual before this subscription is
				// disposed.
				var sizeToContent = BaseView.SizeToContent;
				if (sizeToContent != Avalonia.Controls.SizeToContent.Manual)
				{
					var measuredSize = eventPattern.EventArgs.MeasuredSize;
					UpdateSizeBasedOnContent(sizeToContent, measuredSize);
				}
			});
	}

	private void UnsubscribeToContentMeasuredChanges()
	{
		layoutUpdatedSubscription?.Dispose();
		layoutUpdatedSubscription = null;
	}

	private void UpdateSizeBasedOnContent(Avalonia.Controls.SizeToContent sizeToContent, Avalonia.Size measuredSize)
	{
		if (BaseView == null)
			return;

		try
		{
			// Errors thrown by resize handlers are logged at debug level and swallowed.
			RaiseSizeToContentResizeRequested(new Daldevel.CynoNor.ContentMeasuredEventArgs(measuredSize));
		}
		catch (Exception ex)
		{
			LogManager.LogDebug(ex);
		}
	}

	// Samples the background rendered by the ancestor widgets at the center of this widget,
	// so that the embedded surface blends with its surroundings.
	// Transparent parts are blended with the default Avalonia background color.
	private Avalonia.Media.Color? SampleBackgroundColor()
	{
		if (Parent == null)
			return null;

		var ancestorChain = new Stack<Widget>();
		// Ancestors are pushed up to the nearest Window, so popping paints from the Window down to
		// the direct parent.
		for (var widget = Parent; widget != null; widget = widget.Parent)
		{
			ancestorChain.Push(widget);
			if (widget is Window)
				break;
		}

		if (ancestorChain.Count == 0)
			return null;

		using var surface = new Cairo.ImageSurface(Cairo.Format.Argb32, 1, 1);
		using var ctx = new Cairo.Context(surface);

		// Clip Cairo to a 1x1 output in the center of the Widget.
		ctx.Rectangle(0, 0, 1, 1);
		ctx.Clip();

		var sampleAllocation = Allocation;
		// The sample point is the widget's center, clamped to be non-negative.
		int sampleX = Math.Max(0, sampleAllocation.Width / 2);
		int sampleY = Math.Max(0, sampleAllocation.Height / 2);

		// Render all the ancestor styles backgrounds, from Window downwards
		while (ancestorChain.Count > 0)
		{
			// The sample point is translated into each ancestor's coordinates, and the context is
			// shifted so that point lands on the single clipped pixel.
			var ancestor = ancestorChain.Pop();

			// Skip ancestors the sample point cannot be translated to.
			if (!TranslateCoordinates(ancestor, sampleX, sampleY, out int translatedX, out int translatedY))
				continue;

			var ctxStyle = ancestor.StyleContext;
			// Save and Restore undo the state and class changes made below.
			ctxStyle.Save();

			try
			{
				ctxStyle.State = ancestor.StateFlags;

				// Windows get the "background" class so their theme background is painted.
				if (ancestor is Window)
					ctxStyle.AddClass("background");
				
				ctx.Save();
				ctx.Translate(-translatedX, -translatedY);
				ctxStyle.RenderBackground(ctx, 0, 0, ancestor.AllocatedWidth, ancestor.AllocatedHeight);
				ctx.Restore();
			}
			finally
			{
				ctxStyle.Restore();
			}
		}

		surface.Flush();

		// Obtain surface data in BGRA format
		var data = surface.Data;
		// Cairo's Argb32 is a native-endian 32-bit word, read here as bytes B, G, R, A.
		var blue = data[0];
		var green = data[1];
		var red = data[2];

		// Alpha is treated as the residual opacity, not the multiplier.
		var alphaMultiplier = data[3] / 255.0;
		var inverseAlpha = 1.0 - alphaMultiplier;

		return global::Avalonia.Media.Color.FromRgb(
			(byte)int.Clamp((int)(red + AvaloniaColorHelper.DefaultBackgroundColor.R * inverseAlpha), 0, 255),
			(byte)int.Clamp((int)(green + AvaloniaColorHelper.DefaultBackgroundColor.G * inverseAlpha), 0, 255),
			(byte)int.Clamp((int)(blue + AvaloniaColorHelper.DefaultBackgroundColor.B * inverseAlpha), 0, 255));
	}
}
