/*
 * Abstract base for pages that edit one connection override: it keeps the connection, the override
 * object being edited and the override mode, and subclasses move values between that override and
 * their widgets. Save passes the stored ConnectionOverride to the subclass's
 * SaveConnectionFromControls and returns its result.
 */
using Client.Interfaces;
using Client.ResourceInterface;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.Overrides
{
    public abstract class BaseConnectionOverrideView : CustomContainer, IConnectionOverrideSettingPage
    {
        public Connection Connection { get; set; }
        /// <summary>
        /// Recomputed from Connection on every read, so assigning a different Connection also
        /// changes the engine returned here.
        /// </summary>
        public ConnectionEngine Engine => EngineCurrencyManager.EngineOrDefault(this.Connection);
        public BaseConnectionOverride ConnectionOverride { get; set; }
        public ConnectionOverrideMode OverrideMode { get; set; }
        public bool ShowPamCredentials { get; set; }

        /// <summary>
        /// The caller's source path picks the page's layout (CustomContainer).
        /// </summary>
        protected BaseConnectionOverrideView(Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode, [System.Runtime.CompilerServices.CallerFilePath] string path = null)
            : base(path)
        {
            this.Connection = connection;
            this.ConnectionOverride = connectionOverride;
            this.OverrideMode = overrideMode;
        }

        public abstract bool LoadConnectionInControls(BaseConnectionOverride connectionToSave);
        public abstract bool SaveConnectionFromControls(BaseConnectionOverride connectionOverride);

        public bool Save()
        {
            // Writes into the override given at construction, or the one assigned later through
            // ConnectionOverride, and not into a copy.
            return this.SaveConnectionFromControls(this.ConnectionOverride);
        }
    }
}
