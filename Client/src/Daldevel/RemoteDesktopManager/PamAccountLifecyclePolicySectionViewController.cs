/*
 * Embeds an Avalonia-hosted editor for the connection's account lifecycle policy inside an AppKit
 * settings page. Every constructor creates the view model, but only the engine/descriptor
 * constructor creates the embedded view. LoadView pins that view inside the controller's view and
 * loads the connection into the view model. OnBeforeOKClick writes the view model back to the
 * connection before the base check runs, and Release frees the embedded view once the base release
 * has succeeded.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

using Foundation;
using ObjCRuntime;

using RdmObjc;

namespace Daldevel.RemoteDesktopManager;

[EditorForTypeDescriptor(typeof(AnyIdentityPamProviderTypeDescriptor))]
public class PamAccountLifecyclePolicySectionViewController : BaseSettingsViewController
{
	/// <summary>
	/// Null when the controller is built from a native handle or a coder, because those
	/// constructors never create it.
	/// </summary>
	private readonly AvaloniaView<ConnectionAccountLifecyclePolicyViewModel>? avaloniaView;
	
	private readonly ConnectionAccountLifecyclePolicyViewModel viewModel;
	
	#region Constructors
	
	public PamAccountLifecyclePolicySectionViewController(NativeHandle handle) : base(handle)
	{
		this.viewModel = new ConnectionAccountLifecyclePolicyViewModel(this.Engine);
	}

	[Export("initWithCoder:")]
	public PamAccountLifecyclePolicySectionViewController(NSCoder coder) : base(coder)
	{
		this.viewModel = new ConnectionAccountLifecyclePolicyViewModel(this.Engine);
	}
	
	public PamAccountLifecyclePolicySectionViewController(ConnectionEngine engine, IConnectionTypeDescriptor? descriptor) : base(engine, descriptor)
	{
		this.viewModel = new ConnectionAccountLifecyclePolicyViewModel(engine);
		this.avaloniaView = new AvaloniaView<ConnectionAccountLifecyclePolicyViewModel>(this.viewModel, engine);
	}
	
	#endregion
	
	public override void LoadView()
	{
		base.LoadView();

		// Without an embedded view the method returns before loading, so the view model never
		// receives the connection's values.
		if (this.avaloniaView is null)
		{
			return;
		}

		this.View!.AddSubview(this.avaloniaView);
		
		// The view is inset 60 points from the left and 15 from the top, and is flush with the
		// right and bottom edges.
		this.View.AddConstraints([
			NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Left, 1, 60),
			NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Right, 1, 0),
			NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Top, 1, 15),
			NSLayoutConstraint.Create(this.avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Bottom, 1, 0),
		]);

		// Both ConnectionModel and its Connection are assumed non-null at this point.
		this.viewModel.LoadConnectionInControls(this.Engine, this.ConnectionModel!.Connection!, this.IsNew);
	}
	
	public override bool OnBeforeOKClick()
	{
		// The view model's values reach the connection even when the base check that follows
		// returns false.
		this.viewModel.SaveConnectionFromControls(this.ConnectionModel!.Connection!);
		return base.OnBeforeOKClick();
	}

	public override bool Release()
	{
		if (!base.Release())
		{
			return false;
		}
        
		// This is reached only when the base release returned true, so a refused release leaves
		// the embedded view alive.
		this.avaloniaView?.Release();

		return true;
	}
}
