/*
 * Edits a connection's asset summary: asset type and status, owner and team contacts, a list of
 * other contacts, and a history of past owner contacts. The constructor loads the combo boxes and
 * list stores from the connection's MetaInformation. The add, edit and delete handlers change
 * storeOtherContactList in place, and SaveInConnection reads every widget back into the target
 * connection's MetaInformation. contactLinkHistoryList is the one piece of state kept outside the
 * widgets: it is seeded on load, replaced by the history window, and grows on save when the owner
 * contact changes.
 */
using Client.Helpers;
using Client.Services;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using GLib;

namespace Client.Views.Connections.AssetSettings;

public class ConnectionAssetSettingsSummaryView : BaseConnectionSettingsView
{
    /// <summary>
    /// Rows of storeAssetType are appended as image, label, flag and entity, so the AssetTypeEntity
    /// sits at index 3. Heading rows give only three values and hold no entity there.
    /// </summary>
    private const int ASSETTYPE_MODEL_VALUE_COLUMN = 3;
    /// <summary>
    /// Owner-contact history shared by load, the history window and saves; SaveInConnection writes
    /// the whole list every time.
    /// </summary>
    private readonly List<ContactLinkHistory> contactLinkHistoryList = [];
    
    [UI] private readonly Button butAddOtherContact = null;
    [UI] private readonly Button butDeleteOtherContact = null;
    [UI] private readonly Button butEditOtherContact = null;
    [UI] private readonly ComboBox cbAssetStatus = null;
    [UI] private readonly ComboBox cbAssetType = null;
    [UI] private readonly ComboBox cbContactOwner = null;
    [UI] private readonly ComboBox cbContactTeam = null;
    [UI] private readonly ListStore storeAssetStatus = null;
    [UI] private readonly ListStore storeAssetType = null;
    [UI] private readonly ListStore storeContactOwner = null;
    [UI] private readonly ListStore storeContactTeam = null;
    [UI] private readonly ListStore storeOtherContactList = null;
    [UI] private readonly TreeView tvOtherContactList = null;

    public ConnectionAssetSettingsSummaryView(Connection connection) : base(connection)
    {
        LoadSettings();
    }

    /// <summary>
    /// Free text typed in the owner combo's entry, saved apart from the selected contact's ID.
    /// </summary>
    private string ContactLinkCustom
    {
        get => cbContactOwner.Entry.Text;
        set => cbContactOwner.Entry.Text = value;
    }

