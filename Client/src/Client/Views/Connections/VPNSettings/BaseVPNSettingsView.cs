/*
 * Common base for the per-type VPN panels: each subclass names its VPNApplication and implements
 * LoadInControls for a given connection. The optional hooks do nothing by default,
 * CanSaveConnectionFromControls answers true and ApplicationSubType is empty. The two constructors
 * differ only in whether a ConnectionEngine is passed to the base view.
 */
using System;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.VPNSettings
{
    public abstract class BaseVPNSettingsView : BaseConnectionSettingsView
    {
        public abstract VPNApplication Application { get; }

        public abstract void LoadInControls(Connection connection);

        /// <summary>
        /// When no path is given, [CallerFilePath] fills it at compile time with the calling
        /// subclass's source file, and the value is passed on unchanged.
        /// </summary>
        protected BaseVPNSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, [CallerFilePath] string path = null) : base(engine, connection, connectionEditMode, path)
        {
        }

        protected BaseVPNSettingsView(Connection connection, ConnectionEditMode connectionEditMode, [CallerFilePath] string path = null) : base(connection, connectionEditMode, path)
        {
        }

        public virtual String ApplicationSubType => String.Empty;
        public Guid CurrentConnectionID { get; set; }
        public virtual bool IsEmbeddedMode { get; set; }
        public bool IsPrivate { get; set; }
        public virtual bool UseCredentialRepository { get; set; }

        public virtual bool CanSaveConnectionFromControls()
        {
            return true;
        }

        public virtual void SetControlStates() { }

        public virtual void RefreshVPNList() { }
    }
}
