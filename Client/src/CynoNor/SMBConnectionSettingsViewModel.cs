// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the editor of an SMB entry's
// share, which its page (SMBConnectionSettingsView) hosts. Written from the page and the entry's SMB settings: the
// server, and the user and password unless the entry takes its credentials from a credential entry.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels
{
    public class SMBConnectionSettingsViewModel : IConnectionSettings, INotifyPropertyChanged
    {
        private string host = string.Empty;
        private string userName = string.Empty;
        private string password = string.Empty;
        private bool isCredentialEditable = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Host
        {
            get => host;
            set => Set(ref host, value);
        }

        public string UserName
        {
            get => userName;
            set => Set(ref userName, value);
        }

        public string Password
        {
            get => password;
            set => Set(ref password, value);
        }

        /// <summary>False while the entry takes its credentials from a credential entry.</summary>
        public bool IsCredentialEditable
        {
            get => isCredentialEditable;
            private set => Set(ref isCredentialEditable, value);
        }

        public void LoadConnectionInControls(ConnectionEngine engine, Connection connection)
        {
            Host = connection.SMB.Host;
            UserName = connection.SMB.UserName;
            Password = connection.SMB.Password;
        }

        public bool CanSaveFromControls() => true;

        public bool SaveConnectionFromControls(Connection connection, ConnectionType connectionType, string connectionSubType)
        {
            connection.SMB.Host = Host ?? string.Empty;
            connection.SMB.UserName = UserName ?? string.Empty;
            connection.SMB.Password = Password ?? string.Empty;
            return true;
        }

        public void NotifyCredentialRepositoryModeChanged(bool useCredentialRepository)
        {
            IsCredentialEditable = !useCredentialRepository;
        }

        private void Set(ref string field, string value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void Set(ref bool field, bool value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
