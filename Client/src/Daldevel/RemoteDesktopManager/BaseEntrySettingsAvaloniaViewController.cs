/*
 * Hosts an Avalonia settings view inside the native entry-settings controller and keeps it in step
 * with the controller's lifecycle. The engine-aware constructor builds the Avalonia view around
 * the supplied view model and gives that view model a callback for password complexity. LoadView
 * then pins the view to the controller's view. Engine changes and Release are forwarded to the
 * view model and view.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager;

public abstract class BaseEntrySettingsAvaloniaViewController<TViewModel> : BaseSettingsViewController where TViewModel : BaseEntrySettingsViewModel
{
	/// <summary>
	/// Stays null when the handle or coder constructor is used, so ViewModel is null and LoadView
	/// adds nothing.
	/// </summary>
	protected AvaloniaView<TViewModel>? AvaloniaView { get; }

	protected TViewModel? ViewModel => AvaloniaView?.ViewModel;

	protected BaseEntrySettingsAvaloniaViewController(ObjCRuntime.NativeHandle handle)
		: base(handle)
	{
	}

	protected BaseEntrySettingsAvaloniaViewController(Foundation.NSCoder coder)
		: base(coder)
	{
	}

	protected BaseEntrySettingsAvaloniaViewController(ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor descriptor, TViewModel viewModel)
		: base(engine, descriptor)
	{
		AvaloniaView = new AvaloniaView<TViewModel>(viewModel, engine);
		// The lambda looks the policy up each time it is called, using the connection's current
		// PasswordComplexityId, so a later change to that id is picked up.
		viewModel?.GetPasswordComplexity = () => GetPasswordComplexityFromConnection(viewModel.Connection);
	}

	public override void LoadView()
	{
		// The base call comes first so that View exists before the Avalonia view is added to it.
		base.LoadView();
		if (AvaloniaView is null)
		{
			return;
		}
		View.AddSubview(AvaloniaView);
		// Pins all four edges at multiplier 1 and offset 0, so the Avalonia view always fills the
		// controller's view as it resizes.
		View.AddConstraints(new NSLayoutConstraint[4]
		{
			NSLayoutConstraint.Create(AvaloniaView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1f, 0f),
			NSLayoutConstraint.Create(AvaloniaView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1f, 0f),
			NSLayoutConstraint.Create(AvaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1f, 0f),
			NSLayoutConstraint.Create(AvaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1f, 0f)
		});
	}

	public override void OnEngineChanged()
	{
		base.OnEngineChanged();
		ViewModel?.LoadEngine(Engine);
	}

	public override bool Release()
	{
		// If the base refuses to release, the Avalonia view is kept and false is passed up.
		if (!base.Release())
		{
			return false;
		}
		AvaloniaView?.Release();
		return true;
	}

	private Daldevel.RemoteDesktopManager.Business.PasswordComplexity GetPasswordComplexityFromConnection(Daldevel.RemoteDesktopManager.Business.Connection connection)
	{
		return PasswordComplexityManager.GetPasswordComplexity(base.Engine, connection.Security.PasswordComplexityId);
	}
}
