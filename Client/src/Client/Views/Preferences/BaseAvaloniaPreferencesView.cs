/*
 * Base preference page that hosts an Avalonia widget built from the engine and a view model. The
 * one-argument constructor supplies a new default view model. The page aligns to the top, while
 * the widget expands to fill it, and the widget is disposed along with the page.
 */
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Preferences;

public abstract class BaseAvaloniaPreferencesView<TViewModel> : BasePreferencesView where TViewModel : class, new()
{
#pragma warning disable CS0649, CS0169
	
	[UI] private readonly AvaloniaWidget<TViewModel> avaloniaWidget;

	public BaseAvaloniaPreferencesView(ConnectionEngine engine) : this(engine, new TViewModel())
	{
	}
	
	public BaseAvaloniaPreferencesView(ConnectionEngine engine, TViewModel viewModel) : base()
	{
		this.Hexpand = true;
		this.HexpandSet = true;
		this.Vexpand = true;
		this.VexpandSet = true;
		this.Expand = true;
		this.Valign = Gtk.Align.Start;

		this.avaloniaWidget = new AvaloniaWidget<TViewModel>(engine, viewModel)
		{
			Hexpand = true,
			HexpandSet = true,
			Vexpand = true,
			VexpandSet = true,
			Expand = true
		};
		this.Add(this.avaloniaWidget);
		this.ShowAll();
	}

	/// <summary>
	/// The widget is always set in the constructor, so this is never null once construction
	/// finishes.
	/// </summary>
	public TViewModel ViewModel => this.avaloniaWidget.ViewModel;
	
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			this.avaloniaWidget?.Dispose();
		}
		base.Dispose(disposing);
	}
}
