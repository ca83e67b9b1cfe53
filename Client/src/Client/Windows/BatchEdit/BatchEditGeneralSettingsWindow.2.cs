/*
 * Builds a modal dialog that applies one set of settings to several connections at once, using the
 * first connection to choose and fill the pages. Each page goes both into a stack and into a list
 * store, and choosing a row in the tree view shows the stack child with the same title. Most pages
 * are wrapped in a SettingsBox whose Override check button enables the page and marks it for
 * saving. On save, group rules are checked first, then each page writes into every connection in
 * turn, and the dialog answers Ok only if nothing failed. While the dialog exists it is registered
 * as a dispatcher, so an option change on one page is passed on to the other pages.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.Interfaces;
using Client.Views.BatchEditViews;
using Client.Views.Connections;
using Client.Views.Connections.EventsSettings;
using Engine = Daldevel.RemoteDesktopManager.Business.Engine;


namespace Client.Windows.BatchEdit
{
    public class BatchEditGeneralSettingsWindow : BaseModalDialog, IOptionChangeDispatcher
    {
        /// <summary>
        /// Index of the title column in settingsStore; rows are appended as (image, title), so
        /// column 1 holds the title that names the matching stack child.
        /// </summary>
        const int COLUMN_SETTING_CATEGORY_NAME = 1;

        [Gtk.Builder.Object]
        private readonly Gtk.ListStore settingsStore;
        [Gtk.Builder.Object]
        private readonly Gtk.SearchEntry txtSearch;
        [Gtk.Builder.Object]
        private readonly Gtk.Stack settingsStack;
        [Gtk.Builder.Object]
        private readonly Gtk.TreeView tvSettings;

        /// <summary>
        /// Kept because it is built conditionally (hub or non-hub variant) and only added when the
        /// data source supports security.
        /// </summary>
        private readonly BaseConnectionSettingsView permissionsSettingsView;
        private readonly Gtk.Widget customizedView;

        private bool disableTypeChange;

        /// <summary>
        /// Registration comes before the empty check, so even an empty dialog is unregistered on
        /// destroy; with null or no connections it returns with no pages and never signals that it
        /// is ready.
        /// </summary>
        public BatchEditGeneralSettingsWindow(Connection[] connections) : base()
        {
            OptionChangeManager.RegisterDispatcher(this);
            Destroyed += ((object sender, EventArgs args) => OptionChangeManager.UnregisterDispatcher(this));

            if (ArrayUtils.IsNullOrEmpty(connections)) return;

            Connections = connections;

            // The first connection's group path is passed as is, including an empty string for the
            // top level.
            AddPage(new BatchEditGeneralSettingsView(Connection, Connection.Group), UIResources.lblGeneral, ImageResources.GetSvgSmallImage(SvgNames.General, ImagePaletteType.Settings).ToPixbuf());
            AddPage(new BatchEditConnectionMoreInformationSettingsView(Connection), UIResources.lblDescription, ImageResources.GetSvgSmallImage(SvgNames.Description, ImagePaletteType.Settings).ToPixbuf());
            AddPageBoxed(new ConnectionUserInterfaceSettingsView(Connection), UIResources.lblUserInterface, ImageResources.GetSvgSmallImage(SvgNames.UserInterface, ImagePaletteType.Settings).ToPixbuf());
            AddPageBoxed(new ConnectionCustomFieldsSettingsView(Connection), UIResources.gbCustomFields, ImageResources.GetSvgSmallImage(SvgNames.CustomField, ImagePaletteType.Settings).ToPixbuf());
            AddPageBoxed(new ConnectionVPNSettingsView(Connection), UIResources.gbVPNTunnelGateway, ImageResources.GetSvgSmallImage(SvgNames.VPN, ImagePaletteType.Settings).ToPixbuf());
            AddPageBoxed(new ConnectionEventsSettingsView(Connection), UIResources.lblEvents, ImageResources.GetSvgSmallImage(SvgNames.Events, ImagePaletteType.Settings).ToPixbuf());
            AddPageBoxed(new ConnectionOTPSettingsView(Connection), StaticResources.OTP, ImageResources.GetSvgSmallImage(SvgNames.OTP, ImagePaletteType.Settings).ToPixbuf());

            // The null-conditional comparison means a null first connection also leaves out the
            // permissions page; it is also skipped for private data sources.
            if (ConnectionManager.DataSource.IsSecuritySupported && !PrivateConnectionManager.IsCurrent && Connection?.IsChildLegacy == false)
            {
                permissionsSettingsView = DataSourceManager.IsHub
                    ? new ConnectionPermissionsHubSettingsView(Connection, ConnectionEditMethod.Multiple)
                    : (BaseConnectionSettingsView)new ConnectionPermissionsSettingsView(Connection, ConnectionEditMethod.Multiple);

                // Like the other pages, this image is passed through ToPixbuf.
                AddPageBoxed(permissionsSettingsView, UIResources.lblPermissions, ImageResources.GetSvgSmallImage(SvgNames.SecurityPermissions, ImagePaletteType.Settings).ToPixbuf());
            }

            // Password management is offered for session, credential, data entry and group
            // entries, except playlists and sync entries.
            if (ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsCredentialType(Connection) ||
                ConnectionDefinitionManager.IsDataEntryType(Connection) || ConnectionDefinitionManager.IsGroupType(Connection))
            {
                if (!ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsSyncType(Connection))
                {
                    AddPageBoxed(new ConnectionPasswordManagementSettingsView(Connection), UIResources.gbPasswordManagement, ImageResources.GetSvgSmallImage(SvgNames.PasswordManagement, ImagePaletteType.Settings).ToPixbuf());
                }
            }

            // Only Chat entries lose the security page, and only when the data source has no
            // security support.
            if (Connection.ConnectionType != ConnectionType.Chat || ConnectionManager.DataSource.IsSecuritySupported)
            {
                AddPageBoxed(new ConnectionSecuritySettingsView(Connection), UIResources.lblSecuritySettings, ImageResources.GetSvgSmallImage(SvgNames.SecuritySettings, ImagePaletteType.Settings).ToPixbuf());
            }

            if ((ConnectionDefinitionManager.IsSessionType(Connection) && ConnectionTypeManager.SupportSessionRecording(Connection.ConnectionType, Connection.ConnectionSubType)) ||
                (ConnectionDefinitionManager.IsGroupType(Connection) || Connection.ConnectionType == ConnectionType.Chat))
            {
                if (SessionRecordingManager.IsSupported(ConnectionManager.DataSource))
                {
                    AddPageBoxed(new ConnectionSessionRecordingSettingsView(Connection), UIResources.gbSessionRecording, ImageResources.GetSvgSmallImage(SvgNames.SessionRecording, ImagePaletteType.Settings).ToPixbuf());
                }
            }

            AddPage(new BatchEditConnectionAssetSettingsView(Connection), UIResources.lblAsset, ImageResources.GetSvgSmallImage(SvgNames.Asset, ImagePaletteType.Settings).ToPixbuf());

            // At most one Logs page is added; data entry and document types are tested first and
            // get the data entry log view.
            if (ConnectionDefinitionManager.IsDataEntryType(Connection) || ConnectionDefinitionManager.IsDocumentType(Connection))
            {
                AddPageBoxed(new ConnectionDataEntryLogSettingsView(Connection), UIResources.lblLogs, ImageResources.GetSvgSmallImage(SvgNames.Log, ImagePaletteType.Settings).ToPixbuf());
            }
            else if (ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsCredentialType(Connection) || ConnectionDefinitionManager.IsGroupType(Connection))
            {
                AddPageBoxed(new ConnectionSessionLogSettingsView(Connection), UIResources.lblLogs, ImageResources.GetSvgSmallImage(SvgNames.Log, ImagePaletteType.Settings).ToPixbuf());
            }

            AddPage(new BatchEditConnectionAdvancedSettingsView(Connection), UIResources.lblAdvanced, ImageResources.GetSvgSmallImage(SvgNames.Advanced, ImagePaletteType.Settings).ToPixbuf());

            // Does nothing if the store is empty.
            SelectFirstPage();

            OptionChangeManager.SignalDispatcherReady(this);
        }

        public Connection[] Connections { get; set; }

        /// <summary>
        /// Checks each general page that overrides the group while departments are on. The return
        /// inside the lambda only ends the check for that one widget, so an empty group reports the
        /// root error and skips the cross-department check for it, and later widgets are still
        /// checked.
        /// </summary>
        private bool ValidateValues()
        {
            bool result = true;
            settingsStack.Children.ForEach(widget =>
            {
                if (widget is BatchEditGeneralSettingsView view)
                {
                    if (view.OverrideGroup && ConnectionManager.DataSource.Filters.HasDepartments)
                    {
                        if (string.IsNullOrEmpty(view.CurrentGroup))
                        {
                            UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                            result = false;
                            return;
                        }

                        if (GroupConnectionTypeManager.IsCrossDepartment(view.CurrentGroup))
                        {
                            UIManager.ShowAccessDenied(new CanSaveResult(SaveMode.Move, CanSaveResult.ValidationError.CrossDepartment));
                            result = false;
                        }
                    }
                }
            });
            return result;
        }

        public bool IsReady { get; set; }

        /// <summary>
        /// All pages are built from and bound to this first entry; the others only receive values
        /// in Save.
        /// </summary>
        protected Connection Connection
        {
            get => Connections[0];
        }

        protected IConnectionTypeDescriptor Descriptor
        {
            get => ConnectionTypeManager.GetDescriptor(Connection);
        }

        /// <summary>
        /// Fixed to Multiple, so the edit-mode guards in CanSaveInGroup and
        /// CanSaveInGroupWithShortcuts pass only for a private data source.
        /// </summary>
        protected ConnectionEditMode ConnectionEditMode
        {
            get => ConnectionEditMode.Multiple;
        }

        /// <summary>
        /// Forwards a change to every page but the sender. Boxed pages sit in the stack as their
        /// SettingsBox, which does not implement IOptionChangeAware, so only pages added through
        /// AddPage can take the change here.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            foreach (Gtk.Widget widget in settingsStack.Children)
            {
                if (widget == sender)
                    continue;

                if (widget is IOptionChangeAware aware)
                {
                    aware.OptionChanged(optionName, option);
                }
            }
        }

        /// <summary>
        /// Pages are saved in stack order for each connection. A boxed page is written only when
        /// its Override box is checked; unboxed pages are always written.
        /// </summary>
        private void Save()
        {
            var notSaved = false;

            foreach (var connection in Connections)
            {
                foreach (var widget in settingsStack.Children)
                {
                    if (widget is SettingsBox settingsBox)
                    {
                        if (settingsBox.View is IConnectionSettingPage settingPage)
                        {
                            if (settingsBox.Button.Active && !settingPage.SaveInConnection(connection))
                            {
                                notSaved = true;
                                // This break leaves only the loop over pages; the outer loop goes
                                // on to the next connection, but notSaved stays true so the dialog
                                // does not close.
                                break;
                            }
                        }
                    }
                    else if (widget is IConnectionSettingPage settingPage)
                    {
                        // The group check runs once per connection, yet CanSaveInGroup checks all
                        // connections each time, so with three entries the same rights are asked
                        // three times.
                        if (widget is BaseGeneralSettingsView genView)
                        {
                            // ConnectionEditMode is always Multiple here, so CanSaveInGroup
                            // checks the folder rights and the move rights of every entry.
                            if (!this.CanSaveInGroup(genView.CurrentGroup, genView.OldGroup))
                            {
                                notSaved = true;
                                break;
                            }
                        }
                        if (!settingPage.SaveInConnection(connection))
                        {
                            notSaved = true;
                            break;
                        }
                    }
                }
            }

            // On any failure the dialog stays open with the error already shown by the failing
            // check or page.
            if(!notSaved)
            {
                this.Respond(Gtk.ResponseType.Ok);
                this.Hide();
            }
        }

        /// <summary>
        /// The same title names the stack child and fills the store row, which is how
        /// GetSettingPage finds the page to show.
        /// </summary>
        private void AddPage(Gtk.Widget view, string title, Gdk.Pixbuf image)
        {
            settingsStack.AddNamed(view, title);
            settingsStore.AppendValues(image, title);
        }

        /// <summary>
        /// Same as AddPage, but the stack holds the wrapper, so Save reads the override state from
        /// SettingsBox.Button.
        /// </summary>
        private void AddPageBoxed(Gtk.Widget view, string title, Gdk.Pixbuf image)
        {
            settingsStack.AddNamed(new SettingsBox(view, title), title);
            settingsStore.AppendValues(image, title);
        }


        /// <summary>
        /// A group value holding ';' lists several groups and is handed to the shortcut check.
        /// Otherwise: with departments, the root is refused and a changed cross-department group is
        /// refused; an unchanged group passes; a move needs CanMove on every entry, then root needs
        /// CanAddInRoot and any other group needs CanAddInGroup.
        /// </summary>
        private bool CanSaveInGroup(string group, string oldGroup)
        {
            if ((this.ConnectionEditMode != ConnectionEditMode.Single && this.ConnectionEditMode != ConnectionEditMode.Multiple) || PrivateConnectionManager.IsCurrent) return true;

            if((group?.Contains(";") ?? false) || (oldGroup?.Contains(";") ?? false))
            {
                return this.CanSaveInGroupWithShortcuts(group,oldGroup);
            }

            if (ConnectionManager.DataSource.Filters.HasDepartments)
            {
                if (string.IsNullOrEmpty(group))
                {
                    UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                    return false;
                }

                if (!this.HasGroupChanged(group, oldGroup))
                    return true;

                if (GroupConnectionTypeManager.IsCrossDepartment(group))
                {
                    UIManager.ShowAccessDenied(new CanSaveResult(SaveMode.Move, CanSaveResult.ValidationError.CrossDepartment));
                    return false;
                }
            }

            var saveMode = SaveMode.Move;

            if (!this.HasGroupChanged(group, oldGroup))
                return true;

            if (this.HasGroupChanged(group, oldGroup) && !Connections.All(c => Engine.Role.CanMove(c)))
            {
                UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                return false;
            }

            if (string.IsNullOrEmpty(group))
            {
                if (!RootConnectionManager.CanAddInRoot)
                {
                    UIManager.ShowAccessDenied(new CanSaveResult(saveMode, CanSaveResult.ValidationError.RootCannotContainsConnection));
                    return false;
                }
            }
            else
            {
                var result = Engine.Security.CanAddInGroup(group);
                if (!result.Result)
                {
                    UIManager.ShowAccessDenied(result);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares the old and new lists: each removed group needs edit rights, and each added
        /// group gets the department, move, add and edit checks. Example: old "A;B", new "B;C"
        /// checks CanEditInGroup("A"), then runs the checks for "C"; "B" is skipped. An empty
        /// segment, as in "A;", is treated as the root.
        /// </summary>
        private bool CanSaveInGroupWithShortcuts(string groups, string oldGroup)
        {
            if ((this.ConnectionEditMode != ConnectionEditMode.Single && this.ConnectionEditMode != ConnectionEditMode.Multiple) || PrivateConnectionManager.IsCurrent)
                return true;

            // Reordering alone, such as "A;B" to "B;A", counts as a change but adds or removes
            // nothing, so both loops pass and it returns true.
            if (!this.HasGroupChanged(groups, oldGroup))
                return true;

            var currentGroups = groups.Split(";");
            var previousGroups = oldGroup.Split(";");

            foreach (var previousGroup in previousGroups)
            {
                if (!currentGroups.Contains(previousGroup))
                {
                    var result = Engine.Security.CanEditInGroup(previousGroup);
                    if (!result.Result)
                    {
                        UIManager.ShowAccessDenied(result);
                        return false;
                    }
                }
            }

            foreach (var group in currentGroups)
            {
                if (!previousGroups.Contains(group))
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
                            UIManager.ShowAccessDenied(new CanSaveResult(SaveMode.Move, CanSaveResult.ValidationError.CrossDepartment));
                            return false;
                        }
                    }

                    var saveMode = SaveMode.Move;

                    // Unlike CanSaveInGroup, the move right is asked of each entry's own engine
                    // via EngineCurrencyManager.EngineOrDefault.
                    if (!Connections.All(c => EngineCurrencyManager.EngineOrDefault(c).Role.CanMove(c)))
                    {
                        UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                        return false;
                    }

                    if (string.IsNullOrEmpty(group))
                    {
                        if (!RootConnectionManager.CanAddInRoot)
                        {
                            UIManager.ShowAccessDenied(new CanSaveResult(saveMode, CanSaveResult.ValidationError.RootCannotContainsConnection));
                            return false;
                        }
                    }
                    else
                    {
                        var result = Engine.Security.CanAddInGroup(group);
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

        /// <summary>
        /// Only the stack child is removed; its row in settingsStore stays, so the list can still
        /// name a missing page.
        /// </summary>
        protected void RemoveViewFromStack(Gtk.Widget view)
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

        /// <summary>
        /// Returns the title of the selected row, or an empty string when no row is selected.
        /// </summary>
        private string GetSettingPage()
        {
            if (tvSettings.Selection.GetSelected(out var model, out var iter))
            {
                return (string)model.GetValue(iter, COLUMN_SETTING_CATEGORY_NAME);
            }

            return string.Empty;
        }

        /// <summary>
        /// Plain ordinal comparison, so null and an empty string count as different groups.
        /// </summary>
        private bool HasGroupChanged(string group, string oldGroup)
        {
            return group!=oldGroup;
        }

        private void SelectFirstPage()
        {
            if (settingsStore.GetIterFirst(out var iter))
            {
                tvSettings.Selection.SelectIter(iter);
            }
        }

        /// <summary>
        /// Validation runs before any page writes to a connection, so a rejected group leaves all
        /// entries untouched.
        /// </summary>
        private void OnSave(object sender, EventArgs args)
        {
            if (!this.ValidateValues())
                return;

            this.Save();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // Shows the stack child whose name equals the selected title, without animation.
            settingsStack.SetVisibleChildFull(GetSettingPage(), Gtk.StackTransitionType.None);
        }

        /// <summary>
        /// Hides without answering Ok, so callers see no Ok response and no page is saved.
        /// </summary>
        private void OnCancel(object sender, EventArgs args)
        {
            this.Hide();
        }

        /// <summary>
        /// Vertical box with the Override check button above the wrapped view; the view starts
        /// insensitive and follows the button's state, and Save reads Button.Active to decide
        /// whether to write the page.
        /// </summary>
        private class SettingsBox : Gtk.Box
        {
            public SettingsBox(Gtk.Widget view, string name) : base(Gtk.Orientation.Vertical, 5)
            {
                Name = name;
                View = view;
                Visible = true;

                Button = new Gtk.CheckButton(UIResources.lblOverride)
                {
                    Visible = true,
                    Halign = Gtk.Align.Start
                };

                Button.Toggled += ((object sender, EventArgs _) =>
                {
                    if (sender is Gtk.CheckButton check)
                    {
                        view.Sensitive = check.Active;
                    }
                });

                view.Sensitive = false;

                base.Add(Button);
                base.Add(View);
            }

            internal Gtk.Widget View { get; }

            internal Gtk.CheckButton Button { get; }
        }
    }
}
