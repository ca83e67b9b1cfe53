/*
 * Lists the notifications from NotificationManager in a table by wrapping each NotificationInfo in
 * a NotificationInfoModel and using those models as an array controller's content. View, edit,
 * ignore, exclude and refresh actions come from a context menu, and a double-click also triggers
 * view. FillModel rebuilds the content on load, on each DataSourceManager.DataSourceChanged event,
 * after an exclusion and on refresh. Before the menu opens, MenuWillOpen settles the selection and
 * recomputes four key-value-observed flags that decide which actions are offered. Handlers
 * subscribed in AwakeFromNib are removed in Release, but only once the base release succeeds.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using System.Text;
using Client.Scaffolds;

namespace Client
{
	#region Window

	[Register ("NotificationsWindows")]
	public class NotificationsWindows : BaseWindow
	{
		public NotificationsWindows (IntPtr handle) : base (handle)
		{
		}
		[Export ("initWithCoder:")]
		public NotificationsWindows (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();
		}
	}

	#endregion

	#region Controller

	[Register ("NotificationsWindowsController")]
	public class NotificationsWindowController : BaseWindowController, INSMenuDelegate
	{
		#region Fields

		/// <summary>
		/// These fields back the exported canEdit, canExclude, canIgnore and canView flags, and
		/// MenuWillOpen recomputes all four each time the menu opens.
		/// </summary>
		bool canEdit;
		bool canExclude;
		bool canIgnore;
		bool canView;

		#endregion

		#region Contructors

		// Called when created from unmanaged code
		public NotificationsWindowController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public NotificationsWindowController (NSCoder coder) : base (coder)
		{
		}

		// Call to load from the XIB/NIB file
		public NotificationsWindowController () : base ("NotificationsWindows")
		{
		}

		#endregion


		#region Properties

		new public NotificationsWindows Window {
			get { return (NotificationsWindows)base.Window; }
		}

		/// <summary>
		/// The WillChangeValue/DidChangeValue pair notifies anything bound to "canEdit"; the other
		/// three flags follow the same pattern.
		/// </summary>
		[Export("canEdit")]
		bool CanEdit
		{
			get { return canEdit; }
			set
			{
				WillChangeValue("canEdit");
				canEdit = value;
				DidChangeValue("canEdit");
			}
		}

		[Export("canExclude")]
		bool CanExclude
		{
			get { return canExclude; }
			set
			{
				WillChangeValue("canExclude");
				canExclude = value;
				DidChangeValue("canExclude");
			}
		}

		[Export("canIgnore")]
		bool CanIgnore
		{
			get { return canIgnore; }
			set
			{
				WillChangeValue("canIgnore");
				canIgnore = value;
				DidChangeValue("canIgnore");
			}
		}

		/// <summary>
		/// True only when ClickedRow is a real row index; -1 means the click landed outside every
		/// row.
		/// </summary>
		bool HasRowClicked
		{
			get { return tvNotifications.ClickedRow > -1 && tvNotifications.ClickedRow < (nint)tvNotifications.RowCount; }
		}

		[Export("canView")]
		bool CanView
		{
			get { return canView; }
			set
			{
				WillChangeValue("canView");
				canView = value;
				DidChangeValue("canView");
			}
		}

		/// <summary>
		/// Returns null when nothing is arranged, nothing is selected or the first selected object
		/// is not a NotificationInfoModel; with several rows selected, only the first counts.
		/// </summary>
		NotificationInfo SelectedNotification
		{
			get
			{
				if (acNotifications.ArrangedObjects().Length == 0 || acNotifications.SelectedObjects.Length == 0)
					return null;
				
				NotificationInfoModel notificationModel = acNotifications.SelectedObjects[0] as Scaffolds.NotificationInfoModel;
				if (notificationModel == null)
					return null;

				return notificationModel.NotificationInfo;
			}

		}

		#endregion

		#region Override Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();

			// Both handlers are removed again in Release.
			this.tvNotifications.DoubleClick += tvNotifications_DoubleClick;
			DataSourceManager.DataSourceChanged += DataSourceManager_DataSourceChanged;
			FillModel ();
		}

		public override bool Release()
		{
			// If the base release declines, the handlers stay attached and false is returned.
			if (!base.Release()) { return false; }

			this.tvNotifications.DoubleClick -= tvNotifications_DoubleClick;
			DataSourceManager.DataSourceChanged -= DataSourceManager_DataSourceChanged;

			return true;
		}

		#endregion

		#region Events

		//Needed to hightlight the item under the mouse
		[Export("menu:willHighlightItem:")]
		public void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
		{
			
		}
		//Change the selection to e clicked row if there is not selected item when we open the contextual menu
		//and update the available actions according to the selection
		[Export("menuWillOpen:")]
		public void MenuWillOpen(NSMenu menu)
		{
			NSIndexSet selected = null;

			// The existing selection is kept when several items are selected or when the click
			// missed every row; otherwise the selection becomes only the clicked row. For example,
			// with two rows selected and a right-click on a third, the selection stays at two
			// rows, so CanEdit and CanView become false while CanExclude stays true.
			bool multipleSelection = acNotifications.SelectedObjects.Length > 1;

			if (acNotifications.SelectedObjects != null && (multipleSelection || !HasRowClicked))
			{
				selected = acNotifications.SelectionIndexes;
			}
			else if (HasRowClicked)
			{
				selected = new NSIndexSet((nint)tvNotifications.ClickedRow);

			}

			if (selected != null)
			{
				// Passing false replaces the table's selection instead of extending it.
				tvNotifications.SelectRows(selected, false);
			}

			// These flags are computed after the selection change, so SelectedNotification already
			// reflects the row the menu acts on.
			CanEdit = NotificationManager.CanEdit(SelectedNotification) && !multipleSelection;
			CanView = SelectedNotification != null && !multipleSelection;

			CanExclude = SelectedNotification != null;
			NotificationInfoDescriptor desc = NotificationManager.FindDescriptor(SelectedNotification);
			// Ignoring is offered only when the notification has a descriptor that allows it.
			CanIgnore = desc != null && desc.CanIgnore;
		}

		void DataSourceManager_DataSourceChanged (object sender, EventArgs e)
		{
			FillModel ();
		}

		void FillModel()
		{

			// Builds a fresh array each time and replaces the whole content rather than updating
			// individual entries.
			NSMutableArray contentArray = new NSMutableArray();

			foreach (NotificationInfo info in NotificationManager.List)
			{
				contentArray.Add(new Scaffolds.NotificationInfoModel(info));
			}

			this.acNotifications.Content = contentArray;
		}

		void tvNotifications_DoubleClick(object sender, EventArgs e)
		{
			this.View();
		}

		void View()
		{
			if (SelectedNotification == null)
				return;
			
			bool workDone = NotificationManager.View(SelectedNotification);
		}


		#endregion
	
		#region Methods


		#endregion
		#region User Interface Action

	#region Outlet
		[Outlet]
		AppKit.NSArrayController acNotifications { get; set; }

		[Outlet]
		AppKit.NSTableView tvNotifications { get; set; }
	
	#endregion
		[Action ("mnuEdit_Click:")]
		private void Edit(NSObject sender)
		{
			if (SelectedNotification == null)
				return;

			bool workDone = NotificationManager.Edit(SelectedNotification, null);
		}

		[Action("mnuExclude_Click:")]
		private void Exclude(NSObject sender)
		{
			// Unlike Edit, View and Ignore, exclusion applies to every selected model.
			if (acNotifications.SelectedObjects.Length <= 0)
				return;

			foreach (NSObject modeli in acNotifications.SelectedObjects)
			{
				if (modeli is NotificationInfoModel)
				{
					NotificationInfoModel model = (modeli as NotificationInfoModel);
					NotificationInfo info = model.NotificationInfo;
					Connection connection = info.Connection;
					// With a connection present, the exclusion flag is saved either to the private
					// destination or to the connection's own data source, depending on IsPrivate.
					if (connection != null)
					{
						connection.ExcludeFromNotifications = true;

						if (connection.IsPrivate)
							ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection, null, ConnectionDataSourceDestination.Private, true, false);
						else
							ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection, null,
															 ConnectionDataSourceDestination.UseConnectionDataSource, true, false);
					}
					else
					{
						// Without a connection, an empty LicenseID returns from the whole method,
						// which also skips the Refresh and FillModel steps below.
						if (String.IsNullOrEmpty(info.LicenseID))
							return;
						// The excluded list stores the result of HashPassword over the UTF-8 bytes
						// of the license ID with the argument 10000, not the ID itself.
						OptionManager.OptionExtension.ExcludedLicenseNotifications.Add(Daldevel.Cryptography.Managed.HashPassword(Encoding.UTF8.GetBytes(info.LicenseID), 10000));
					}
				}
			}

			// Refreshes the manager before rebuilding the model, so the table reflects the
			// exclusions just made.
			NotificationManager.Refresh();

			FillModel();
		}

		[Action("mnuIgnore_Click:")]
		private void Ignore(NSObject sender)
		{
			if (SelectedNotification == null)
				return;

			NotificationManager.IgnoreNotification(SelectedNotification, null);
		}

		[Action("mnuRefresh_Click:")]
		private void Refresh(NSObject sender)
		{
			FillModel();
		}

		[Action("mnuView_Click:")]
		private void View(NSObject sender)
		{
			this.View();
		}

		#endregion

		#region DISPOSE

		/// <summary>
		/// Disposes both outlets and sets them to null, so they must not be used after this call.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			//Objects
			if (acNotifications != null) { acNotifications.Dispose(); acNotifications = null; }
			if (tvNotifications != null) { tvNotifications.Dispose(); tvNotifications = null; }
		}

		#endregion
	}

	#endregion
}
