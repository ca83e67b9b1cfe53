/*
 * Edits a connection's asset summary: asset type and status, the owner contact, the team contact,
 * a list of other contacts and the owner's change history. LoadSettings fills the combos and
 * stores from the connection's meta information when the context can view informations, and the
 * event handlers change the other-contacts store and the history list through dialog windows.
 * SaveInConnection reads the widgets back through the contact properties and a walk of the
 * other-contacts store, and adds a history entry when the owner has changed. The
 * contactLinkHistoryList field is shared by loading, the history window and saving, and each save
 * writes all of it to the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Interfaces;

namespace Client.Views.Connections.AssetSettings
{
    using UIHelper = Client.Helpers.UIHelper;

	public class ConnectionAssetSettingsSummaryView : BaseConnectionSettingsView
	{
		/// <summary>
		/// Columns of storeAssetType are icon, label, a flag that is true for entity rows and false
		/// for section headers, and the entity in this column.
		/// </summary>
		private const int ASSETTYPE_MODEL_VALUE_COLUMN = 3;
		
		[UI] readonly Button butAddOtherContact = null;
		
		[UI] readonly Button butDeleteOtherContact = null;
		
		[UI] readonly Button butEditOtherContact = null;
		
		[UI] readonly ComboBox cbAssetStatus = null;
		
		[UI] readonly ComboBox cbAssetType = null;
		
		[UI] readonly ComboBox cbContactOwner = null;
		
		[UI] readonly ComboBox cbContactTeam = null;
		
		[UI] readonly ListStore storeAssetStatus = null;
		
		[UI] readonly ListStore storeAssetType = null;
		
		[UI] readonly ListStore storeContactOwner = null;
		
		[UI] readonly ListStore storeContactTeam = null;
		
		[UI] readonly ListStore storeOtherContactList = null;
		
		[UI] readonly TreeView tvOtherContactList = null;

		private readonly List<ContactLinkHistory> contactLinkHistoryList = new List<ContactLinkHistory>();
		
		#region Constructor

		public ConnectionAssetSettingsSummaryView(ConnectionEngine engine, Connection connection) : base(engine, connection)
		{
			LoadSettings();
		}

		#endregion
		
		#region Properties

		private string ContactLinkCustom
		{
			get => cbContactOwner.Entry.Text;
			set => cbContactOwner.Entry.Text = value;
		}

		/// <summary>
		/// The getter returns the ID of the Connection in column 1 of the active owner row, or an
		/// empty string when no row is active or the row holds no Connection.
		/// </summary>
		private string ContactLinkID
		{
			get
			{
				if (cbContactOwner.Model is ListStore store &&
				    cbContactOwner.GetActiveIter(out var iter) &&
				    store.GetValue(iter, 1) is Connection connection)
				{
					return connection.ID.ToString();
				}

				return string.Empty;
			}
			set
			{
				if (!(cbContactOwner.Model is ListStore store))
				{
					return;
				}

				var id = value.ToGuid();

				// Returning true stops the walk at the first row whose Connection ID matches; when
				// none matches, the current selection is left as it was.
				store.Foreach((model, _, iter) =>
				{
					if (!(model.GetValue(iter, 1) is Connection connection))
					{
						return false;
					}

					if (connection.ID != id)
					{
						return false;
					}

					cbContactOwner.SetActiveIter(iter);
					return true;
				});
			}
		}
		
		private string ContactTeamLinkCustom
		{
			get => cbContactTeam.Entry.Text;
			set => cbContactTeam.Entry.Text = value;
		}

		/// <summary>
		/// Same lookup as the owner ID but on the team combo, returning null instead of an empty
		/// string when nothing matches; the parent asset view sets it when the team changes.
		/// </summary>
		public string ContactTeamLinkID
		{
			get
			{
				if (cbContactTeam.Model is ListStore store &&
				    cbContactTeam.GetActiveIter(out var iter) &&
				    store.GetValue(iter, 1) is Connection connection)
				{
					return connection.ID.ToString();
				}

				return null;
			}
			set
			{
				if (!(cbContactTeam.Model is ListStore store))
				{
					return;
				}

				var id = value.ToGuid();

				store.Foreach((model, _, iter) =>
				{
					if (!(model.GetValue(iter, 1) is Connection connection))
					{
						return false;
					}

					if (connection.ID != id)
					{
						return false;
					}

					cbContactTeam.SetActiveIter(iter);
					return true;
				});
			}
		}
		
		/// <summary>
		/// Collects the ContactLinkItem from column 2 of every row in store order, skipping rows
		/// without one; returning false keeps the walk going to the end.
		/// </summary>
		private ContactLinkItem[] OtherContactList
		{
			get
			{
				List<ContactLinkItem> list = new List<ContactLinkItem>();

				storeOtherContactList.Foreach((model, path, iter) =>
				{
					var item = model.GetValue(iter, 2) as ContactLinkItem;

					if (item != null)
					{
						list.Add(item);
					}

					return false;
				});

				return list.ToArray();
			}
		}

		#endregion

		#region Base Class Override

		public override bool SaveInConnection(Daldevel.RemoteDesktopManager.Business.Connection connectionToSave)
		{
			if (connectionToSave == null)
				return false;

			connectionToSave.MetaInformation.HardwareStatus = cbAssetStatus.GetSelectedValue<HardwareStatus>(-1);
			// The subtype is read from the entity in column 3 of the active asset-type row.
			connectionToSave.MetaInformation.AssetSubType = cbAssetType.GetSelectedValue<AssetTypeEntity>(ASSETTYPE_MODEL_VALUE_COLUMN).AssetSubType;

			// The old owner values are kept before being overwritten so the change test below can
			// compare them.
			string previousLink = connectionToSave.MetaInformation.ContactLinkID;
			string previousCustomLink = connectionToSave.MetaInformation.ContactLinkCustom;
			connectionToSave.MetaInformation.ContactLinkID = this.ContactLinkID;
			connectionToSave.MetaInformation.ContactLinkCustom = this.ContactLinkCustom;

			connectionToSave.MetaInformation.TeamLinkID = this.ContactTeamLinkID;
			connectionToSave.MetaInformation.TeamLinkCustom = this.ContactTeamLinkCustom;

			connectionToSave.MetaInformation.OtherContactLinkList = this.OtherContactList;

			// Create the history for the new first item...
			if (!string.IsNullOrEmpty(previousLink) && connectionToSave.MetaInformation.ContactLinkID != previousLink ||
				!string.IsNullOrEmpty(previousCustomLink) && connectionToSave.MetaInformation.ContactLinkCustom != previousCustomLink)
			{
				// Because && binds tighter than ||, an entry is made only when a non-empty
				// previous ID or custom text differs from the new one. For example, changing the
				// owner ID from A to B records an entry ending now with ID A, while setting an
				// owner where none existed records nothing.
				ContactLinkHistory history = new ContactLinkHistory
				{
					EndDateTime = DateTime.Now,
					ContactLinkID = previousLink,
					ContactLinkCustom = previousCustomLink
				};

				contactLinkHistoryList.Add(history);
			}

			// The whole list is written, including entries loaded at start or replaced in the
			// history window.
			connectionToSave.MetaInformation.ContactLinkHistory = contactLinkHistoryList.ToArray();

			return true;
		}

		#endregion Base Class Override

		#region Private Methods

		/// <summary>
		/// Appends one row per entity of the given type, sorted by display text, with the flag
		/// column set to true.
		/// </summary>
		void LoadAssetSection(AssetType assetType)
		{
			foreach (AssetTypeEntity item in AssetTypeManager.AssetEntities.Where(e => e.AssetType == assetType).OrderBy((t) => t.ToString()))
			{
				storeAssetType.AppendValues(item.SmallImage.ToPixbuf(), item.ToString(), true, item);
			}
		}

		void LoadSettings()
		{
			if (Connection == null ||
                !Engine.Context.CanViewInformations)
			{
				return;
			}

			// Each section begins with a header row that has no icon and no entity and a false
			// flag, followed by that section's entities.
			storeAssetType.Clear();
			storeAssetType.AppendValues(null, UIResources.lblGeneral, false);
			LoadAssetSection(AssetType.General);
			storeAssetType.AppendValues(null, UIResources.lblComputer, false);
			LoadAssetSection(AssetType.Computer);
			storeAssetType.AppendValues(null, UIResources.lblNetworkEquipment, false);
			LoadAssetSection(AssetType.NetworkEquipment);
			storeAssetType.AppendValues(null, UIResources.lblPeripherals, false);
			LoadAssetSection(AssetType.Peripheral);
			storeAssetType.AppendValues(null, UIResources.lblOther, false);
			LoadAssetSection(AssetType.Other);

			// Activates the entity matching the stored subtype, otherwise the first General entity.
			// Header rows have no entity and are skipped.
			storeAssetType.Foreach( (model, _, iter) => {
				AssetTypeEntity entity = model.GetValue(iter, ASSETTYPE_MODEL_VALUE_COLUMN) as AssetTypeEntity;
				if (entity == null) return false;
				if (entity.AssetSubType == Connection.MetaInformation.AssetSubType) { cbAssetType.SetActiveIter(iter); return true; }
				// Active below zero means nothing is selected yet, so only the first General
				// entity becomes the fallback; a later exact match still replaces it and ends the
				// walk.
				if (entity.AssetType == AssetType.General && cbAssetType.Active < 0) cbAssetType.SetActiveIter(iter);
				return false;
			});

			cbAssetStatus.PopulateLocalized<HardwareStatus>(assetStatus => assetStatus == Connection.MetaInformation.HardwareStatus);

			// Each contact combo is filled before its ID is set, because the ID setter only
			// searches rows already in the model.
			UIHelper.LoadContactSessions(cbContactOwner, Engine, null, ContactConnectionType.ContactOrAll);
			ContactLinkCustom = Connection.MetaInformation.ContactLinkCustom;
			ContactLinkID = Connection.MetaInformation.ContactLinkID;

			UIHelper.LoadContactSessions(cbContactTeam, Engine, null, ContactConnectionType.Team);
			this.ContactTeamLinkCustom = Connection.MetaInformation.TeamLinkCustom;
			this.ContactTeamLinkID = Connection.MetaInformation.TeamLinkID;

			// Columns are the description, the custom text when there is no linked ID or else the
			// formatted name of the linked contact, and the item itself.
			foreach (var item in Connection.MetaInformation.OtherContactLinkList)
			{
				storeOtherContactList.AppendValues(item.Description, string.IsNullOrEmpty(item.ContactLinkID) ? item.ContactLinkCustom : ContactTypeManager.FormatContactName(Engine, item.ContactLinkID), item);
			}

			// History is read from the connection only here; later changes come from the history
			// window and from saves.
			contactLinkHistoryList.AddRange(Connection.MetaInformation.ContactLinkHistory);
		}

		#endregion

		#region Events

		/// <summary>
		/// A new item is appended only on OK and reaches the connection at the next save through
		/// OtherContactList.
		/// </summary>
		private void OnAddOtherContact(object sender, EventArgs args)
		{
			using (ContactLinkItemWindow window = new ContactLinkItemWindow(Engine) { IsViewMode = this.IsViewMode })
			{
				if (window.Run() == (int)ResponseType.Ok)
				{
					var item = new ContactLinkItem
					{
						Description = window.Description,
						ContactLinkCustom = window.ContactLinkCustom,
						ContactLinkID = window.ContactLinkID
					};

					storeOtherContactList.AppendValues(item.Description, string.IsNullOrEmpty(item.ContactLinkID) ? item.ContactLinkCustom : ContactTypeManager.FormatContactName(Engine, item.ContactLinkID), item);
				}
			}
		}

		private void OnBrowseContactOwner(object sender, EventArgs args)
		{
			ActionManager.BrowseContacts(Engine, this.cbContactOwner, true, null);
		}
		
		private void OnBrowseContactTeam(object sender, EventArgs args)
		{
			ActionManager.BrowseContacts(Engine, this.cbContactTeam, ContactConnectionType.Team, true, null);
		}

		private void OnContactHistory(object sender, EventArgs args)
		{
			using (var window = new ContactLinkHistoryWindow(Connection, this.contactLinkHistoryList.ToArray()) { IsViewMode = this.IsViewMode })
			{
				// In view mode the history window is shown read-only. The list is replaced wholesale
				// only on OK.
				if (window.Run() == (int)ResponseType.Ok && !this.IsViewMode)
				{
					this.contactLinkHistoryList.Clear();
					this.contactLinkHistoryList.AddRange(window.ContactLinkHistoryList);
				}
			}
		}

		/// <summary>
		/// Edits the selected row's item and refreshes its display columns on OK; nothing happens
		/// without a selection or without an item in column 2.
		/// </summary>
		private void OnEditOtherContact(object sender, EventArgs args)
		{
			if (!tvOtherContactList.Selection.GetSelected(out TreeIter iter))
			{
				return;
			}

			var item = storeOtherContactList.GetValue(iter, 2) as ContactLinkItem;

			if (item == null)
			{
				return;
			}

			using (ContactLinkItemWindow window = new ContactLinkItemWindow(Engine) { IsViewMode = this.IsViewMode, ContactLinkID = item.ContactLinkID, Description = item.Description, ContactLinkCustom = item.ContactLinkCustom })
			{
				if (window.Run() == (int)ResponseType.Ok)
				{
					item.ContactLinkID = window.ContactLinkID;
					item.Description = window.Description;
					item.ContactLinkCustom = window.ContactLinkCustom;

					storeOtherContactList.SetValues(iter, item.Description, string.IsNullOrEmpty(item.ContactLinkID) ? item.ContactLinkCustom : ContactTypeManager.FormatContactName(Engine, item.ContactLinkID), item);
				}
			}
		}

		/// <summary>
		/// Removes the selected row after a yes/no confirmation; the removal reaches the connection
		/// at the next save.
		/// </summary>
		private void OnDeleteOtherContact(object sender, EventArgs args)
		{
			if (!tvOtherContactList.Selection.GetSelected(out TreeIter iter))
			{
				return;
			}

			if (!UIManager.ShowYesNoQuestionMessage((MsgResources.DoYouReallyWantToDeleteTheSelectedItem)))
			{
				return;
			}
			storeOtherContactList.Remove(ref iter);
		}

		/// <summary>
		/// Edit and Delete are enabled only while a row of the other-contacts list is selected.
		/// </summary>
		private void SetControlStates()
		{
			butEditOtherContact.Sensitive = butDeleteOtherContact.Sensitive =  tvOtherContactList.Selection.GetSelected(out TreeIter iter);
		}

		#endregion
	}
}