    /// <summary>
    /// The getter returns the ID of the Connection in column 1 of the active row, or an empty
    /// string when no row is active or the row holds no Connection. The setter parses the value
    /// with ToGuid and selects the first matching row; returning true stops Foreach, and no match
    /// leaves the selection unchanged.
    /// </summary>
    private string ContactLinkID
    {
        get
        {
            if (cbContactOwner.Model is not ListStore listStore || !cbContactOwner.GetActiveIter(out var iter) ||
                listStore.GetValue(iter, 1) is not Connection connection)
                return string.Empty;

            return connection.ID.ToString();
        }
        set
        {
            if (cbContactOwner.Model is not ListStore listStore)
                return;

            var id = value.ToGuid();

            listStore.Foreach((model, _, iter) =>
            {
                if (model.GetValue(iter, 1) is not Connection c)
                    return false;

                if (c.ID != id)
                    return false;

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
    /// Works like ContactLinkID but returns null instead of an empty string when nothing is
    /// selected. It is public so the parent view can push a team change into it.
    /// </summary>
    public string ContactTeamLinkID
    {
        get
        {
            if (cbContactTeam.Model is not ListStore listStore || !cbContactTeam.GetActiveIter(out var iter) ||
                listStore.GetValue(iter, 1) is not Connection connection)
                return null;

            return connection.ID.ToString();
        }
        set
        {
            if (cbContactTeam.Model is not ListStore listStore)
                return;

            var id = value.ToGuid();

            listStore.Foreach((model, _, iter) =>
            {
                if (model.GetValue(iter, 1) is not Connection c)
                    return false;

                if (c.ID != id)
                    return false;

                cbContactTeam.SetActiveIter(iter);
                return true;
            });
        }
    }

    /// <summary>
    /// Gathers the ContactLinkItem in column 2 of each row in store order. The callback returns
    /// false so Foreach visits every row.
    /// </summary>
    private ContactLinkItem[] OtherContactList
    {
        get
        {
            List<ContactLinkItem> otherContactList = [];

            storeOtherContactList.Foreach((model, _, iter) =>
            {
                if (model.GetValue(iter, 2) is ContactLinkItem contactLinkItem)
                    otherContactList.Add(contactLinkItem);

                return false;
            });

            return otherContactList.ToArray();
        }
    }

    /// <summary>
    /// Returns false only when connectionToSave is null; otherwise every field is overwritten from
    /// the widgets.
    /// </summary>
    public override bool SaveInConnection(Connection connectionToSave)
    {
        if (connectionToSave == null)
            return false;

        connectionToSave.MetaInformation.HardwareStatus = cbAssetStatus.GetSelectedValue<HardwareStatus>();
        connectionToSave.MetaInformation.AssetSubType = cbAssetType.GetSelectedValue<AssetTypeEntity>(ASSETTYPE_MODEL_VALUE_COLUMN).AssetSubType;

        // The stored values are captured before being overwritten, so the check below compares the
        // old contact with the new one.
        var previousContactLinkID = connectionToSave.MetaInformation.ContactLinkID;
        var previousContactLinkCustom = connectionToSave.MetaInformation.ContactLinkCustom;

        connectionToSave.MetaInformation.ContactLinkID = ContactLinkID;
        connectionToSave.MetaInformation.ContactLinkCustom = ContactLinkCustom;

        connectionToSave.MetaInformation.TeamLinkID = ContactTeamLinkID;
        connectionToSave.MetaInformation.TeamLinkCustom = ContactTeamLinkCustom;

        connectionToSave.MetaInformation.OtherContactLinkList = OtherContactList;

        // && binds tighter than ||, so a change to either a non-empty ID or non-empty custom text
        // adds one entry holding both old values. Example: previous ID "A", new ID "B" adds an
        // entry with ID "A" ending now; previous ID empty, new ID "B" adds nothing.
        if (!string.IsNullOrEmpty(previousContactLinkID) &&
            connectionToSave.MetaInformation.ContactLinkID != previousContactLinkID ||
            !string.IsNullOrEmpty(previousContactLinkCustom) &&
            connectionToSave.MetaInformation.ContactLinkCustom != previousContactLinkCustom)
        {
            var contactLinkHistory = new ContactLinkHistory
            {
                EndDateTime = DateTime.Now,
                ContactLinkID = previousContactLinkID,
                ContactLinkCustom = previousContactLinkCustom,
            };

            contactLinkHistoryList.Add(contactLinkHistory);
        }

        // The saved history is replaced wholesale, so edits made in the history window are kept
        // too.
        connectionToSave.MetaInformation.ContactLinkHistory = contactLinkHistoryList.ToArray();

        return true;
    }

    /// <summary>
    /// Appends one group's entries sorted by display text, with the flag set to true; the heading
    /// rows added before each call use false.
    /// </summary>
    private void LoadAssetSection(AssetType assetType)
    {
        AssetTypeEntity[] items = [.. AssetTypeManager.AssetEntities
            .Where(e => e.AssetType == assetType)
            .OrderBy(t => t.ToString())];

        foreach (AssetTypeEntity entity in items)
            storeAssetType.AppendValues(entity.SmallImage.ToPixbuf(), entity.ToString(), true, entity);
    }

    private void LoadSettings()
    {
        // Without a connection or view rights, nothing is loaded and every widget stays empty.
        if (Connection == null || !Engine.Context.CanViewInformations)
            return;
        
        storeAssetType.Clear();

        // Each heading row has no image and no entity, so the selection pass below skips it.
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

        // Picks the row matching the saved AssetSubType; when none matches, the first General
        // entry stays as the starting selection.
        storeAssetType.Foreach((model, _, iter) =>
        {
            if (model.GetValue(iter, ASSETTYPE_MODEL_VALUE_COLUMN) is not AssetTypeEntity assetType)
                return false;
            
            if (Equals(assetType.AssetSubType, Connection.MetaInformation.AssetSubType))
            {
                cbAssetType.SetActiveIter(iter);
                return true;
            }
            
            // Active >= 0 means a row is already chosen, so only the first General entry becomes
            // the fallback; the callback keeps going, and a later exact match replaces it.
            if(assetType.AssetType != AssetType.General || cbAssetType.Active >= 0)
                return false;
            
            cbAssetType.SetActiveIter(iter);
            return false;
        });

        WidgetUtils.PopulateLocalized<HardwareStatus>(cbAssetStatus,
                    assetStatus => assetStatus == Connection.MetaInformation.HardwareStatus);

		// The contact list must be loaded before the ID setter runs, since that setter searches
		// the combo's model; custom text is set first.
		UIHelper.LoadContactSessions(cbContactOwner, null);
		ContactLinkCustom = Connection.MetaInformation.ContactLinkCustom;
		ContactLinkID = Connection.MetaInformation.ContactLinkID;

		UIHelper.LoadContactSessions(cbContactTeam, null, ContactConnectionType.PresenceTeam);
        ContactTeamLinkCustom = Connection.MetaInformation.TeamLinkCustom;
        ContactTeamLinkID = Connection.MetaInformation.TeamLinkID;

        // A row shows the formatted contact name when an ID is set and the custom text otherwise;
        // add and edit use the same rule.
        foreach (var item in Connection.MetaInformation.OtherContactLinkList)
        {
            string contactName = !string.IsNullOrEmpty(item.ContactLinkID) ? ContactTypeManager.FormatContactName(item.ContactLinkID) : item.ContactLinkCustom;
            storeOtherContactList.AppendValues(item.Description, contactName, item);
        }

        // Seeds the history from the stored connection so later saves append to it.
        contactLinkHistoryList.AddRange(Connection.MetaInformation.ContactLinkHistory);
    }

    /// <summary>
    /// The new item is appended only when the dialog returns OK; it reaches the connection only
    /// through SaveInConnection.
    /// </summary>
    private void OnAddOtherContact(object sender, EventArgs args)
    {
        using ContactLinkItemWindow contactLinkItemWindow = new()
        {
            IsViewMode = IsViewMode
        };

        if (contactLinkItemWindow.Run() != (int)ResponseType.Ok)
            return;

        var contactLinkItem = new ContactLinkItem
        {
            Description = contactLinkItemWindow.Description,
            ContactLinkCustom = contactLinkItemWindow.ContactLinkCustom,
            ContactLinkID = contactLinkItemWindow.ContactLinkID
        };

        string contactName = !string.IsNullOrEmpty(contactLinkItem.ContactLinkID) ? ContactTypeManager.FormatContactName(contactLinkItem.ContactLinkID) : contactLinkItem.ContactLinkCustom;
        storeOtherContactList.AppendValues(contactLinkItem.Description, contactName, contactLinkItem);
    }

    private void OnBrowseContactOwner(object sender, EventArgs args)
    {
        ActionManager.BrowseContacts(cbContactOwner);
    }

    private void OnBrowseContactTeam(object sender, EventArgs args)
    {
        ActionManager.BrowseContacts(cbContactTeam, contactConnectionType: ContactConnectionType.PresenceTeam,
            showManualName: true);
    }

    private void OnContactHistory(object sender, EventArgs args)
    {
        using ContactLinkHistoryWindow contactLinkHistoryWindow = new(Connection, [..this.contactLinkHistoryList])
        {
            IsViewMode = IsViewMode
        };

        if (contactLinkHistoryWindow.Run() != (int)ResponseType.Ok || IsViewMode)
            return;

        // On OK outside view mode the window's list replaces the field entirely.
        this.contactLinkHistoryList.Clear();
        this.contactLinkHistoryList.AddRange(contactLinkHistoryWindow.ContactLinkHistoryList);
    }

    /// <summary>
    /// Changes the ContactLinkItem object stored in the row in place, then refreshes the row's
    /// description and display name.
    /// </summary>
    private void OnEditOtherContact(object sender, EventArgs args)
    {
        if (!tvOtherContactList.Selection.GetSelected(out var iter))
            return;

        if (storeOtherContactList.GetValue(iter, 2) is not ContactLinkItem contactLinkItem)
            return;

        using ContactLinkItemWindow contactLinkItemWindow = new()
        {
            IsViewMode = IsViewMode,

            ContactLinkID = contactLinkItem.ContactLinkID,
            Description = contactLinkItem.Description,
            ContactLinkCustom = contactLinkItem.ContactLinkCustom
        };

        if (contactLinkItemWindow.Run() != (int)ResponseType.Ok)
            return;

        contactLinkItem.ContactLinkID = contactLinkItemWindow.ContactLinkID;
        contactLinkItem.Description = contactLinkItemWindow.Description;
        contactLinkItem.ContactLinkCustom = contactLinkItemWindow.ContactLinkCustom;

        string contactName = !string.IsNullOrEmpty(contactLinkItem.ContactLinkID)
            ? ContactTypeManager.FormatContactName(contactLinkItem.ContactLinkID)
            : contactLinkItem.ContactLinkCustom;

        storeOtherContactList.SetValues(iter, contactLinkItem.Description, contactName, contactLinkItem);
    }

    private void OnDeleteOtherContact(object sender, EventArgs args)
    {
        if (!tvOtherContactList.Selection.GetSelected(out var iter))
            return;

        // The row is removed only after the user confirms.
        if (!UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedItem))
            return;

        storeOtherContactList.Remove(ref iter);
    }

    /// <summary>
    /// Edit and delete are enabled only while a row of the other-contacts list is selected.
    /// </summary>
    private void SetControlStates()
    {
        bool selectedItem = tvOtherContactList.Selection.GetSelected(out var _);
        butDeleteOtherContact.Sensitive = butEditOtherContact.Sensitive = selectedItem;
    }
}
