/*
 * Abstract base for connection override pages. A subclass fills its controls from an override in
 * LoadConnectionInControls and writes them back in SaveConnectionFromControls, returning false to
 * signal failure.
 */
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.Overrides
{
    public abstract class BaseConnectionOverrideView : BaseView, IConnectionOverrideSettingPage
    {
        #region Properties

        public Connection Connection { get; set; }

        public BaseConnectionOverride ConnectionOverride { get; set; }

        public ConnectionOverrideMode OverrideMode { get; set; }

        public bool ShowPamCredentials { get; set; }

        #endregion

        #region Public Methods

        public abstract bool LoadConnectionInControls(BaseConnectionOverride connectionToSave);

        public abstract bool SaveConnectionFromControls(BaseConnectionOverride connectionOverride);

        /// <summary>
        /// Writes the controls into the ConnectionOverride property, so that property must be set
        /// before calling this; the subclass's result is returned unchanged.
        /// </summary>
        public bool Save()
        {
            return SaveConnectionFromControls(ConnectionOverride);
        }

        #endregion
    }
}
