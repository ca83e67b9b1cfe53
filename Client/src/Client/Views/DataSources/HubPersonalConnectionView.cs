/*
 * Edits a personal hub data source, which may be either a HubPersonalConnectionDataSource or a
 * HubConnectionDataSource. IsLegacy tells the two apart and picks both the reported DataSourceType
 * and the section image. The constructor inserts a backup tab, translates the form and can lock
 * it. Off development computers it drops the last notebook page before loading values. Save and
 * LoadDataSource map name, username and server to each type's own fields (Server or HubHost) and
 * pass the same data source to the backup view.
 */
using System;
using Client.Helpers;
using Client.Resources;
using Daldevel.Cloud;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using GLib;
using Gtk;

namespace Client.Views.DataSources
{
    public class HubPersonalConnectionView : BgalvoTecSourceView
    {

        [Builder.Object] private readonly Image imgGeneral;
        [Builder.Object] private readonly Image imgAdvanced;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly LinkButton lnkCreateAccount;
        [Builder.Object] private readonly Entry txtServer;
        [Builder.Object] private readonly Notebook notebook;

        /// <summary>
        /// Child view inserted as a notebook page; it is loaded from and saved into the same data
        /// source as this view.
        /// </summary>
        private readonly BackupDataSourceView backupDataSourceView;

        
        public HubPersonalConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly) : base(dataSource, GetRelativePath())
        {
            if (ConnectionDataSource == null) return;

            backupDataSourceView = new BackupDataSourceView();
            // Inserted at index 1, directly after the first page of the builder notebook.
            notebook.InsertPage(backupDataSourceView, new Label(UIResources.lblBackup), 1);
                 
            BuilderHelper.Translate(this);

            if (isReadOnly)
            {
                BuilderHelper.SetReadOnly(this);
            }

            // we check if the dev version is on and we hide the legacy connection type
            if (!SystemService.IsDevelopmentComputer)
            {
                // Removes whichever page is last at this point, which is counted after the backup
                // page was inserted.
                notebook.RemovePage(notebook.NPages -1);
            }
            
            lnkCreateAccount.Uri = "https://login.example/op/register";
            // Both section images share one pixbuf, chosen from the data source type at
            // construction.
            imgGeneral.Pixbuf = imgAdvanced.Pixbuf = (Pixbuf)(IsLegacy ? ImageResources.GetSvgLargeImage(SvgNames.HubPersonalDeprecated) :
                    ImageResources.GetSvgLargeImage(SvgNames.HubPersonal));

            LoadDataSource(dataSource);
        }


        /// <summary>
        /// A HubConnectionDataSource, or any type other than the legacy one, reports
        /// HubPersonalKeyRing.
        /// </summary>
        public override DataSourceType DataSourceType => IsLegacy ? DataSourceType.HubPersonalConnection : DataSourceType.HubPersonalKeyRing ;

        private bool IsLegacy => ConnectionDataSource is HubPersonalConnectionDataSource;

        public override void Save()
        {
            base.Save();

            // The form's single server entry maps to Server on the legacy type and to HubHost on a
            // hub connection.
            switch (ConnectionDataSource)
            {
                case HubPersonalConnectionDataSource dataSource:
                    dataSource.Name = txtName.Text;
                    dataSource.UserName = txtUsername.Text;
                    dataSource.Server = txtServer.Text;
                    // The |= keeps an already set dirty flag; a false result never clears it.
                    dataSource.IsOfflineCacheDirty |= IsOfflineCacheDirty(dataSource);
                    break;
                case HubConnectionDataSource dataSource:
                    dataSource.Name = txtName.Text;
                    dataSource.UserName = txtUsername.Text;
                    dataSource.HubHost = txtServer.Text;
                    dataSource.IsOfflineCacheDirty |= IsOfflineCacheDirty(dataSource);
                    break;
                default:
                    // Other types return before the backup view saves, so nothing is written for
                    // them.
                    return;
            }

            backupDataSourceView.SaveDataSource(ConnectionDataSource);
        }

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
        
        private void LoadDataSource(BaseConnectionDataSource connectionDataSource)
        {
            // The property is assigned first, so the backup view below reads this same object.
            ConnectionDataSource = connectionDataSource;

            if (connectionDataSource is HubPersonalConnectionDataSource dataSource)
            {
                txtName.Text = dataSource.Name;
                txtUsername.Text = dataSource.UserName;
                txtServer.Text = dataSource.Server;
            }
            else
            {
                if (connectionDataSource is HubConnectionDataSource hubConnectionDataSource)
                {
                    txtName.Text = hubConnectionDataSource.Name;
                    txtUsername.Text = hubConnectionDataSource.UserName;
                    txtServer.Text = hubConnectionDataSource.HubHost;
                }
                else
                {
                    // Other types only get an empty name; the username and server keep whatever
                    // the form held.
                    txtName.Text = string.Empty;
                }
            }

            // Runs for every data source type, including unrecognized ones.
            backupDataSourceView.LoadDataSource(ConnectionDataSource);

            SetControlStates();
        }

        private void SetControlStates()
        {
            // The server can be edited only on a development computer.
            txtServer.Sensitive = SystemService.IsDevelopmentComputer;
        }

        private void OnCreateAccount(object sender, ActivateLinkArgs args)
        {
            ActionManager.CreateRDMOAccount();
        }
    }
}
