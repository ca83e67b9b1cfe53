// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the bases of its entry and
// option editors, with the members that the native hosts (the *AvaloniaViewController and *AvaloniaView classes)
// call. What each editor reads and writes is its own: those members are abstract here.
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.CynoNor
{
    /// <summary>An editor a connection settings page hosts: it loads and saves the entry through the page's controls.</summary>
    public interface IConnectionSettings
    {
        void LoadConnectionInControls(ConnectionEngine engine, Connection connection);

        bool CanSaveFromControls();

        bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType);

        void NotifyCredentialRepositoryModeChanged(bool useCredentialRepository);
    }
}

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels
{
    /// <summary>An editor of one entry: it works on an engine and holds the entry it loaded.</summary>
    public abstract class BaseEntrySettingsViewModel : IEngine
    {
        public ConnectionEngine Engine { get; private set; }

        /// <summary>The entry being edited.</summary>
        public Connection Connection { get; protected set; }

        public ConnectionEditMode ConnectionEditMode { get; set; }

        /// <summary>The password template that applies to the entry; the host hands it in.</summary>
        public Func<PasswordComplexity> GetPasswordComplexity { get; set; }

        public void ClearEngine(bool doOnEngineChanged = true)
        {
            Engine = null;
            if (doOnEngineChanged)
            {
                OnEngineChanged();
            }
        }

        public void LoadEngine(ConnectionEngine engine)
        {
            Engine = engine;
            OnEngineChanged();
        }

        protected virtual void OnEngineChanged()
        {
        }
    }

    public abstract class BaseConnectionSettingsViewModel : BaseEntrySettingsViewModel
    {
        public abstract void LoadConnection(ConnectionEngine engine, Connection connection);

        public abstract bool CanSave();

        public abstract bool SaveConnection(Connection connection, ConnectionType connectionType, string connectionSubType);

        public abstract void NotifyHostRepositoryModeChanged(bool useHostRepository);
    }

    public abstract class BaseGroupConnectionSettingsViewModel : BaseEntrySettingsViewModel
    {
        public IConnectionTypeDescriptor<GroupConnectionType> ConnectionTypeDescriptor { get; protected set; }

        public bool UseCredentialRepository { get; set; }

        public abstract void LoadConnectionInControls(ConnectionEngine engine, Connection connection);

        public abstract bool SaveConnectionFromControls(Connection connection, GroupConnectionType groupType, string connectionSubType);

        /// <summary>Enables or disables the editor's controls after a change of the host's modes.</summary>
        public abstract void SetControlStates();
    }

    public abstract class BaseDocumentTypeConnectionSettingsViewModel : BaseEntrySettingsViewModel
    {
        public IConnectionTypeDescriptor<DocumentConnectionType> ConnectionTypeDescriptor { get; protected set; }

        public abstract void LoadConnectionInControls(ConnectionEngine engine, Connection connection);

        public abstract bool CanSave();

        public abstract bool SaveConnectionFromControls(Connection connection, DocumentConnectionType documentType, string connectionSubType);
    }

    public abstract class BaseSessionToolSettingsViewModel : BaseEntrySettingsViewModel
    {
        /// <summary>The name a new entry of this tool gets.</summary>
        public abstract string DefaultName { get; }

        public abstract void LoadConnection(ConnectionEngine engine, Connection connection);

        public abstract bool SaveConnection(Connection connection, SessionToolConnectionType toolType, string connectionSubType);
    }

    public abstract class BgalvoTecEntrySettingsViewModel : BaseEntrySettingsViewModel
    {
        public bool IsViewMode { get; set; }

        public abstract void LoadConnection(ConnectionEngine engine, Connection connection);

        public abstract bool SaveConnection(Connection connection, DataEntryConnectionTypeInfo connectionTypeInfo);
    }

    public abstract class BaseCredentialResolverSettingsViewModel : BaseEntrySettingsViewModel
    {
        public abstract void LoadConnection(ConnectionEngine engine, Connection connection, MyAccountSettingsCredentialMode mode);

        public abstract bool SaveConnection(Connection connection, CredentialResolverConnectionType credentialType, string connectionSubType);
    }

    public abstract class BasePamAccountSettingsViewModel : BaseEntrySettingsViewModel
    {
        public abstract void LoadConnection(ConnectionEngine engine, Connection connection, ConnectionEditMode editMode, bool isNew);

        public abstract bool SaveConnection(Connection connection, PamConnectionType pamType, string connectionSubType);
    }

    public abstract class BasePamProviderSettingsViewModel : BaseEntrySettingsViewModel
    {
        public abstract void LoadConnection(ConnectionEngine engine, Connection connection, ConnectionEditMode editMode, bool isNew);

        public abstract bool SaveConnection(Connection connection, PamConnectionType pamType, string connectionSubType);
    }

    public abstract class BaseSyncConnectionSettingsViewModel : BaseEntrySettingsViewModel
    {
        public abstract void LoadConnectionInControls(ConnectionEngine engine, Connection connection);

        public abstract bool CanSave();

        public abstract bool SaveConnectionFromControls(Connection connection, SyncConnectionType syncType, string connectionSubType);
    }

    /// <summary>A panel of an entry's settings (advanced, events, log, ...) that edits part of the entry.</summary>
    public abstract class BaseConnectionPanelViewModel : BaseEntrySettingsViewModel
    {
        public void LoadConnection(ConnectionEngine engine, Connection connection)
        {
            LoadConnection(engine, connection, ConnectionEditMethod.Edit);
        }

        public abstract void LoadConnection(ConnectionEngine engine, Connection connection, ConnectionEditMethod editMethod);

        public abstract bool CanSave(Connection connection);

        public abstract bool SaveConnection(Connection connection);
    }

    /// <summary>A page of the options.</summary>
    public abstract class BaseOptionPanelViewModel : IEngine
    {
        public ConnectionEngine Engine { get; private set; }

        public void ClearEngine(bool doOnEngineChanged = true)
        {
            Engine = null;
        }

        public void LoadEngine(ConnectionEngine engine)
        {
            Engine = engine;
        }

        public abstract void LoadOptions(IOption options);

        public abstract string GetTitle();

        public abstract void SaveOptions(IOption options);
    }
}
