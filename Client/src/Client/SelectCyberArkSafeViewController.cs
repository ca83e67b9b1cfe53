/*
 * Dialog page listing CyberArk safes in an array controller, with Previous and Next paging and a
 * search value. AwakeFromNib adds the paging buttons, starts at page 0 and calls RefreshData.
 * Changing the page or SearchValue calls RefreshData again. The chosen safe is the controller's
 * first selected object, and double-clicking a row presses the dialog's OK button.
 */
using System;
using AppKit;
using Client.Scaffolds;
using Daldevel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client;

[Register("SelectCyberArkSafeViewController")]
public partial class SelectCyberArkSafeViewController : BaseViewController
{
	private readonly CyberArkContext context;
	private NSButton[] additionalButtons;
	private NSButton buttonNext;
	private NSButton buttonPrevious;
	private Daldevel.RemoteDesktopManager.Business.SortableBindingList<Daldevel.RemoteDesktopManager.Business.CyberArkSafe> cyberArkSafeCache;
	private int pageNumber;
	private string pageValue;
	private string searchValue;
	/// <summary>
	/// Nullable: while it is null, pageNumber &lt; totalPages is false, so Next does nothing until
	/// a page count is known.
	/// </summary>
	private int? totalPages;


	public SelectCyberArkSafeViewController(NativeHandle handle) : base(handle)
	{
	}

	[Export("initWithCoder:")]
	public SelectCyberArkSafeViewController(NSCoder coder) : base(coder)
	{
	}

	public SelectCyberArkSafeViewController(ConnectionEngine engine, CyberArkContext context) : base(engine, "SelectCyberArkSafeView", NSBundle.MainBundle)
	{
		this.context = context;
	}


	// used by outlets
	[Export("pageValue")]
	private string PageValue
	{
		get => pageValue;
		set {
			WillChangeValue("pageValue");
			pageValue = value;
			DidChangeValue("pageValue");
		}
	}

	// used by outlets
	[Export("searchValue")]
	private string SearchValue
	{
		get => searchValue;
		// Every change refreshes at once; the current pageNumber is left as it is.
		set {
			WillChangeValue("searchValue");
			searchValue = value;
			DidChangeValue("searchValue");
			RefreshData();
		}
	}

	// properties


	public override IEnumerable<NSControl> AdditionalDialogControls => additionalButtons;

	public CyberArkSafeModel Safe
	{
		// Null when nothing is selected or the first selected object is not a CyberArkSafeModel.
		get {
			if (safeArrayController.SelectedObjects.Length < 1)
			{
				return null;
			}

			return safeArrayController.SelectedObjects[0] as CyberArkSafeModel;
		}
	}

	public new SelectCyberArkSafeView View => (SelectCyberArkSafeView)base.View;


	// functions

	public override void AwakeFromNib()
	{
		base.AwakeFromNib();

		headerView.Title = UIResources.gbCyberArkSelectSafe;
		buttonPrevious = new() { Title = UIResources.lblPrevious, BezelStyle = NSBezelStyle.Rounded, Bordered = true, Font = NSFont.SystemFontOfSize(13) };
		buttonPrevious.SetButtonType(NSButtonType.MomentaryPushIn);
		buttonNext = new() { Title = UIResources.lblNext, BezelStyle = NSBezelStyle.Rounded, Bordered = true, Font = NSFont.SystemFontOfSize(13) };
		buttonNext.SetButtonType(NSButtonType.MomentaryPushIn);
		buttonPrevious.Activated += BrowsePrevious;
		buttonNext.Activated += BrowseNext;
		additionalButtons = [buttonPrevious, buttonNext];

		pageNumber = 0;
		RefreshData();
	}

	private void BrowseNext(object sender, EventArgs e)
	{
		// Pages count from 0, and pageNumber can reach totalPages itself: at page 2 with
		// totalPages 3, Next moves to 3 and then stops.
		if (pageNumber < totalPages)
		{
			pageNumber++;
			RefreshData();
		}
	}

	private void BrowsePrevious(object sender, EventArgs e)
	{
		// Stops at page 0; it never goes negative.
		if (pageNumber >= 1)
		{
			pageNumber--;
			RefreshData();
		}
	}

	private void OnDoubleClick()
	{
		// Clicks OK so the dialog's normal accept path handles the selection; with no host,
		// nothing happens.
		if (DialogHost != null)
		{
			DialogHost.OKButton.PerformClick(this);
		}
	}

	// used by outlets
	#region Designer

	[Outlet] private HeaderView headerView { get; set; }

	[Outlet] private NSArrayController safeArrayController { get; set; }

	[Action("TableViewDoubleClick:")]
	private void TableViewDoubleClick(NSObject sender)
	{
		OnDoubleClick();
	}


	/// <summary>
	/// Disposes each connected outlet and clears it, so a repeat call does nothing.
	/// </summary>
	private void ReleaseDesignerOutlets()
	{
		if (headerView != null)
		{
			headerView.Dispose();
			headerView = null;
		}

		if (safeArrayController != null)
		{
			safeArrayController.Dispose();
			safeArrayController = null;
		}
	}
	#endregion
}
