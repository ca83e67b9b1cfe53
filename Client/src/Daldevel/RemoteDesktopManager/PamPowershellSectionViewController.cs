/*
 * Builds a settings section with a PowerShell mode pop-up and an embedded Avalonia view for the
 * PowerShell configuration view model. The pop-up's selected tag is bound to the PAM provider's
 * powershellResolutionMode on the connection model. Choosing a mode re-runs the visibility check,
 * which shows the Avalonia row only for tag 3 and recomputes the preferred size. Release detaches
 * the pop-up handler and releases the Avalonia view before the base release runs.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager;

public class PamPowershellSectionViewController : BaseSettingsViewController
{
	// ── UI Components ────────────────────────────────────────────────────
	private AvaloniaView<PowerShellConfigurationViewModel>? avaloniaView;
	private UIRow? avaloniaViewRow;
	private UIGrid.UIGrid? grid;
	private UIPopUpButtonCell? modePopupCell;

	public PamPowershellSectionViewController(NativeHandle handle) : base(handle)
	{
	}

	[Export("initWithCoder:")]
	public PamPowershellSectionViewController(NSCoder coder) : base(coder)
	{
	}

	public PamPowershellSectionViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(
		engine, descriptor)
	{
	}

	public override void LoadView()
	{
		base.LoadView();

		grid = new UIGrid.UIGrid(Class.Name ?? nameof(PamPowershellSectionViewController));
		var box = grid.CreateBox();

		modePopupCell = new UIPopUpButtonCell(300f);
		var menu = new NSMenu();
		// Tags 0 to 3 are the values written through the selectedTag binding below.
		// UpdateSettingsVisibility treats only tag 3 as the custom mode.
		menu.AddItem(new NSMenuItem(UIResources.lblDefault, null!, string.Empty) { Tag = 0 });
		menu.AddItem(new NSMenuItem(UIResources.lblInherited, null!, string.Empty) { Tag = 1 });
		menu.AddItem(new NSMenuItem(UIResources.lblDataSourceSettings, null!, string.Empty) { Tag = 2 });
		menu.AddItem(new NSMenuItem(UIResources.lblCustom, null!, string.Empty) { Tag = 3 });
		modePopupCell.NativeButton.Menu = menu;
		box.CreateStandardRow(new UILabelCell(BusinessResources.ConnectionEventType_PowerShell, 200f, true), modePopupCell);
		modePopupCell.NativeButton.Bind("selectedTag", this, "self.connectionModel.pamProvider.powershellResolutionMode");
		modePopupCell.NativeButton.Activated += OnModeChanged;

		CreatePowerShellAvaloniaView(box);
		// This runs after the binding, so the initial visibility follows the mode already stored
		// on the model. For example, a stored 3 leaves the configuration row visible.
		UpdateSettingsVisibility();

		View.PreferredSize = grid.GetMinimumSize();
		grid.EmbedUnder(View);
	}

	public override bool Release()
	{
		// The handler is removed only when this is called on the main thread. On any other thread
		// the subscription stays in place, but the Avalonia view is still released.
		if (NSThread.IsMain)
		{
			if (modePopupCell?.NativeButton is not null)
			{
				modePopupCell.NativeButton.Activated -= OnModeChanged;
			}
		}

		avaloniaView?.Release();
		return base.Release();
	}

	private void CreatePowerShellAvaloniaView(UIBox box)
	{
		// Engine and ConnectionModel.Connection must both be non-null by the time LoadView runs,
		// since they are dereferenced here without checks.
		var viewModel = new PowerShellConfigurationViewModel(Engine!, ConnectionModel!.Connection!);

		avaloniaView = new AvaloniaView<PowerShellConfigurationViewModel>(viewModel, Engine)
		{
			TranslatesAutoresizingMaskIntoConstraints = true,
			AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable
		};
		avaloniaView.SetFrameSize(new CGSize(600, 300));
		avaloniaView.NeedsLayout = true;

		// Force initial layout so Avalonia has proper measured size
		avaloniaView.LayoutSubtreeIfNeeded();

		var avaloniaCell = new UIViewCell(avaloniaView, 300f);
		avaloniaViewRow = box.CreateRow(300, avaloniaCell);
		avaloniaViewRow.Visible = true;
	}

	private void OnModeChanged(object? sender, EventArgs e)
	{
		UpdateSettingsVisibility();
	}

	private void UpdateSettingsVisibility()
	{
		if (modePopupCell is null || avaloniaViewRow is null)
		{
			return;
		}

		var tag = modePopupCell.NativeButton.SelectedTag;
		var isCustom = tag == 3;

		// The row is hidden, not removed, so the Avalonia view and its view model stay alive
		// across mode switches. Switching back to custom shows the same view.
		avaloniaViewRow.Visible = isCustom;

		if (grid is not null)
		{
			View.PreferredSize = grid.GetMinimumSize(false, false);
		}
	}

	/// <summary>
	/// Adapts any NSView into a grid cell with a fixed height and Flexible set. The Avalonia row
	/// relies on this to get its 300-point height.
	/// </summary>
	private class UIViewCell : UICell
	{
		private readonly float height;
		private readonly NSView view;

		public UIViewCell(NSView view, float height = 300f)
		{
			this.view = view;
			this.height = height;
			Flexible = true;
		}

		public override float Height => height;

		public override NSView NativeView => view;
	}
}
