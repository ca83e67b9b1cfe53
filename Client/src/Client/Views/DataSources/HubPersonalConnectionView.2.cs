/*
 * Edits a personal hub data source, which may be either a HubPersonalConnectionDataSource or a
 * HubConnectionDataSource; the concrete type picks the icon and the reported DataSourceType. The
 * constructor builds the form, inserts a backup tab, fills the fields and hands the source to that
 * tab. Save writes the fields back to whichever of the two types is present, then lets the backup
 * tab save its part. The server field maps to Server on the first type and to HubHost on the
 * second.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.HubPersonal;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using UI = Gtk.Builder.ObjectAttribute;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.DataSources
{
    public class HubPersonalConnectionView : BgalvoTecSourceView
    {
        #region Widgets

        [UI] private readonly Image imgGeneral = null;
        [UI] private readonly Image imgAdvanced = null;
        [UI] private readonly Entry txtName = null;
        [UI] private readonly Entry txtUsername = null;
        [UI] private readonly LinkButton lnkCreateAccount = null;
        [UI] private readonly Entry txtServer = null;
        [UI] private readonly Notebook notebook = null;

        /// <summary>
        /// Created only when a data source is given; Save and LoadDataSource both depend on it.
        /// </summary>
        private readonly BackupDataSourceView backupDataSourceView;

        #endregion

        #region Constructors

        public HubPersonalConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly) :
            this(dataSource, isReadOnly, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Returns right after Autoconnect on a null source, so the backup tab, translation, icons
        /// and loading are all skipped.
        /// </summary>
        private HubPersonalConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly, Builder builder) :
            base(builder.GetRawOwnedObject(nameof(HubPersonalConnectionView)))
        {
            builder.Autoconnect(this);

            ConnectionDataSource = dataSource;

            if (ConnectionDataSource == null)
                return;

            backupDataSourceView = new BackupDataSourceView();
            // The backup tab goes in at index 1, right after the first page.
            notebook.InsertPage(backupDataSourceView, new Label(UIResources.lblBackup), 1);

            BuilderHelper.Translate(this);

            if (isReadOnly)
            {
                BuilderHelper.SetReadOnly(this);
            }

            // Off a development computer the last notebook page is removed. This runs after the
            // backup tab is inserted, so the dropped page is whichever ends up last.
            if (!SystemService.IsDevelopmentComputer)
            {
                notebook.RemovePage(notebook.NPages - 1);
            }

            lnkCreateAccount.Uri = "https://login.accounts.example/op/register";

            // Both images share one pixbuf: the deprecated icon for
            // HubPersonalConnectionDataSource and the regular one otherwise.
            this.imgAdvanced.Pixbuf = this.imgGeneral.Pixbuf = IsLegacy ?
                (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.HubPersonalDeprecated, ImagePaletteType.Light) :
                (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.HubPersonal, ImagePaletteType.Light);

            LoadDataSource(ConnectionDataSource);
        }

        #endregion

        #region Properties

        /// <summary>
        /// A HubPersonalConnectionDataSource reports HubPersonal; anything else, including a
        /// HubConnectionDataSource, reports HubPersonalV2.
        /// </summary>
        public override DataSourceType DataSourceType => IsLegacy ? DataSourceType.HubPersonal : DataSourceType.HubPersonalV2;

        private bool IsLegacy => ConnectionDataSource is HubPersonalConnectionDataSource;

        #endregion

        #region Methods

        /// <summary>
        /// Any type other than the two handled returns after the base save, which skips the backup
        /// tab's save.
        /// </summary>
        public override void Save()
        {
            base.Save();

            switch (ConnectionDataSource)
            {
                case HubPersonalConnectionDataSource asHubDataSource:
                    asHubDataSource.Name = txtName.Text;
                    asHubDataSource.UserName = txtUsername.Text;
                    asHubDataSource.Server = txtServer.Text;

                    // This OR only keeps or raises the dirty flag and never clears it.
                    asHubDataSource.IsOfflineCacheDirty |= asHubDataSource.IsOfflineCacheDirty || IsOfflineCacheDirty(asHubDataSource);
                    break;
                case HubConnectionDataSource asHubDataSource:
                    asHubDataSource.Name = txtName.Text;
                    asHubDataSource.UserName = txtUsername.Text;
                    // On this type the server field is stored as HubHost.
                    asHubDataSource.HubHost = txtServer.Text;

                    asHubDataSource.IsOfflineCacheDirty |= asHubDataSource.IsOfflineCacheDirty || IsOfflineCacheDirty(asHubDataSource);
                    break;
                default:
                    return;
            }

            backupDataSourceView.SaveDataSource(ConnectionDataSource);
        }

        /// <summary>
        /// The user name is checked before the name, so when both are empty only the user-name
        /// error shows. The server field is not checked.
        /// </summary>
        public override bool ValidateDataSource()
        {
            if (string.IsNullOrWhiteSpace(txtUsername.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheDataSourceNameIsRequired);
                return false;
            }

            return true;
        }

        private bool IsOfflineCacheDirty(HubPersonalConnectionDataSource dataSource)
        {
            return false;
        }

        private bool IsOfflineCacheDirty(HubConnectionDataSource dataSource)
        {
            return false;
        }

        /// <summary>
        /// The default case clears only the name. The backup tab still loads the source, and the
        /// control states are still applied.
        /// </summary>
        private void LoadDataSource(BaseConnectionDataSource connectionDataSource)
        {
            switch (connectionDataSource)
            {
                case HubPersonalConnectionDataSource dataSource:
                    txtName.Text = dataSource.Name;
                    txtUsername.Text = dataSource.UserName;
                    txtServer.Text = dataSource.Server;
                    break;
                case HubConnectionDataSource dataSource:
                    txtName.Text = dataSource.Name;
                    txtUsername.Text = dataSource.UserName;
                    txtServer.Text = dataSource.HubHost;
                    break;
                default:
                    txtName.Text = string.Empty;
                    break;
            }

            backupDataSourceView.LoadDataSource(connectionDataSource, false);
            SetControlStates();
        }

        private void SetControlStates()
        {
            // The server can be changed only on a development computer.
            this.txtServer.Sensitive = SystemService.IsDevelopmentComputer;
        }

        /// <summary>
        /// Link handler wired by Autoconnect; it starts account creation through ActionManager.
        /// </summary>
        private void OnCreateAccount(object sender, ActivateLinkArgs args)
        {
            ActionManager.CreateRDMOAccount();
        }
        #endregion
    }
}
