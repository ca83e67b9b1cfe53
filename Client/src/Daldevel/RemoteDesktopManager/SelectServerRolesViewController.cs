/*
 * Builds and shows a checkable list of server roles grouped under headings: server types, feature
 * roles and custom roles. LoadServerRoles fills three group lists from the ServerFeatureRole enum
 * and from custom role names found on connections. AddRolesInList sorts each group, puts a heading
 * entry before it and publishes one flat array under the "serverRoles" key. TableDelegate reads
 * that same array by row index to draw headings and role cells. The text field and button let the
 * user add custom roles, and the two string-array properties read back whatever is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// SelectServerRolesViewController represents the controller
	/// for SelectServerRolesView.cs
	/// </summary>
	[Register("SelectServerRolesViewController")]
	public class SelectServerRolesViewController : BaseViewController
	{
		/// <summary>
		/// Fields
		/// </summary>
		private ServerRole[] serverRoles;
		/// <summary>
		/// Built in code rather than from the nib, handed to the dialog through
		/// AdditionalDialogControls, and wired up in AwakeFromNib.
		/// </summary>
		private readonly NSButton butAddCustomRole = new NSButton();
		/// <summary>
		/// The three group lists are the working data; AddRolesInList flattens them into
		/// serverRoles each time any of them changes.
		/// </summary>
		private readonly List<ServerRole> customRoles = new List<ServerRole>();
		private readonly List<ServerRole> serverFeatureRoles = new List<ServerRole>();
		private readonly NSTextField tbCustomRole = new NSTextField(new CGRect(0, 0, 120, 22));
		private readonly List<ServerRole> serverTypeRoles = new List<ServerRole>();

		/// <summary>
		/// Initializes a new instance of the
		/// SelectServerRolesViewController.cs class using an
		/// existing instance handle. This is required for all
		/// native Mac UI and should not be instantiated in
		/// another manner.
		/// </summary>
		/// <param name="handle">
		/// A <see cref="IntPtr"/>
		/// </param>
		public SelectServerRolesViewController(IntPtr handle) : base(handle)
		{}

		/// <summary>
		/// Initializes a new instance of the
		/// SelectServerRolesViewController.cs class using the
		/// coder parameter. This constructor is required for
		/// all Mac (native) views and should not be
		/// instantiated directly.
		/// </summary>
		/// <param name="coder">
		/// A <see cref="NSCoder"/>
		/// </param>
		[Export("initWithCoder:")]
		public SelectServerRolesViewController(NSCoder coder) : base(coder)
		{}

		/// <summary>
		/// Initializes a new instance of the
		/// SelectServerRolesViewController.cs class. This
		/// method is required for all native Mac UI.
		/// </summary>
		public SelectServerRolesViewController() : base("SelectServerRolesView", NSBundle.MainBundle)
		{}

		[Outlet]
		private NSArrayController acServerRoles { get; set; }

		[Outlet]
		private HeaderView hvHeaderView { get; set; }

		[Outlet]
		private NSTableView tvServerRoles { get; set; }

		/// <summary>
		/// Releases the outlets of the view.
		/// </summary>
		private void Cleanup()
		{
			// Each outlet is nulled after disposal, so a second call skips it.
			if (hvHeaderView != null) {
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
			if (tvServerRoles != null) {
				tvServerRoles.Dispose();
				tvServerRoles = null;
			}
			if (acServerRoles != null) {
				acServerRoles.Dispose();
				acServerRoles = null;
			}
		}

		/// <summary>
		/// The additional controls shown in the dialog.
		/// </summary>
		public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { tbCustomRole, butAddCustomRole };

		/// <summary>
		/// The roles definition of the current view
		/// </summary>
		public string[] CustomServerFeatureRoles {
			// Custom roles have no enum value, so their display text is returned as the role name.
			get {
				var roles = new List<string>();
				foreach (var role in customRoles) {
					if (role.Selected) {
						roles.Add(role.Text);
					}
				}
				return roles.ToArray();
			}
		}

		/// <summary>
		/// The roles definition of the current view
		/// </summary>
		public string[] ServerFeatureRoles {
			// Server types come before feature roles in the result; entries with a null Role are
			// left out.
			get {
				var roles = new List<string>();
				foreach (var role in serverTypeRoles) {
					if (role.Selected) {
						if (role.Role != null) {
							roles.Add(role.Role.ToString());
						}
					}
				}
				foreach (var role in serverFeatureRoles) {
					if (role.Selected) {
						if (role.Role != null) {
							roles.Add(role.Role.ToString());
						}
					}
				}
				return roles.ToArray();
			}
		}

		/// <summary>
		/// The model object representing the SelectServerRolesView.cs in
		/// the design.
		/// </summary>
		public new SelectServerRolesView View => (SelectServerRolesView)base.View;

		/// <summary>
		/// Exported as "serverRoles" for key-value observing; the Will/DidChangeValue pair tells
		/// bound observers to reload. Changing the group lists alone raises no notification, so
		/// AddRolesInList assigns a whole new array.
		/// </summary>
		[Export("serverRoles")]
		private ServerRole[] SelectedUserRoles {
			get => serverRoles;
			set {
				WillChangeValue("serverRoles");
				serverRoles = value;
				DidChangeValue("serverRoles");
			}
		}

		/// <summary>
		/// Executes when the controller loads the view from a
		/// nib file.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            hvHeaderView.Title = UIResources.FrmSelectServerRoles_WizardTitle;

			tbCustomRole.Selectable = true;
			tbCustomRole.Editable = true;
			tbCustomRole.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
			// Re-evaluated on every edit, so the button is enabled only while the field has text.
			tbCustomRole.Changed += delegate {
				butAddCustomRole.Enabled = !string.IsNullOrEmpty(tbCustomRole.StringValue);
			};

			butAddCustomRole.SetButtonType(NSButtonType.MomentaryPushIn);
			butAddCustomRole.BezelStyle = NSBezelStyle.Rounded;
			butAddCustomRole.Title = UIResources.butAddCustomRole;
			butAddCustomRole.Enabled = !string.IsNullOrEmpty(tbCustomRole.StringValue);
			butAddCustomRole.Activated += delegate {
				if (!string.IsNullOrEmpty(tbCustomRole.StringValue)) {
					// Duplicates are found by exact, case-sensitive comparison, so "Web" is
					// rejected when "Web" exists but accepted when only "web" exists.
					foreach (var item in customRoles) {
						if (item.Text == tbCustomRole.StringValue) {
							Kernel.UIService.ShowMessage(MsgResources.ThisCustomRoleAlreadyExists);
							return;
						}
					}
					// A newly added custom role starts selected; the field is then cleared and the
					// button disabled to match the empty text.
					customRoles.Add(new ServerRole(tbCustomRole.StringValue, true));
					tbCustomRole.StringValue = string.Empty;
					butAddCustomRole.Enabled = false;
					AddRolesInList();
				}
			};

			// The delegate keeps a reference to this controller so it can look up
			// SelectedUserRoles by row.
			tvServerRoles.Delegate = new TableDelegate(this);
		}

		/// <summary />
		public void LoadServerRoles(IEnumerable<string> selectedRoles, IEnumerable<string> selectedCustomRoles, Connection[] allConnections, IEnumerable<ServerFeatureRole> excludedRoles = null)
		{
			// All three lists are cleared first, so calling this again replaces the groups instead
			// of appending to them.
			serverTypeRoles.Clear();
			serverFeatureRoles.Clear();
			customRoles.Clear();

			var type = typeof(ServerFeatureRole);
			
			if (excludedRoles == null)
			{
				excludedRoles = new ServerFeatureRole[] { };
			}

			// Excluded enum values are dropped here and appear in neither group.
			foreach (ServerFeatureRole role in Enum.GetValues(typeof(ServerFeatureRole)).Cast<ServerFeatureRole>().Except(excludedRoles))
			{
				var value = role.ToString();
				var key = type.Name + "." + value.Replace("_", ".");
				var translation = value;

				if (LocalizationManager.Source != null) {
					translation = LocalizationManager.Source.GetTranslationWithNull(key);
				}
				if (string.IsNullOrEmpty(translation)) {
					translation = value;
				}

				// The four listed values form the server-type group and every other value goes to
				// features; a role starts selected when its enum name is in selectedRoles, and a
				// null selectedRoles selects nothing.
				switch (role) {
					case ServerFeatureRole.all:
					case ServerFeatureRole.standalone:
					case ServerFeatureRole.farm:
					case ServerFeatureRole.hosted:
						serverTypeRoles.Add(new ServerRole(role, selectedRoles != null && selectedRoles.Contains(role.ToString())));
						break;
					default:
						serverFeatureRoles.Add(new ServerRole(role, selectedRoles != null && selectedRoles.Contains(role.ToString())));
						break;
				}
			}

			var other = new string[] { };

			if (allConnections != null)
			{
				// Role names from every connection are merged, with a null array counted as empty,
				// then deduplicated and combined with the selected names. For example, connections
				// {"A"} and {"A","B"} with selected {"C"} give A, B, C. When allConnections is
				// null, this step is skipped and no custom roles are listed.
				other = allConnections.SelectMany(conn => conn.MetaInformation.CustomServerFeatureRoles ?? new string[] { }).Distinct().Union(selectedCustomRoles ?? new string[] { }).ToArray();
			}

			if (other.Length > 0) {
				foreach (var item in other) {
					// A custom role starts selected only if selectedCustomRoles contains its exact
					// name.
					customRoles.Add(new ServerRole(item, selectedCustomRoles != null && selectedCustomRoles.Contains(item)));
				}
			}

			AddRolesInList();
		}

		/// <summary />
		private void AddRolesInList()
		{
			// Sort
			serverTypeRoles.Sort((x, y) => x.Text.NullToEmpty().CompareTo(y.Text.NullToEmpty()));
			// Each group is sorted on its own by display text, with null text treated as empty, so
			// group headings stay in front of their members.
			serverFeatureRoles.Sort((x, y) => x.Text.NullToEmpty().CompareTo(y.Text.NullToEmpty()));
			customRoles.Sort((x, y) => x.Text.NullToEmpty().CompareTo(y.Text.NullToEmpty()));

			// Combine
			var roles = new List<ServerRole>();
			// Heading entries are built from text alone; the custom heading is added only when at
			// least one custom role exists.
			roles.Add(new ServerRole(UIResources.gbTypes));
			roles.AddRange(serverTypeRoles);
			roles.Add(new ServerRole(UIResources.gbRoles));
			roles.AddRange(serverFeatureRoles);
			if (customRoles.Count > 0) {
				roles.Add(new ServerRole(UIResources.gbCustom));
				roles.AddRange(customRoles);
			}

			// Going through the property raises the change notification so the bound table
			// reloads.
			SelectedUserRoles = roles.ToArray();
		}

		/// <summary />
		private class TableDelegate : NSTableViewDelegate
		{
			private SelectServerRolesViewController mWindowController;

			public TableDelegate(SelectServerRolesViewController controller)
			{
				this.mWindowController = controller;
			}

			public override void DidAddRowView(NSTableView tableView, NSTableRowView rowView, nint row)
			{
				// The row number indexes SelectedUserRoles directly, so table rows must follow
				// this array's order.
				var item = mWindowController.SelectedUserRoles[row];
				if (item.IsHeader) {
					// top line
					var boxLine = new NSBox(new CGRect(8, 10, rowView.Frame.Width - 16, 1));
					boxLine.BoxType = NSBoxType.Custom;
					boxLine.TitlePosition = NSTitlePosition.NoTitle;
					boxLine.BorderColor = NSColor.DisabledControlText;

					// The label sits at y 1 with a background fill, so it covers the part of the
					// rule behind its text.
					var lbHeader = new NSTextField();
					lbHeader.Editable = false;
					lbHeader.Selectable = false;
					lbHeader.BackgroundColor = NSColor.ControlBackground;
					lbHeader.DrawsBackground = true;
					lbHeader.StringValue = item.Text.NullToEmpty();
					lbHeader.Bordered = false;
					lbHeader.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
					lbHeader.TextColor = NSColor.DisabledControlText;
					lbHeader.SizeToFit();
					lbHeader.SetFrameOrigin(new CGPoint(8, 1));
					rowView.AddSubview(boxLine);
					rowView.AddSubview(lbHeader);
				}
			}
			public override void DidRemoveRowView(NSTableView tableView, NSTableRowView rowView, nint row)
			{
				// Every subview is removed when a row view is released, so heading decorations do
				// not carry over to a reused row.
				foreach (var sub in rowView.Subviews) {
					sub.RemoveFromSuperview();
				}
			}

			public override nfloat GetRowHeight(NSTableView tableView, nint row)
			{
				var index = (int)row;
				if (mWindowController.SelectedUserRoles[index].IsHeader) {
					// Heading rows are 19 points tall and role rows 17.
					return 19;
				} else {
					return 17;
				}
			}

			public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
			{
				var item = mWindowController.SelectedUserRoles[row];

				NSTableCellView cell = null;
				// Headings get no cell view, so only the decorations from DidAddRowView show; role
				// rows need a "RoleTableCellView" cell defined in the nib.
				if (!item.IsHeader) {
					cell = tableView.MakeView("RoleTableCellView", this) as NSTableCellView;
					cell.ObjectValue = item;
				}
				return cell;
			}

			public override bool ShouldSelectRow(NSTableView tableView, nint row)
			{
				// Heading rows cannot be selected.
				return !mWindowController.SelectedUserRoles[row].IsHeader;
			}
		}
	}
}
