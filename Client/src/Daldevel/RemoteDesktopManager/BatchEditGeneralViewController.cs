/*
 * Sets up a sectioned dialog for editing several connections at once. It clones the first
 * connection into a ConnectionModel held in the observable connectionOverride property, then binds
 * that property on its own view and on eight page controllers. Each page is registered both as an
 * NSTabView item and as an entry in a grouped source list, and selecting an entry switches to the
 * tab with the same Section. On OK, each page may veto, then a group check runs, and only then
 * AssignValues. AwakeFromNib needs Connections set; without them the dialog closes as cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;
using static Client.SourceListView;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	[Register("BatchEditGeneralViewController")]
	public partial class BatchEditGeneralViewController : BaseViewController
	{
		#region Variables

		private readonly BatchEditGeneralAdvancedViewController _advancedController = new BatchEditGeneralAdvancedViewController();
		private readonly BatchEditGeneralMoreViewController _descriptionController = new BatchEditGeneralMoreViewController();
		private readonly BatchEditGeneralEventsViewController _eventsController = new BatchEditGeneralEventsViewController();
		private readonly BatchEditGeneralGeneralViewController _generalController = new BatchEditGeneralGeneralViewController();
		private readonly BatchEditGeneralLogViewController _logController = new BatchEditGeneralLogViewController();
		/// <summary>
		/// Pairs each list item with its group in AddPage call order, so LoadItemsIntoListView can
		/// later bucket the items under their headers.
		/// </summary>
		private readonly List<(SectionGroup, StandardListItem)> _pages = new List<(SectionGroup, StandardListItem)>();
		private readonly BatchEditGeneralSecurityViewController _securityController = new BatchEditGeneralSecurityViewController();
		/// <summary>
		/// Page controllers in AddPage order; OnBeforeOKClick asks them in this order and stops at
		/// the first refusal.
		/// </summary>
		private readonly List<BaseBatchEditGeneralViewController> _subControls = new List<BaseBatchEditGeneralViewController>();
		private readonly List<TabPage> _tabPages = new List<TabPage>();
		private readonly BatchEditGeneralUserInterfaceViewController _userInterfaceViewController = new BatchEditGeneralUserInterfaceViewController();
		private readonly BatchEditGeneralVPNViewController _vpnController = new BatchEditGeneralVPNViewController();
		private Client.Scaffolds.ConnectionModel _connectionOverride;

		/// <summary>
		/// One instance serves as both the list item's Tag and the tab item's Identifier; it is an
		/// NSObject so it can be that Identifier. Lookups compare the Section value, not the
		/// instance.
		/// </summary>
		private class TabViewItemIdentifierNS : NSObject
		{
			public Section Section { get; set; }
		}

		#endregion

		#region Constructors

		// Called when created from unmanaged code
		public BatchEditGeneralViewController(IntPtr handle) : base(handle) { }

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public BatchEditGeneralViewController(NSCoder coder) : base(coder) { }

		public BatchEditGeneralViewController(Connection[] connections) : base(nameof(BatchEditGeneralViewController), NSBundle.MainBundle)
		{
			// A null or empty array leaves Connections null, which makes AwakeFromNib close the
			// dialog with Cancel.
			if (ArrayUtils.IsNullOrEmpty(connections))
			{
				return;
			}

			Connections = connections;
		}

		#endregion

		#region Outlets

		[Outlet]
		private HeaderView headerView { get; set; }

		[Outlet]
		private SourceListView sectionSourceListView { get; set; }

		[Outlet]
		private NSTabView tvTabView { get; set; }

		private void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (sectionSourceListView != null)
			{
				sectionSourceListView.Dispose();
				sectionSourceListView = null;
			}

			if (tvTabView != null)
			{
				tvTabView.Dispose();
				tvTabView = null;
			}
		}

		#endregion

		#region Properties

		public new BatchEditGeneralView View => (BatchEditGeneralView)base.View;

		/// <summary>
		/// Exported so key-value bindings can observe it; the setter wraps the assignment in
		/// Will/DidChangeValue so the view and every bound page controller see a new model.
		/// </summary>
		[Export("connectionOverride")]
		private Client.Scaffolds.ConnectionModel connectionOverride
		{
			get => _connectionOverride;
			set
			{
				WillChangeValue(nameof(connectionOverride));
				_connectionOverride = value;
				DidChangeValue(nameof(connectionOverride));
			}
		}

		private Connection[] Connections { get; set; }

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = UIResources.FrmBatchEditGeneral_WizardTitle;
			headerView.Image = ImageResources.RibbonEditBatchLarge;

			// A null first element is rejected too, because that element is cloned below.
			if (Connections == null || Connections.Length == 0 || Connections[0] == null)
			{
				DialogHost.Close(System.Windows.Forms.DialogResult.Cancel);
				return;
			}

			// The view is bound before the value is assigned, so the assignment on the next line
			// reaches it through the change notification.
			View.Bind(nameof(connectionOverride), this, nameof(connectionOverride));
			connectionOverride = new Client.Scaffolds.ConnectionModel(Connections[0].Clone(false, false));
			_generalController.Bind(nameof(connectionOverride), this, nameof(connectionOverride));
			AddPage(SectionGroup.Common, UIResources.gbGeneral, Section.General, _generalController, Resources.GeneralTemplate);

			// TAGS
			_descriptionController.Bind(nameof(connectionOverride), this, nameof(connectionOverride));
			AddPage(SectionGroup.Common, UIResources.gbDescription, Section.Tags, _descriptionController, Resources.TagsTemplate);

			// USER INTERFACE
			_userInterfaceViewController.Bind(nameof(connectionOverride), this, nameof(connectionOverride));
			AddPage(SectionGroup.Common, UIResources.gbUserInterface, Section.View, _userInterfaceViewController, Resources.UserInterfaceTemplate);

			// VPN
			_vpnController.Bind(nameof(connectionOverride), this, nameof(connectionOverride));
			AddPage(SectionGroup.Connection, UIResources.gbVPNTunnelGateway, Section.VpnTunnelGateway, _vpnController, Resources.NavVPNTemplate);


			// EVENTS
			_eventsController.Bind(nameof(connectionOverride), this, nameof(connectionOverride));
			var eventsItem = AddPage(SectionGroup.Connection, UIResources.gbEvents, Section.Events, _eventsController, Resources.EventTemplate);

			// SECURITY
			_securityController.Bind(nameof(connectionOverride), this, nameof(connectionOverride));
			AddPage(SectionGroup.Security, UIResources.gbPermissions, Section.Security, _securityController, Resources.SecurityTemplate);
			

			// LOGS
			_logController.Bind(nameof(connectionOverride), this, nameof(connectionOverride));
			AddPage(SectionGroup.Logs, UIResources.gbLogs, Section.Local, _logController, Resources.LocalLogTemplate);

			// ADVANCED
			_advancedController.Bind(nameof(connectionOverride), this, nameof(connectionOverride));
			AddPage(SectionGroup.Advanced, UIResources.gbAdvanced, Section.Advanced, _advancedController, Resources.AdvancedTemplate);

			// Runs only after every AddPage call, since it builds the list from _pages.
			LoadItemsIntoListView();

			sectionSourceListView.OnSelectionChanged += onSectionSourceListViewSelectionChanged;

			// Runs after the list is loaded because it measures the outline view's last row.
			UpdatePreferred();

			sectionSourceListView.SelectRow(1, false);
		}

		/// <summary>
		/// Order matters: the base check, then each page, then onValidate, and values are assigned
		/// only when all of them pass.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			foreach (var subControl in _subControls)
			{
				if (!subControl.OnBeforeOKClick())
				{
					return false;
				}
			}

			if (!onValidate())
			{
				return false;
			}

			AssignValues();

			return true;
		}

		/// <summary>
		/// Creates one shared identifier, a list item tagged with it, a TabPage and an
		/// NSTabViewItem showing the controller's view. It records the page in all three lists and
		/// returns the list item.
		/// </summary>
		private StandardListItem AddPage(SectionGroup group, string title, Section section, BaseBatchEditGeneralViewController controller, NSImage image = null)
		{
			var tabViewItemIdentifier = new TabViewItemIdentifierNS
			{
				Section = section
			};

			var standardListItem = new StandardListItem(title, image)
			{
				Tag = tabViewItemIdentifier
			};

			var tab = new TabPage(title, controller);

			_tabPages.Add(tab);
			_subControls.Add(controller);

			var cbi = new NSTabViewItem
			{
				Label = tab.Label,
				Identifier = tabViewItemIdentifier,
				View = tab.ViewController.View
			};

			tvTabView.Add(cbi);
			
			_pages.Add((group, standardListItem));

			return standardListItem;
		}

		/// <summary>
		/// Width is the widest page plus a fixed 310; height is the taller of the tallest page and
		/// the list content, plus 115. Example: pages at most 400 wide and 300 tall, last row
		/// ending at 350, give 710 by 465.
		/// </summary>
		private void UpdatePreferred()
		{
			nfloat maxWidth = 0.0F, maxHeight = 0.0F;

			foreach (var tab in _tabPages)
			{
				var pref = tab.ViewController.View.PreferredSize;
				if (pref.Width > maxWidth)
				{
					maxWidth = pref.Width;
				}

				if (pref.Height > maxHeight)
				{
					maxHeight = pref.Height;
				}
			}

			// The bottom edge of the last row gives the height the source list content needs.
			var rect = sectionSourceListView.OutlineView.RectForRow(sectionSourceListView.OutlineView.RowCount - 1);

			nfloat sourceHeight = rect.Y + rect.Height;

			nfloat contentHeight = sourceHeight > maxHeight ? sourceHeight : maxHeight;

			View.PreferredSize = new CGSize(210 + 100 + maxWidth, contentHeight + 115);
		}

		#region Properties Events

		/// <summary>
		/// Items without a TabViewItemIdentifierNS tag, and a null selection, leave the current tab
		/// unchanged.
		/// </summary>
		private void onSectionSourceListViewSelectionChanged(StandardListItem item)
		{
			if (item == null)
			{
				return;
			}

			if (!(item.Tag is TabViewItemIdentifierNS tabViewItemIdentifier))
			{
				return;
			}

			// The cast relies on the tabs carrying TabViewItemIdentifierNS identifiers, as AddPage
			// gives to each tab it creates.
			var tabViewItem = tvTabView.Items.FirstOrDefault(n => ((TabViewItemIdentifierNS)n.Identifier).Section == tabViewItemIdentifier.Section);

			if (tabViewItem != null)
			{
				tvTabView.Select(tabViewItem);
			}
		}

		#endregion

		private void LoadItemsIntoListView()
		{
			// Fixes each group's header title; headers are emitted in this dictionary's
			// enumeration order, not the order the pages were added.
			var headers = new Dictionary<SectionGroup, (string, List<StandardListItem>)>
			{
				{SectionGroup.Common, (UIResources.gbCommon, new List<StandardListItem>())},
				{SectionGroup.Connection, (UIResources.gbConnection, new List<StandardListItem>())},
				{SectionGroup.Security, (UIResources.gbSecurity, new List<StandardListItem>())},
				{SectionGroup.Logs, (UIResources.gbView, new List<StandardListItem>())},
				{SectionGroup.Advanced, (UIResources.gbAdvanced, new List<StandardListItem>())}
			};

			foreach (var (group, item) in _pages)
			{
				headers[group].Item2.Add(item);
			}

			var sourceItems = new List<HeaderListItem>();

			foreach (var group in headers)
			{
				// Groups that received no pages get no header.
				if (group.Value.Item2.Count <= 0)
				{
					continue;
				}

				sourceItems.Add(new HeaderListItem(group.Value.Item1, group.Value.Item2.ToArray()));
			}

			sectionSourceListView.LoadItems(sourceItems.ToArray());
		}

		/// <summary>
		/// Fails only when the group is being overridden, the data source has departments and the
		/// override's Group is null or empty. In that case it shows an error and blocks OK; in
		/// every other case it passes.
		/// </summary>
		private bool onValidate()
		{
			if (_generalController.OverrideGroup)
			{
				if (Kernel.ConnectionService.DataSource.Filters.HasDepartments)
				{
					if (string.IsNullOrEmpty(connectionOverride.Group))
					{
						Kernel.UIService.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot, false);
						return false;
					}
				}
			}

			return true;
		}
	}

	/// <summary>
	/// A view class with constructors for native and XIB creation and no outlets to release.
	/// </summary>
	[Register("BatchEditGeneralGeneralView")]
	public class BatchEditGeneralGeneralView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public BatchEditGeneralGeneralView(IntPtr handle) : base(handle) { }

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public BatchEditGeneralGeneralView(NSCoder coder) : base(coder) { }

		#endregion

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
