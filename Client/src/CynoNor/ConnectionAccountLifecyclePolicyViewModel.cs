// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the account lifecycle policy
// editor of a PAM entry, written from its hosts (the macOS section and the GTK tab): it loads the entry's policy and
// writes it back.
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Server.Managers.Pam.Enums;

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels
{
    /// <summary>The policy an entry follows: the default one, or the custom policy of an id.</summary>
    public class ConnectionAccountLifecyclePolicyViewModel
    {
        public ConnectionAccountLifecyclePolicyViewModel()
        {
        }

        public ConnectionAccountLifecyclePolicyViewModel(ConnectionEngine engine)
        {
            Engine = engine;
        }

        public ConnectionEngine Engine { get; private set; }

        public bool IsNew { get; private set; }

        public AccountLifecyclePolicyMode PolicyMode { get; set; }

        public string PolicyID { get; set; } = string.Empty;

        public void LoadConnectionInControls(ConnectionEngine engine, Connection connection, bool isNew)
        {
            Engine = engine;
            IsNew = isNew;
            var policy = connection.GetPamAccountLifecyclePolicy();
            PolicyMode = policy.PolicyMode;
            PolicyID = policy.PolicyID ?? string.Empty;
        }

        public void SaveConnectionFromControls(Connection connection)
        {
            var policy = connection.GetPamAccountLifecyclePolicy();
            policy.PolicyMode = PolicyMode;
            policy.PolicyID = PolicyID;
        }
    }
}
