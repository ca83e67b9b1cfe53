/*
 * Abstract base for per-type VPN editor views: each subclass names its VPNApplication and fills
 * its controls in LoadInControls. The virtual members default to an empty subtype, a
 * SetControlStates and RefreshVPNList that do nothing, and a save check that always passes.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Presenters.Connections.Settings.VPN;
using System;
using System.Runtime.CompilerServices;

namespace Client.Views.Connections.VPNSettings
{
    public abstract class BaseVPNSettingsView : BaseConnectionSettingsView
    {
        public abstract void LoadInControls(Connection connection);

        /// <summary>
        /// Because of [CallerFilePath], a subclass constructor that leaves out path passes the path
        /// of its own source file on to the base view.
        /// </summary>
        protected BaseVPNSettingsView(Connection connection, ConnectionEditMode connectionEditMode, [CallerFilePath] string path = null) : base(connection, connectionEditMode, path)
        {
        }

        #region IBaseVPNSettingsView

        public abstract VPNApplication Application { get; }

        public virtual string ApplicationSubType { get { return string.Empty; } }

        public Guid CurrentConnectionID { get; set; }

        public virtual bool IsEmbeddedMode { get; set; }

        public bool IsPrivate { get; set; }

        public virtual bool UseCredentialRepository { get; set; }

        public virtual bool CanSaveConnectionFromControls()
        {
            return true;
        }

        public virtual void SetControlStates()
        {
        }

        public virtual void RefreshVPNList()
        {
        }

        #endregion IBaseVPNSettingsView
    }
}
