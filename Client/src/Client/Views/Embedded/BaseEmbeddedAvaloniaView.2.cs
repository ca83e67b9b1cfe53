/*
 * Base for GTK embedded views that host an Avalonia widget wrapping a view model.
 * InitializeViewModel builds the widget, takes the title from it and adds it to this container.
 * Attach and Detach move the widget in and out of the container. Connect returns at once, and
 * OnConnect starts the view model's asynchronous connect. Hooks for close, cancel, engine change
 * and setup are passed on to the view model when it is a BaseConnectionViewModel.
 */
using Avalonia.Input;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Embedded;

public abstract class BaseEmbeddedAvaloniaView<TViewModel> : BaseEmbeddedView where TViewModel : BaseViewModel
{
	protected AvaloniaWidget<TViewModel> avaloniaWidget;
	
	protected BaseEmbeddedAvaloniaView() : base(null)
	{
	}

	protected BaseEmbeddedAvaloniaView(EmbeddedConnectionResult result) : base(result)
	{
	}

	protected BaseEmbeddedAvaloniaView(ConnectionEngine engine, Connection connection) : base(engine)
	{
		this.Connection = connection;
	}

	protected BaseEmbeddedAvaloniaView(ConnectionEngine engine, EmbeddedConnectionResult result) : base(engine, result)
	{
	}
	
	/// <summary>
	/// Null until InitializeViewModel has created the widget.
	/// </summary>
	public TViewModel ViewModel => this.avaloniaWidget?.ViewModel;

	public override bool Connected => false;
	
	protected override bool UseAsyncConnect => true;

	/// <summary>
	/// Sets expansion and Fill alignment so the re-added widget takes all the space it is given;
	/// this pairs with Detach.
	/// </summary>
	public override void Attach()
	{
		this.Hexpand = true;
		this.HexpandSet = true;
		this.Vexpand = true;
		this.VexpandSet = true;
		this.Expand = true;
		this.Valign = Gtk.Align.Fill;
		
		this.Add(this.avaloniaWidget);
		this.IsDetached = false;
	}

	public override bool Connect()
	{
		return true;
	}

	/// <summary>
	/// Returns the removed widget so the caller can host it elsewhere, and clears any pending
	/// detach request.
	/// </summary>
	public override Gtk.Widget Detach()
	{
		this.Remove(this.avaloniaWidget);
		this.IsDetachRequested = false;
		this.IsDetached = true;

		return this.avaloniaWidget;
	}

	/// <summary>
	/// This dereferences the widget directly, so it expects InitializeViewModel to have run first.
	/// </summary>
	public override void Disconnect()
	{
		base.Disconnect();

		if (this.avaloniaWidget.ViewModel is BaseConnectionViewModel viewModel)
		{
			viewModel.DidClose();
		}
	}

	public override void FocusContent()
	{
		this.avaloniaWidget.GrabFocus();
	}

	public override void OnEngineChanged()
	{
		base.OnEngineChanged();
		
		if (this.ViewModel is BaseConnectionViewModel connectionViewModel)
		{
			connectionViewModel.LoadEngine(this.Engine);
		}
	}

	/// <summary>
	/// Returns true whatever the base setup does.
	/// </summary>
	public override bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode)
	{
		base.Setup(engine, connection, mode);

		if (this.ViewModel is BaseConnectionViewModel connectionViewModel)
		{
			connectionViewModel.Connection = connection;
		}

		return true;
	}

	protected override void CancelConnect()
	{
		if (this.avaloniaWidget.ViewModel is BaseConnectionViewModel viewModel)
		{
			viewModel.DidClose();
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			this.avaloniaWidget?.Dispose();
		}
		
		base.Dispose(disposing);
	}
	
	protected void InitializeViewModel<T>() where T : TViewModel, new()
	{
		InitializeViewModel(new T());
	}

	/// <summary>
	/// The engine is loaded before the widget is built, and an existing widget is removed and
	/// disposed, so only one widget is hosted at a time.
	/// </summary>
	protected void InitializeViewModel(TViewModel viewModel)
	{
		if (viewModel is BaseConnectionViewModel connectionViewModel)
		{
			connectionViewModel.LoadEngine(this.Engine);
		}

		if (this.avaloniaWidget != null)
		{
			this.Remove(this.avaloniaWidget);
			this.avaloniaWidget.Dispose();
			this.avaloniaWidget = null;
		}

		this.avaloniaWidget = new AvaloniaWidget<TViewModel>(viewModel);
		this.Title = this.avaloniaWidget.View.Title;
		this.Add(this.avaloniaWidget);
		this.ShowAll();
	}

	protected override void OnConnect()
	{
		// OnClose is set before the connect starts, so a close raised while connecting reaches
		// LateClose; ConnectAsync is started without waiting for it.
		this.avaloniaWidget.ViewModel.OnClose = LateClose;

		if (this.avaloniaWidget.ViewModel is BaseConnectionViewModel viewModel)
		{
			viewModel.ConnectAsync();
		}
	}

	/// <summary>
	/// Moves focus into the hosted widget when the connection completes.
	/// </summary>
	protected override bool OnConnectCompleted()
	{
		this.FocusContent();

		return true;
	}
}
