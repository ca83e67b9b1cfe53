/*
 * Shows and edits a connection's software text, Hyper-V version and server types and roles on one
 * asset-settings page. The constructor loads the connection's meta information into the widgets,
 * then shows the Hyper-V version controls only for Hyper-V servers. LoadServerRoles rebuilds the
 * roles tree from four server-type flags plus the standard and custom role lists, and keeps the
 * set flags as names in the types field. OnEdit passes those names to the role-selection window
 * and writes its result straight back into the connection, while SaveInConnection copies the text
 * and Hyper-V version into the connection it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Views.Connections.AssetSettings
{
	
	public class ConnectionAssetSettingsSoftwareView : BaseConnectionSettingsView
	{
		
		[Builder.Object] readonly Button butEdit = null;
		
		[Builder.Object] readonly TextView txtSoftwares = null;
		
		[Builder.Object] readonly ComboBox cbHyperVVersion = null;
		
		[Builder.Object] readonly Label lblHyperVVersion = null;
		
		[Builder.Object] readonly TreeView tvServerRoles = null;
		
		/// <summary>
		/// Role names of the server-type flags that are set, rebuilt by each LoadServerRoles call
		/// and handed to the selection window by OnEdit.
		/// </summary>
		readonly List<string> types = new List<string>();

		
		#region Constructor

		/// <summary>
		/// Fills the widgets first, then sets the Hyper-V controls' visibility from the
		/// connection's flag.
		/// </summary>
		public ConnectionAssetSettingsSoftwareView(ConnectionEngine engine, Connection connection) : base(engine, connection)
		{
			Connection = connection;

			LoadSettings();
			SetControlStates();
		}

		#endregion

		#region Base Class Override

		public override bool SaveInConnection(Connection connectionToSave)
		{
			// Writes nothing and returns false without a target or when the context cannot view
			// informations, the same condition under which LoadSettings leaves the widgets empty.
			if (connectionToSave == null ||
                !Engine.Context.CanViewInformations)
			{
				return false;
			}

			connectionToSave.MetaInformation.Softwares = txtSoftwares.Buffer.Text;

			// The version is written only for a Hyper-V target with the combo visible; with no
			// active row the stored version stays as it was.
			if (connectionToSave.MetaInformation.IsHyperVServer && cbHyperVVersion.Visible)
			{
				if (cbHyperVVersion.GetActiveIter(out var iter))
				{
					connectionToSave.MetaInformation.HyperVVersion = (HyperVVersion)cbHyperVVersion.Model.GetValue(iter, 1);
				}
			}

			return true;
		}

		#endregion

		#region Private Methods

		private void LoadSettings()
		{
			if (Connection == null ||
                !Engine.Context.CanViewInformations)
			{
				return;
			}

			txtSoftwares.Buffer.Text = Connection.MetaInformation.Softwares;

			FillHyperVVersion();
			LoadServerRoles();
		}

		private void FillHyperVVersion()
		{
			// The predicate marks the entry equal to the stored version, so the combo opens on the
			// current value.
			cbHyperVVersion.PopulateLocalized<HyperVVersion>(value => value == Connection.MetaInformation.HyperVVersion);
		}

		/// <summary>
		/// Adds up to three parent rows, each only when it has children: Types for the set flags,
		/// Roles for the standard roles and Custom for custom roles. For example, a connection
		/// flagged as Terminal and Hyper-V with no roles gets only a Types row holding
		/// TerminalServer and HyperV.
		/// </summary>
		private void LoadServerRoles()
		{
			TreeStore store = tvServerRoles.Model as TreeStore;

			store?.Clear();

			// Cleared because OnEdit calls this again after the flags change; otherwise names from
			// the previous load would stay.
			types.Clear();

			if (Connection.MetaInformation.IsTerminalServer)
			{
				types.Add(ServerFeatureRole.TerminalServer.ToString());
			}

			if (Connection.MetaInformation.IsVMwareServer)
			{
				types.Add(ServerFeatureRole.VMwareESXServer.ToString());
			}

			if (Connection.MetaInformation.IsXenServer)
			{
				types.Add(ServerFeatureRole.XenServer.ToString());
			}

			if (Connection.MetaInformation.IsHyperVServer)
			{
				types.Add(ServerFeatureRole.HyperV.ToString());
			}

			if (types.Count > 0)
			{
				TreeIter type = store?.AppendValues(UIResources.lblTypes) ?? TreeIter.Zero;

				foreach (var item in types)
				{
					store?.AppendValues(type, item);
				}
			}

			if (!Connection.MetaInformation.ServerFeatureRoles.IsEmpty())
			{
				TreeIter roleIter = store?.AppendValues(UIResources.lblRoles) ?? TreeIter.Zero;

				foreach (var item in Connection.MetaInformation.ServerFeatureRoles)
				{
					store?.AppendValues(roleIter, item);
				}
			}

			if (!Connection.MetaInformation.CustomServerFeatureRoles.IsEmpty())
			{
				TreeIter customIter = store?.AppendValues(UIResources.lblCustom) ?? TreeIter.Zero;

				foreach (var item in Connection.MetaInformation.CustomServerFeatureRoles)
				{
					store?.AppendValues(customIter, item);
				}
			}

			tvServerRoles.ExpandAll();
		}

		#endregion

		#region Events

		private void OnEdit(object sender, EventArgs args)
		{
			ServerFeatureRole[] typeRoleFilter = new ServerFeatureRole[] { };

			if (Connection.ConnectionType == ConnectionType.HyperVManager)
			{
				typeRoleFilter = new ServerFeatureRole[] { ServerFeatureRole.HyperV };
			}

			// ToList copies the stored roles so adding the type names leaves the stored array
			// unchanged; with no stored roles the types list itself is passed.
			List<string> roles = Connection.MetaInformation.ServerFeatureRoles?.ToList();

			if (roles == null)
			{
				roles = types;
			}
			else
			{
				roles.AddRange(types);
			}

			List<string> customRoles = Connection.MetaInformation.CustomServerFeatureRoles?.ToList();

			var window = new Windows.SelectServerRolesWindow();
			window.LoadServerRoles(roles, customRoles, Daldevel.RemoteDesktopManager.Managers.ConnectionManager.Connections, typeRoleFilter);

			try
			{
				// Changes apply only on OK, and the finally block disposes the window whatever Run
				// returns or throws.
				if (window.Run() == (int)ResponseType.Ok)
				{
					// Each flag follows whether its role name was selected, so deselecting a type
					// clears its flag.
					Connection.MetaInformation.IsTerminalServer = window.ServerFeatureRoles.Contains(ServerFeatureRole.TerminalServer.ToString());
					Connection.MetaInformation.IsVMwareServer = window.ServerFeatureRoles.Contains(ServerFeatureRole.VMwareESXServer.ToString());
					Connection.MetaInformation.IsXenServer = window.ServerFeatureRoles.Contains(ServerFeatureRole.XenServer.ToString());
					Connection.MetaInformation.IsHyperVServer = window.ServerFeatureRoles.Contains(ServerFeatureRole.HyperV.ToString());

					// The four type names are dropped from the stored roles because they live in
					// the flags above; Except also removes duplicate names.
					Connection.MetaInformation.ServerFeatureRoles = window.ServerFeatureRoles.Except(new[]
					{
						ServerFeatureRole.TerminalServer.ToString(), ServerFeatureRole.VMwareESXServer.ToString(),
						ServerFeatureRole.XenServer.ToString(), ServerFeatureRole.HyperV.ToString()
					}).ToArray();

					Connection.MetaInformation.CustomServerFeatureRoles = window.CustomServerFeatureRoles;

					// Rebuilds the tree and the Hyper-V controls from the updated flags.
					LoadServerRoles();
					SetControlStates();
				}
			}
			finally
			{
				window.Dispose();
			}
		}

		#endregion

		#region Private Methods

		private void SetControlStates()
		{
			cbHyperVVersion.Visible = lblHyperVVersion.Visible = Connection.MetaInformation.IsHyperVServer;
		}

		#endregion
	}
}
