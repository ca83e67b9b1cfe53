/*
 * Shows and edits the server roles of the current connection's meta information. The table indexes
 * ConnectionModel.MetaInformation.AllServerRoles by row number through a nested delegate. That
 * delegate draws header rows as a rule with a label, gives them no cell view and makes them
 * unselectable. The action bar's edit button is enabled through a binding to the array
 * controller's selection. Editing opens SelectServerRolesViewController as a sheet, and only an OK
 * result writes the chosen roles back through SetAllServerRoles.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using AppKit;
	using CoreGraphics;
	using Foundation;

	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Properties;
	using Daldevel.Utils;

	using Client;
	using Client.Controls;

	public partial class ConnectionMetaInfoSoftwareViewController : BaseConnectionMetaInfoController
	{
		#region Fields

		#endregion

		#region Properties

		public new ConnectionMetaInfoSoftwareView View
		{
			get { return (ConnectionMetaInfoSoftwareView) base.View; }
		}

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
            
			// The delegate keeps this controller so each callback can look up the row's
			// ServerRole; table rows must stay in the same order as AllServerRoles.
			tvServerRoles.Delegate = new CustomTableViewDelegate(this);

			var menu = abActions.AddActionButton(EditRoleParameter, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit);
			// Binds the edit button's enabled state to the isFixed value of the array controller's
			// selection.
			menu.Bind(new NSString("enabled"), acServerRoles, "selection.isFixed", ObjectHelper.NSDictionaryEmpty);
		}

		#region Constructors

		// Called when created from unmanaged code
		public ConnectionMetaInfoSoftwareViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ConnectionMetaInfoSoftwareViewController(NSCoder coder) : base(coder)
		{
		}

		// Call to load from the XIB/NIB file
		public ConnectionMetaInfoSoftwareViewController() : base("ConnectionMetaInfoSoftwareView")
		{
		}

		#endregion

		#region Override method

		/// <summary>
		/// Disposes each outlet and then nulls it, so a second call skips the disposed objects.
		/// </summary>
		void UnsubscribeAll()
		{
			if (acServerRoles != null)
			{
				acServerRoles.Dispose();
				acServerRoles = null;
			}
			if (tvServerRoles != null)
			{
				tvServerRoles.Dispose();
				tvServerRoles = null;
			}
			if (abActions != null)
			{
				abActions.Dispose();
				abActions = null;
			}
		}

		#endregion

		#region Events Handlers

		private void EditRoleParameter(object sender, EventArgs e)
		{
			SelectServerRolesViewController controller = new SelectServerRolesViewController();

			// Empty by default; it becomes HyperV alone when there is no connection or the
			// connection is of the MetaInformation type.
			ServerFeatureRole[] insensitiveRoles = new ServerFeatureRole[0];

			if (ConnectionModel == null || (ConnectionModel.Connection == null || ConnectionModel.Connection.ConnectionType == ConnectionType.MetaInformation))
			{
				insensitiveRoles = new[] { ServerFeatureRole.HyperV };
			}

			if (ConnectionModel == null || ConnectionModel.Connection == null)
			{
				return;
			}

			// Role names come first from the four flags as enum names and then from the stored
			// ServerFeatureRoles, with null treated as empty; duplicates are kept, so
			// IsHyperVServer plus a stored "HyperV" adds the name twice.
			List<String> insensitiveRolesList = new List<string>();

			if (ConnectionModel.MetaInformation.IsTerminalServer)
			{
				insensitiveRolesList.Add(ServerFeatureRole.TerminalServer.ToString());
			}
			if (ConnectionModel.MetaInformation.IsVMwareServer)
			{
				insensitiveRolesList.Add(ServerFeatureRole.Vmware.ToString());
			}
			if (ConnectionModel.MetaInformation.IsXenServer)
			{
				insensitiveRolesList.Add(ServerFeatureRole.Xen.ToString());
			}
			if (ConnectionModel.MetaInformation.IsHyperVServer)
			{
				insensitiveRolesList.Add(ServerFeatureRole.HyperV.ToString());
			}

			insensitiveRolesList.AddRange(ConnectionModel.Connection.MetaInformation.ServerFeatureRoles ?? new string[] {});

			controller.LoadServerRoles(insensitiveRolesList, ConnectionModel.Connection.MetaInformation.CustomServerFeatureRoles, Kernel.ConnectionService.Connections, insensitiveRoles);

			// Any result other than OK leaves the meta information untouched.
			if (DialogHelper.RunSheetForController(controller) != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			ConnectionModel.MetaInformation.SetAllServerRoles(controller.ServerFeatureRoles, controller.CustomServerFeatureRoles);
		}

		#endregion

		private class CustomTableViewDelegate : NSTableViewDelegate
		{
			private ConnectionMetaInfoSoftwareViewController parent;

			public CustomTableViewDelegate(ConnectionMetaInfoSoftwareViewController parent)
			{
				this.parent = parent;
			}

			/// <summary>
			/// For a header in a 300-wide row, the box is a 1-point line from x 8 to 292 at y 10.
			/// The label is added after it at (8,1) and fills its own background, so the label text
			/// covers the part of the line behind it.
			/// </summary>
			public override void DidAddRowView(NSTableView tableView, NSTableRowView rowView, nint row)
			{
				ServerRole tableRow = this.parent.ConnectionModel.MetaInformation.AllServerRoles[row];

				if (tableRow.IsHeader)
				{
					NSBox box = new NSBox(new CoreGraphics.CGRect(8, 10, rowView.Frame.Width - 16, 1));
					box.BoxType = NSBoxType.NSBoxCustom;
					box.TitlePosition = NSTitlePosition.NSNoTitle;
					box.BorderColor = NSColor.DisabledControlText;

					NSTextField textField = new NSTextField();
					textField.Editable = false;
					textField.Selectable = false;
					textField.BackgroundColor = NSColor.ControlBackground;
					textField.DrawsBackground = true;
					textField.StringValue = StringUtils.NullToEmpty(tableRow.Text);
					textField.Bordered = false;
					textField.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
					textField.TextColor = NSColor.DisabledControlText;
					textField.SizeToFit();
					textField.SetFrameOrigin(new CGPoint(8, 1));

					rowView.AddSubview(box);
					rowView.AddSubview(textField);
				}
			}

			/// <summary>
			/// Removes the subviews of row views taken off the table, which drops the header
			/// decorations added above.
			/// </summary>
			public override void DidRemoveRowView(NSTableView tableView, NSTableRowView rowView, nint row)
			{
				foreach (var view in rowView.Subviews)
				{
					view.RemoveFromSuperview();
				}
			}

			/// <summary>
			/// Headers get 19 points to fit the label and rule; role rows get 17.
			/// </summary>
			public override nfloat GetRowHeight(NSTableView tableView, nint row)
			{
				var tableRow = this.parent.ConnectionModel.MetaInformation.AllServerRoles[row];

				if (tableRow.IsHeader)
				{
					return 19;
				}
				
				return 17;
			}

			/// <summary>
			/// Headers return null so only the drawn decoration shows; role rows get a TemplateCell
			/// whose ObjectValue is the ServerRole for the cell's bindings.
			/// </summary>
			public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
			{
				var tableRow = this.parent.ConnectionModel.MetaInformation.AllServerRoles[row];

				NSTableCellView view = null;

				if (!tableRow.IsHeader)
				{
					view = tableView.MakeView("TemplateCell", this) as NSTableCellView;

					view.ObjectValue = tableRow;
				}

				return view;
			}

			/// <summary>
			/// Header rows cannot be selected, so a selection always points at an actual role.
			/// </summary>
			public override bool ShouldSelectRow(NSTableView tableView, nint row)
			{
				return !this.parent.ConnectionModel.MetaInformation.AllServerRoles[row].IsHeader;
			}
		}
	}
}
