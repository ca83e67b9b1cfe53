/*
 * General settings for a credential entry, including the folder it belongs to. The constructor
 * replaces the builder's folder combo with an auto-completing combo on the same handle and fills
 * it through LoadGroups. SaveInConnection runs the base save, checks that the current group
 * accepts the entry, then saves the image panel and the group.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System.Collections.Generic;
using Client.Views.Controls;
using Gtk;
using Daldevel.Drawing;

namespace Client.Views.Connections.CredentialSettings
{
	public class CredentialGeneralSettingsView : BaseGeneralSettingsView
	{
#pragma warning disable CS0649
		[Builder.Object] private readonly ComboBox cbFolderList;
#pragma warning restore CS0649

		public CredentialGeneralSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, string selectedGroup = null)
			: base(engine, connection, connectionEditMode)
		{
			// Wraps the same native handle as the builder combo; it has to happen before
			// LoadGroups sets the active row.
			this.cbFolderList = new AutoCompleteComboBox(cbFolderList.OwnedHandle);

			LoadGroups(connection, selectedGroup);
		}


		public override bool SaveInConnection(Connection connectionToSave)
		{
			if (!base.SaveInConnection(connectionToSave))
				return false;

			// Checked only after the base save succeeds; a refusal returns before the image and
			// group are written.
			if(!CanSaveInGroup(CurrentGroup))
				return false;

			ImagePanel.SaveConnectionFromControls(connectionToSave);


			string sel_group = this.CurrentGroup;
			connectionToSave.Group = sel_group == string.Empty ? string.Empty : sel_group;

			return true;
		}

		public override void SetViewOnly()
		{
			base.SetViewOnly();
			this.ImagePanel.IsViewMode = true;
		}

		protected override Daldevel.Drawing.Image GetDefaultLargeImage()
		{
			return ImageManager.GetDefaultLargeImage(Engine, Connection.Credentials.CredentialType, Connection.Credentials.ConnectionSubType);
		}


		/// <summary>
		/// New entries opened with a preselected group get only that group in a disabled combo.
		/// Otherwise every available group is listed in sorted order, followed by an empty entry.
		/// </summary>
		private void LoadGroups(Connection connection, string selectedGroup)
		{
			if (selectedGroup == null || (connection.Name != string.Empty))
			{
				var allConnections = Engine.Connections;
				var l = new List<Connection>();
				
				foreach (var currentConnection in allConnections)
				{
					if (Engine.Security.CanAddInGroup(selectedGroup).Result)
						l.Add(currentConnection);
				}
				
				foreach (var p in GroupConnectionManager.GetAvailableGroups(Engine, allConnections, connection).OrderBy(s => s).ToArray())
				{
					var iter = this.store.AppendValues(new object[] { p.Group });
					// Preselects selectedGroup when given, else the connection's current group.
					if (p.Group == (selectedGroup ?? connection.Group))
						this.cbFolderList.SetActiveIter(iter);
				}

				// The empty row is appended last and becomes active when the connection has no
				// group.
				var stringEmptyiter = this.store.AppendValues(new object[] { string.Empty });
				if (connection.Group == string.Empty)
					this.cbFolderList.SetActiveIter(stringEmptyiter);
			}
			else
			{
				this.cbFolderList.SetActiveIter(this.store.AppendValues(new object[] { selectedGroup }));
				this.cbFolderList.Sensitive = false;
			}

			// Records the group chosen at load time as OldGroup.
			this.OldGroup = this.CurrentGroup;
		}


	}
}
