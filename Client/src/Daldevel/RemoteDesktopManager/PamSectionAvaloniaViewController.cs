/*
 * Embeds an Avalonia view, built around a newly created view model, in the native settings view
 * and pins it to all four edges. The connection passed to the constructor is loaded once the view
 * exists. Later reloads go through LoadConnectionInControls, and OK hands the current connection
 * to the view model to save. In both load paths, IsNew chooses the New or Edit method.
 */
using AppKit;
using Avalonia.Threading;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager;

internal sealed class PamSectionAvaloniaViewController<TViewModel> : BaseSettingsViewController
	where TViewModel : BaseConnectionPanelViewModel, new()
{
	private readonly AvaloniaView<TViewModel> avaloniaView;
	private readonly TViewModel viewModel;
	private readonly Connection initialConnection;

	public PamSectionAvaloniaViewController(NativeHandle handle) : base(handle) { }

	public PamSectionAvaloniaViewController(NSCoder coder) : base(coder) { }

	public PamSectionAvaloniaViewController(
		ConnectionEngine engine,
		IConnectionTypeDescriptor descriptor,
		Connection connection) : base(engine, descriptor)
	{
		// Only this constructor creates the view model and the view. The handle and coder
		// constructors leave them null, which LoadView and the null checks allow for.
		viewModel = new TViewModel();
		avaloniaView = new AvaloniaView<TViewModel>(viewModel, engine);
		initialConnection = connection;
	}

	public override void LoadView()
	{
		base.LoadView();

		if (avaloniaView is null) return;

		// Four equal constraints with multiplier 1 and offset 0 make the hosted view fill the
		// controller's view exactly.
		View.AddSubview(avaloniaView);
		View.AddConstraints(new[]
		{
			NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
			NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0),
			NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1, 0),
			NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, View, NSLayoutAttribute.Trailing, 1, 0)
		});

		if (initialConnection != null && Engine != null)
		{
			// The values are copied into locals before posting, so the queued call uses the engine
			// and IsNew from this moment, not from when it runs.
			var connection = initialConnection;
			var engine = Engine;
			var isNew = IsNew;
			// The load is queued on the Avalonia UI thread at Loaded priority instead of running
			// inline.
			Dispatcher.UIThread.Post(() =>
			{
				viewModel?.LoadConnection(engine, connection, isNew
					? ConnectionEditMethod.New
					: ConnectionEditMethod.Edit);
			}, DispatcherPriority.Loaded);
		}
	}

	public override void LoadConnectionInControls(Connection connection)
	{
		base.LoadConnectionInControls(connection);

		viewModel?.LoadConnection(Engine, connection, IsNew
			? ConnectionEditMethod.New
			: ConnectionEditMethod.Edit);
	}

	public override bool OnBeforeOKClick()
	{
		// With no connection or no view model there is nothing to save, so this returns true,
		// unlike the data-entry and credential controllers, which return false.
		if (ConnectionModel?.Connection is not { } connection || viewModel == null)
			return true;

		return viewModel.SaveConnection(connection);
	}

	public override bool Release()
	{
		// If the base release returns false, the hosted view is not released and false is passed
		// on.
		if (!base.Release()) return false;
		avaloniaView?.Release();
		return true;
	}

}
