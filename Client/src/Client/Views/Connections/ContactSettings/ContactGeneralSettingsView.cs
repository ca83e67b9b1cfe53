/*
 * Shows and saves the general settings of a contact entry. The constructor fills the folder,
 * contact-type, display-mode and monitor combo boxes from the connection being edited.
 * SaveInConnection later reads their active rows back into a Connection. The contact-type choice
 * is shared with other views: OnContactTypeChanged broadcasts "SelectedTypeChanged" through
 * OptionChangeManager, and OptionChanged selects the matching row while muteEvents suppresses the
 * echo. Credentials are held in a CredentialInfo taken from the connection's meta information,
 * edited by the credentials button and written back on save.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Gtk;
using Image = Daldevel.Drawing.Image;
using RemoteDesktopManager.AddOn;

using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;

namespace Client.Views.Connections.ContactSettings
{
    public class ContactGeneralSettingsView : BaseGeneralSettingsView, IOptionChangeAware
    {
        public ContactGeneralSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, string selectedGroup = null) : 
            base(engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ContactSettings/ContactGeneralSettingsView.cs")
        {
            // Wraps the native handle of the builder-created combo in an AutoCompleteComboBox and
            // replaces the field with it. This must happen before LoadGroups fills and selects
            // rows in cbFolderList.
            this.cbFolderList = new AutoCompleteComboBox(this.cbFolderList.OwnedHandle);

            // Replaces the field initializer's empty instance. OnCredentials edits this object and
            // SaveInConnection writes it back, so edits are only kept if the view is saved.
            this.credentialInfo = this.Connection.MetaInformation.ToContactCredentialInfo();

            this.LoadGroups(connection, selectedGroup);
            this.LoadContactTypes();

            this.FillDisplayMode();

            this.cbDisplayMonitor.PopulateLocalized<DisplayMonitor>((value) => value == this.Connection.DisplayMonitor);

            this.butCredentials.Sensitive = (this.Connection != null);
        }

        private const int COLUMN_TEXT = 0;
        private const int COLUMN_ENUM = 1;
        /// <summary>
        /// Rows of storeContactType are appended in LoadContactTypes as (small image, name,
        /// descriptor), so the descriptor sits in column 2.
        /// </summary>
        private const int CONTACTTYPE_VALUE_COLUMN = 2;

        [Builder.Object] private readonly Button butCredentials;
        [Builder.Object] private readonly ComboBox cbDisplayMode;
        [Builder.Object] private readonly ComboBox cbDisplayMonitor;
        [Builder.Object] private readonly ComboBox cbFolderList;
        [Builder.Object] private readonly ComboBox cbContactType;

        [Builder.Object] private readonly ListStore folderStore;
        [Builder.Object] private readonly ListStore storeContactType;
        [Builder.Object] private readonly ListStore displayStore;
        [Builder.Object] private readonly ListStore monitorStore;

        [Builder.Object] private readonly Entry txtName;

        /// <summary>
        /// Set only while OptionChanged selects a row, so that the SetActiveIter call does not make
        /// OnContactTypeChanged broadcast the same change again.
        /// </summary>
        private bool muteEvents;
        private CredentialInfo credentialInfo = new CredentialInfo();

        /// <summary>
        /// Falls back to a ContactTypeDefaultDescriptor when no row is active, so SaveInConnection
        /// always has a type to store.
        /// </summary>
        private ContactTypeDescriptor ConnectionType => this.cbContactType.GetSelectedValue<ContactTypeDescriptor>(CONTACTTYPE_VALUE_COLUMN) ?? new ContactTypeDefaultDescriptor();

        #region IOptionChangeAware Members

        public void OptionChanged(string optionName, object option)
        {
            if (optionName == "SelectedTypeChanged")
            {
                if (option is ContactTypeDescriptor descriptor)
                {
                    this.muteEvents = true;
                    // Foreach continues while the callback returns false and stops at the first
                    // row whose descriptor equals the broadcast one.
                    this.storeContactType.Foreach((model, _, iter) =>
                    {
                        if (!descriptor.Equals(model.GetValue(iter, CONTACTTYPE_VALUE_COLUMN) as ContactTypeDescriptor))
                        {
                            return false;
                        }

                        // The image is swapped only while it is still a default large image of
                        // some contact type, so an image the user picked is kept when the type
                        // changes.
                        if (ImageManager.IsDefaultLargeImage(this.butConnectionImage.Image, string.Empty, ContactTypeManager.Descriptors.ToArray<IConnectionTypeDescriptor>()))
                        {
                            this.butConnectionImage.Image = ImageManager.GetDefaultLargeImage(descriptor.ConnectionType, descriptor.SubType);
                        }

                        this.cbContactType.SetActiveIter(iter);
                        return true;
                    });
                    this.muteEvents = false;
                }
            }
        }

        #endregion

        /// <summary>
        /// Stops at the first failing step and returns false. Fields written by the base save and
        /// the image panel may already have been changed on connectionToSave by then.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.Encrypt = true;
            if (!base.SaveInConnection(connectionToSave))
            {
                return false;
            }

            if (!this.CanSaveInGroup(this.CurrentGroup))
            {
                return false;
            }

            this.ImagePanel.SaveConnectionFromControls(connectionToSave, false);

            if (!this.cbDisplayMode.GetActiveIter(out TreeIter iter))
            {
                return false;
            }

            connectionToSave.MetaInformation.ContactType = this.ConnectionType.ConnectionType;
            connectionToSave.MetaInformation.FromContactCredentialInfo(this.credentialInfo);
            // Column 1 of displayStore holds the ConnectionDisplayMode value of each row;
            // monitorStore is read the same way below.
            connectionToSave.DisplayMode = (ConnectionDisplayMode)this.displayStore.GetValue(iter, 1);

            if (!this.cbDisplayMonitor.GetActiveIter(out TreeIter monitorIter))
            {
                return false;
            }
            connectionToSave.DisplayMonitor = (DisplayMonitor)this.monitorStore.GetValue(monitorIter, 1);

            var group = this.CurrentGroup;
            connectionToSave.Group = group == string.Empty ? string.Empty : group;

            return true;
        }

        public override void SetViewOnly()
        {
            base.SetViewOnly();
            this.butCredentials.Sensitive = (this.Connection != null);
            this.ImagePanel.IsViewMode = true;
        }

        protected override Image GetDefaultLargeImage()
        {
            return ImageManager.GetDefaultLargeImage(this.Connection.MetaInformation.ContactType, this.Connection.MetaInformation.ConnectionSubType);
        }

        private void LoadContactTypes()
        {
            this.storeContactType.Clear();

            ContactTypeDescriptor[] contactTypes = ContactTypeManager.Descriptors;

            // Array.Sort orders by the descriptors' own comparison, and the reverse then turns
            // that into descending order.
            Array.Sort(contactTypes);
            Array.Reverse(contactTypes);

            foreach (ContactTypeDescriptor contactType in contactTypes)
            {
                // For an existing connection, an excluded type is still listed when it is the
                // connection's current type, so its selection is not lost on edit.
                if (!ConnectionManager.IsExcludedType(this.Engine, contactType) || (!this.IsNew && contactType.ConnectionType == this.Connection.MetaInformation.ContactType))
                {
                    TreeIter iter = this.storeContactType.AppendValues(contactType.GetSmallImage().ToPixbuf(), contactType.Name, contactType);
                    if (contactType.ConnectionType == this.Connection.MetaInformation.ContactType)
                    {
                        this.cbContactType.SetActiveIter(iter);
                    }
                }
            }
        }

        /// <summary>
        /// When there is no preselected group, or the connection already has a name, every
        /// available group is listed followed by an empty row. Otherwise only selectedGroup is
        /// offered and the combo is locked. For example, a new unnamed connection with
        /// selectedGroup "Servers" gets the single row "Servers", disabled.
        /// </summary>
        private void LoadGroups(Connection connection, string selectedGroup)
        {
            if (selectedGroup == null || connection.Name != string.Empty)
            {
                foreach (Connection treeNode in GroupConnectionManager.GetAvailableGroups(this.Engine, this.Engine.Connections, connection).OrderBy(s => s))
                {
                    TreeIter iter = this.folderStore.AppendValues(treeNode.Group);
                    // A preselected group takes precedence over the connection's own group.
                    if (treeNode.Group == (selectedGroup ?? connection.Group))
                    {
                        this.cbFolderList.SetActiveIter(iter);
                    }
                }

                // Empty group
                TreeIter emptyGroup = this.folderStore.AppendValues(string.Empty);
                // Runs after the loop, so a connection with a null or empty group ends up on the
                // trailing empty row.
                if (string.IsNullOrEmpty(connection.Group))
                {
                    this.cbFolderList.SetActiveIter(emptyGroup);
                }

                // Get initial group
                this.OldGroup = this.CurrentGroup;
            }
            else
            {
                this.cbFolderList.SetActiveIter(this.folderStore.AppendValues(selectedGroup));
                this.cbFolderList.Sensitive = false;
            }
        }

        private void FillDisplayMode()
        {
            // External and Undocked are always offered. Default is added only when none of the
            // data entry's connection types supports external display.
            var connectionDisplayMode = new List<ConnectionDisplayMode> { ConnectionDisplayMode.External, ConnectionDisplayMode.Undocked };
            bool hasExternalSupport = false;
            foreach (DataEntryConnectionTypeInfo tagInfo in this.Connection.DataEntry.ConnectionTypeInfos)
            {
                if (DataEntryConnectionTypeManager.Find(this.Engine, tagInfo.DataEntryConnectionType, tagInfo.SubConnectionType).SupportExternal)
                {
                    hasExternalSupport = true;

                    break;
                }
            }

            if (!hasExternalSupport)
            {
                connectionDisplayMode.Add(ConnectionDisplayMode.Default);
            }

            // The connection's current display mode is preselected among the offered values.
            this.cbDisplayMode.PopulateLocalized<ConnectionDisplayMode>((value) => value == this.Connection.DisplayMode, connectionDisplayMode.ToArray());
        }

        #region Events

        private void OnContactTypeChanged(object sender, EventArgs args)
        {
            if (!this.muteEvents)
            {
                OptionChangeManager.SignalChanges(sender, "SelectedTypeChanged", this.cbContactType.GetSelectedValue<ContactTypeDescriptor>(CONTACTTYPE_VALUE_COLUMN));
            }
        }

        private void OnCredentials(object sender, EventArgs e)
        {
            // The dialog opens read-only when the edit mode is View or when SetViewOnly was
            // applied.
            ContactTypeManager.EditContactCredentials(this.credentialInfo, this.ConnectionEditMode == ConnectionEditMode.View || this.IsViewMode);
        }

        private void OnDisplayModeChanged(object sender, EventArgs args)
        {
            if (!this.cbDisplayMode.GetActiveIter(out TreeIter iter))
            {
                return;
            }

            // Choosing a monitor only applies outside embedded display, so the monitor combo is
            // disabled for Embedded.
            this.cbDisplayMonitor.Sensitive = (ConnectionDisplayMode)this.displayStore.GetValue(iter, 1) != ConnectionDisplayMode.Embedded;
        }

        #endregion
    }
}
