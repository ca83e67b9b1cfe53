/*
 * Builds a modal dialog that edits settings on several connections at once. A list of page titles
 * (settingsStore, shown in tvSettings) and a Stack of page views are filled side by side and keyed
 * by the same title, so a selected row picks the view of that name. Which pages appear depends on
 * the first connection's type and on what the data source supports. Most pages sit in a
 * SettingsBox whose Override check button enables the view and decides whether it is saved. On
 * save, ValidateValues checks the general page's group, then Save writes each enabled page into
 * every connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Interfaces;
using Client.Models;
using Client.Models.ConnectionMenu;
using Client.Natives;
using Client.Views.BatchEditViews;
using Client.Views.Connections;
using Client.Views.Connections.EventsSettings;
using Daldevel.RemoteDesktopManager;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System.Drawing;
using Client.Models.ConnectionSettings;
using Client.UserInterface.Connections;
using Client.Views.Connections.Menus;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.UserInterface;
using Window = Gtk.Window;
using Action = System.Action;
using Point = Avalonia.Point;
using ConnectionSecuritySettingsView = Client.Views.Connections.ConnectionSecuritySettingsView;

namespace Client.Windows.BatchEdit
{
    public class BatchEditGeneralSettingsWindow : BaseModalDialog, ITouchConnection, IOptionChangeDispatcher
    {
        /// <summary>
        /// Column 0 of a row holds the page image and column 1 the title, following the order
        /// AddPage and AddPageBoxed pass to AppendValues.
        /// </summary>
        private const int COLUMN_SETTING_CATEGORY_NAME = 1;

        /// <summary>
        /// Rows here and children of settingsStack are added in the same order under the same
        /// title; GetSettingPage relies on that title to find the matching child.
        /// </summary>
        [Builder.Object] private readonly ListStore settingsStore;
        [Builder.Object] private readonly SearchEntry txtSearch;
        [Builder.Object] private readonly Stack settingsStack;
        [Builder.Object] private readonly TreeView tvSettings;

        /// <summary>
        /// Stays null unless the permissions page was added in the constructor.
        /// </summary>
        private readonly Client.Views.Connections.BaseConnectionSettingsView permissionsSettingsView;
        private readonly Widget customizedView;

        private bool disableTypeChange;

        public BatchEditGeneralSettingsWindow(ConnectionEngine engine, Connection[] connections)
            : base(engine)
        {
            // The registration is undone on Destroyed so the manager stops dispatching to this
            // window once it is gone.
            OptionChangeManager.RegisterDispatcher(this);
            Destroyed += (sender, args) =>
            {
                OptionChangeManager.UnregisterDispatcher(this);
            };

            // A null or empty array leaves the dialog with no pages and Connections unset, and
            // SignalDispatcherReady is never sent.
            if (connections.IsNullOrEmpty())
            {
                return;
            }
            // Must be assigned before any page is built, because Connection and TouchConnection
            // read Connections[0].
            Connections = connections;
            // The first entry's group path is passed as is, including an empty string for the top
            // level.
            AddPage(new BatchEditGeneralSettingsView(Engine, Connection, Connection.Group),
                UIResources.lblGeneral,
                ImageResources.GetSvgSmallImage(SvgNames.General, ImagePaletteType.Base, ImageEffect.None, null).ToPixbuf());

            AddPage(new BatchEditConnectionMoreInformationSettingsView(Engine, Connection),
                UIResources.lblDescription,
                ImageResources.GetSvgSmallImage(SvgNames.Description, ImagePaletteType.Base, ImageEffect.None, null).ToPixbuf());

            AddPageBoxed(new ConnectionUserInterfaceSettingsView(Engine, Connection),
                UIResources.lblUserInterface,
                ImageResources.GetSvgSmallImage(SvgNames.UserInterface, ImagePaletteType.Base, ImageEffect.None, null).ToPixbuf());

            AddPageBoxed(new ConnectionCustomFieldsSettingsView(Engine, Connection, ConnectionEditMode.Edition),
                UIResources.gbCustomFields,
                ImageResources.GetSvgSmallImage(SvgNames.CustomField, ImagePaletteType.Base, ImageEffect.None, null).ToPixbuf());


            AddPageBoxed(new ConnectionVPNSettingsView(Engine, Connection),
                UIResources.gbVPNTunnelGateway,
                ImageResources.GetSvgSmallImage(SvgNames.VPN, ImagePaletteType.Base, ImageEffect.None, null).ToPixbuf());

            AddPageBoxed(new ConnectionEventsSettingsView(Engine, Connection),
                UIResources.lblEvents,
                ImageResources.GetSvgSmallImage(SvgNames.Events, ImagePaletteType.Base, ImageEffect.None, null).ToPixbuf());

            AddPageBoxed(new ConnectionOTPSettingsView(Engine, Connection),
                StaticResources.OTP,
                ImageResources.GetSvgSmallImage(SvgNames.OTP, ImagePaletteType.Base, ImageEffect.None, null).ToPixbuf());

            // The permissions page needs a data source with security support and
            // PrivateConnectionManager.IsCurrent being false; the Hub variant is used when
            // DataSourceManager.IsHub is true.
            if (ConnectionManager.DataSource.IsSecuritySupported && !PrivateConnectionManager.IsCurrent)
            {
                if (this.Connection != null && !this.Connection.IsChildLegacy)
                {
                    permissionsSettingsView = DataSourceManager.IsHub
                        ? new ConnectionPermissionsHubSettingsView(Engine, Connection, ConnectionEditMethod.Batch, false)
                        : new ConnectionPermissionsSettingsView(Engine, Connection, ConnectionEditMethod.Batch, false);
                    AddPageBoxed(permissionsSettingsView,
                        UIResources.lblPermissions,
                        (Gdk.Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.SecurityPermissions, ImagePaletteType.Base, ImageEffect.None, null));
                }
            }

            // Password management applies to session, credential, data entry or group types, but
            // playlist and sync types are excluded by the inner check.
            if (ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsCredentialType(Connection)
                                                                      || ConnectionDefinitionManager.IsDataEntryType(Connection) || ConnectionDefinitionManager.IsGroupType(Connection))
            {
                if (!ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsSyncType(Connection)) 
                {
                    AddPageBoxed(new ConnectionPasswordManagementSettingsView(Engine, Connection),
                        UIResources.gbPasswordManagement,
                        ImageResources.GetSvgSmallImage(SvgNames.PasswordManagement, ImagePaletteType.Base, ImageEffect.None, null).ToPixbuf());
                }
            }

            // Every type gets the security page except DocumentArchive, which gets it only when
            // the data source supports security.
            if (Connection.ConnectionType != ConnectionType.DocumentArchive || ConnectionManager.DataSource.IsSecuritySupported)
            {
                AddPageBoxed(new ConnectionSecuritySettingsView(Engine, Connection),
                    UIResources.lblSecuritySettings,
                    ImageResources.GetSvgSmallImage(SvgNames.SecuritySettings, ImagePaletteType.Base, ImageEffect.None, null).ToPixbuf());
            }

            // Session recording is offered for session types whose type and subtype support
            // recording, for group types and for DocumentArchive, and then only if the data source
            // supports recording.
            if ((ConnectionDefinitionManager.IsSessionType(Connection) &&
                 ConnectionTypeManager.SupportSessionRecording(Engine, Connection.ConnectionType, Connection.ConnectionSubType)) ||
                ConnectionDefinitionManager.IsGroupType(Connection) || Connection.ConnectionType == ConnectionType.DocumentArchive)
            {
                if (SessionRecordingManager.IsSupported(ConnectionManager.DataSource))
                {
                    AddPageBoxed(new ConnectionSessionRecordingSettingsView(Engine, Connection),
                        UIResources.gbSessionRecording,
                        ImageResources.GetSvgSmallImage(SvgNames.SessionRecording, ImagePaletteType.Base, ImageEffect.None, null).ToPixbuf());
                }
            }

            AddPage(new BatchEditConnectionAssetSettingsView(Engine, Connection),
                UIResources.lblAsset,
                ImageResources.GetSvgSmallImage(SvgNames.Asset, ImagePaletteType.Base, ImageEffect.None, null).ToPixbuf());

            // At most one logs page is added, because of the else-if, so the shared title lblLogs
            // stays unique in the Stack; types matching neither branch get no logs page.
            if (ConnectionDefinitionManager.IsDataEntryType(Connection) || ConnectionDefinitionManager.IsDocumentType(Connection))
            {
                AddPageBoxed(new ConnectionDataEntryLogSettingsView(Engine, Connection),
                    UIResources.lblLogs,
                    ImageResources.GetSvgSmallImage(SvgNames.Log, ImagePaletteType.Base, ImageEffect.None, null).ToPixbuf());
            }
            else if (ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsCredentialType(Connection) ||
                     ConnectionDefinitionManager.IsGroupType(Connection))
            {
                AddPageBoxed(new ConnectionSessionLogSettingsView(Engine, Connection),
                    UIResources.lblLogs,
                    ImageResources.GetSvgSmallImage(SvgNames.Log, ImagePaletteType.Base, ImageEffect.None, null).ToPixbuf());
            }

            AddPage(new BatchEditConnectionAdvancedSettingsView(Engine, Connection),
                UIResources.lblAdvanced,
                ImageResources.GetSvgSmallImage(SvgNames.Advanced, ImagePaletteType.Base, ImageEffect.None, null).ToPixbuf());
            // Selects the first row; OnSelectionChanged turns a selected row into the visible
            // Stack child of the same name.
            SelectFirstPage();

            // Sent only after every page exists, so dispatched option changes can reach all pages.
            OptionChangeManager.SignalDispatcherReady(this);
        }

        public Connection[] Connections { get; set; }

        /// <summary>
        /// Always the first edited entry, the same one used to build the pages.
        /// </summary>
        public Connection TouchConnection
        {
            get
            {
                return Connections[0];
            }
        }

        IConnectionEngine ITouchConnection.Engine
        {
            get
            {
                return Engine;
            }
        }

        /// <summary>
        /// Only unboxed BatchEditGeneralSettingsView children are checked, and only when their
        /// group is overridden and the data source has departments. A failing child shows its own
        /// message, and the loop still visits the remaining children before the result is returned.
        /// </summary>
        private bool ValidateValues()
        {
            bool valid = true;
            settingsStack.Children.ForEach(widget =>
            {
                if (widget is BatchEditGeneralSettingsView generalSettingsView
                    && generalSettingsView.OverrideGroup
                    && ConnectionManager.DataSource.Filters.HasDepartments)
                {
                    if (string.IsNullOrEmpty(generalSettingsView.CurrentGroup))
                    {
                        UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                        valid = false;
                        // This return leaves only the lambda for the current child, skipping its
                        // cross-department check; valid is already false.
                        return;
                    }

                    if (GroupConnectionTypeManager.IsCrossDepartment(generalSettingsView.CurrentGroup))
                    {
                        UIManager.ShowAccessDenied(new CanSaveResult(SaveMode.Edition, CanSaveResult.ValidationError
                            .CrossDepartment));
                        valid = false;
                    }
                }
            });

            return valid;
        }

        public bool IsReady { get; set; }

        protected Connection Connection
        {
            get
            {
                return Connections[0];
            }
        }

        protected IConnectionTypeDescriptor Descriptor
        {
            get
            {
                return ConnectionTypeManager.GetDescriptor(Engine, Connection);
            }
        }

        protected ConnectionEditMode ConnectionEditMode
        {
            get
            {
                return ConnectionEditMode.Batch;
            }
        }

        /// <summary>
        /// Forwards an option change to every other direct Stack child that implements
        /// IOptionChangeAware. A view wrapped in a SettingsBox is not itself a child, so it
        /// receives nothing here, and a wrapped sender matches no child.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            foreach (Widget child in settingsStack.Children)
            {
                if (child == sender)
                    continue;

                if (child is IOptionChangeAware optionChangeAware)
                    optionChangeAware.OptionChanged(optionName, option);
            }
        }

        /// <summary>
        /// result is set to true on failure. For each connection, boxed pages are written only when
        /// their Override button is checked, while unboxed pages are always written. Work done
        /// before a failure is not undone here. The dialog responds Ok and hides only when nothing
        /// failed, otherwise it stays open.
        /// </summary>
        private void Save()
        {
            bool result = false;

            foreach (Connection connection in this.Connections)
            {
                foreach (Widget child in settingsStack.Children)
                {
                    if (child is SettingsBox settingsBox)
                    {
                        if (settingsBox.View is IConnectionSettingPage settingsView && settingsBox.Button.Active)
                        {
                            if(!settingsView.SaveInConnection(connection))
                            {
                                result = true;
                                // break leaves only the page loop, so the outer loop moves on to
                                // the next connection, which can raise the same message again.
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (child is IConnectionSettingPage settingsView)
                        {
                            if (child is BaseGeneralSettingsView)
                            {
                                // The group check runs before the general page writes its values.
                                // It repeats for each connection with the same CurrentGroup and
                                // OldGroup.
                                if (child is BaseGeneralSettingsView generalSettingsView 
                                    && !CanSaveInGroup(generalSettingsView.CurrentGroup, generalSettingsView.OldGroup))
                                {
                                    result = true;
                                    break;
                                }
                            }
                            
                            if (!settingsView.SaveInConnection(connection))
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }
            
            if (!result)
            {
                Respond(ResponseType.Ok);
                Hide();
            }
        }

        /// <summary>
        /// The title is both the Stack child name and the row text, so titles must differ for each
        /// row to show its own page.
        /// </summary>
        private void AddPage(Widget view, string title, Gdk.Pixbuf image)
        {
            settingsStack.AddNamed(view, title);
            settingsStore.AppendValues(image, title);
        }

        private void AddPageBoxed(Widget view, string title, Gdk.Pixbuf image)
        {
            // The Stack child is the SettingsBox, not the view; Save reaches the view through
            // SettingsBox.View.
            settingsStack.AddNamed(new SettingsBox(view, title), title);
            settingsStore.AppendValues(image, title);
        }

        /// <summary>
        /// Checks whether the edited entries may move from oldGroup to group. For example, with no
        /// departments, moving from "X" to "Y" requires CanMove on every connection and then
        /// CanAddInGroup("Y"). An unchanged group passes, except that with departments an empty
        /// group is rejected even when it is unchanged.
        /// </summary>
        private bool CanSaveInGroup(string group, string oldGroup)
        {
            // ConnectionEditMode always returns Batch in this class, so this returns early only
            // when PrivateConnectionManager.IsCurrent is true.
            if ((ConnectionEditMode != ConnectionEditMode.Edition && ConnectionEditMode != ConnectionEditMode.Batch) || PrivateConnectionManager.IsCurrent)
            {
                return true;
            }

            // A semicolon in either value means a list of groups, which is checked entry by entry.
            if ((group != null && group.Contains(";")) || (oldGroup != null && oldGroup.Contains(";")))
            {
                return CanSaveInGroupWithShortcuts(group, oldGroup);
            }

            if (ConnectionManager.DataSource.Filters.HasDepartments)
            {
                if (string.IsNullOrEmpty(group))
                {
                    UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                    return false;
                }

                if (!HasGroupChanged(group, oldGroup))
                    return true;

                if (GroupConnectionTypeManager.IsCrossDepartment(group))
                {
                    UIManager.ShowAccessDenied(new CanSaveResult(SaveMode.Edition, CanSaveResult.ValidationError.CrossDepartment));
                    return false;
                }
            }

            SaveMode mode = SaveMode.Edition;
            if (!HasGroupChanged(group, oldGroup))
                return true;

            // HasGroupChanged is already known to be true at this point, so only the move rights
            // decide here.
            if (HasGroupChanged(group, oldGroup) && !Connections.All(c => Engine.Role.CanMove(c)))
            {
                UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                return false;
            }

            // An empty group means the root, which needs CanAddInRoot instead of a per-group
            // check.
            if (string.IsNullOrEmpty(group))
            {
                if (!Engine.Role.CanAddInRoot)
                {
                    UIManager.ShowAccessDenied(new CanSaveResult(mode, CanSaveResult.ValidationError.Undefined));
                    return false;
                }

                return true;
            }


            CanSaveResult result = Engine.Security.CanAddInGroup(group);
            if (result.Result)
                return true;

            UIManager.ShowAccessDenied(result);
            return false;
        }

        /// <summary>
        /// Compares the two semicolon-separated lists. Groups that are removed need CanEditInGroup,
        /// groups that are added go through the full add checks, and groups present in both are not
        /// checked. For example, going from "X;Y" to "Y;Z" checks edit rights on X and add and edit
        /// rights on Z.
        /// </summary>
        private bool CanSaveInGroupWithShortcuts(string groups, string oldGroup)
        {
            if ((ConnectionEditMode != ConnectionEditMode.Edition && ConnectionEditMode != ConnectionEditMode.Batch) || PrivateConnectionManager.IsCurrent)
            {
                return true;
            }

            // This is a whole-string comparison, so "X;Y" becoming "Y;X" counts as changed, but
            // both loops then find every entry present and the method returns true.
            if (!HasGroupChanged(groups, oldGroup))
                return true;
            // StringSplitOptions.None keeps empty entries, so "X;" yields "X" and "", and an added
            // empty entry goes through the root checks.
            string[] groupsArray = groups.Split(new[] { ";" }, StringSplitOptions.None);
            string[] oldGroupsArray = oldGroup.Split(new[] { ";" }, StringSplitOptions.None);

            foreach (var group in oldGroupsArray)
            {
                if (!groupsArray.Contains(group))
                {
                    var result = Engine.Security.CanEditInGroup(group);
                    if (!result.Result)
                    {
                        UIManager.ShowAccessDenied(result);
                        return false;
                    }
                }
            }

            foreach (var group in groupsArray)
            {
                if (!oldGroupsArray.Contains(group))
                {
                    if (ConnectionManager.DataSource.Filters.HasDepartments)
                    {
                        if (string.IsNullOrEmpty(group))
                        {
                            UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                            return false;
                        }

                        if (GroupConnectionTypeManager.IsCrossDepartment(group))
                        {
                            UIManager.ShowAccessDenied(new CanSaveResult(SaveMode.Edition, CanSaveResult.ValidationError
                                .CrossDepartment));
                            return false;
                        }
                    }

                    SaveMode mode = SaveMode.Edition;
                    // Move rights are checked once per added group, against every entry.
                    if (!Connections.All(c => Engine.Role.CanMove(c)))
                    {
                        UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                        return false;
                    }

                    if (string.IsNullOrEmpty(group))
                    {
                        if (!Engine.Role.CanAddInRoot)
                        {
                            UIManager.ShowAccessDenied(new CanSaveResult(mode, CanSaveResult.ValidationError.Undefined));
                            return false;
                        }
                    }
                    else
                    {
                        CanSaveResult result = Engine.Security.CanAddInGroup(group);
                        if (!result.Result)
                        {
                            UIManager.ShowAccessDenied(result);
                            return false;
                        }

                        result = Engine.Security.CanEditInGroup(group);
                        if (!result.Result)
                        {
                            UIManager.ShowAccessDenied(result);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        protected void RemoveViewFromStack(Widget view)
        {
            if (view != null)
            {
                settingsStack.Remove(view);
            }
        }

        private void ClearStore()
        {
            settingsStore.Clear();
        }

        private string GetSettingPage()
        {
            // When no row is selected, an empty string is returned instead of a title.
            if (tvSettings.Selection.GetSelected(out ITreeModel treeModel, out TreeIter treeIter))
                return (string)treeModel.GetValue(treeIter, COLUMN_SETTING_CATEGORY_NAME);

            return String.Empty;
        }

        private bool HasGroupChanged(string group, string oldGroup)
        {
            // This is an ordinal comparison, so null and "" count as different groups.
            return group != oldGroup;
        }

        private void SelectFirstPage()
        {
            if (settingsStore.GetIterFirst(out TreeIter treeIter))
                tvSettings.Selection.SelectIter(treeIter);
        }

        private void OnSave(object sender, EventArgs args)
        {
            // Validation runs first, and its messages stop the save before any connection is
            // written.
            if (!ValidateValues())
                return;

            Save();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            settingsStack.SetVisibleChildFull(GetSettingPage(), StackTransitionType.None);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            // Hides without calling Respond and without writing any page.
            this.Hide();
        }

        /// <summary>
        /// Stacks an Override check button above a page view. The view is disabled until the button
        /// is checked, and Save reads Button.Active to decide whether the page is written.
        /// </summary>
        private class SettingsBox : Box
        {
            public SettingsBox(Widget view, string name) : base(Orientation.Vertical, 5)
            {
                Name = name;
                View = view;
                Visible = true;
                Button = new CheckButton(UIResources.lblOverride) { Visible = true, Halign = Align.Start };
                Button.Toggled += (object sender, EventArgs _) =>
                {
                    if (sender is CheckButton button)
                    {
                        view.Sensitive = button.Active;
                    }
                };

                // Matches the button's initial unchecked state, because Toggled is not raised
                // during construction.
                view.Sensitive = false;

                Add(Button);
                Add(view);
            }

            internal Widget View { get; }
            internal CheckButton Button { get; }
        }
    }
}
