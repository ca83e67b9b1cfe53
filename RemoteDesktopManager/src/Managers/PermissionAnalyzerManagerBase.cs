using Daldevel.RemoteDesktopManager.Business;
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Base of the permission analyzer: what the program supplies to it (the rights it supports, their default
    /// values, an entry's inherited folders, the stored form of users and roles, and how an entry's name is shown).
    /// </summary>
    public abstract class PermissionAnalyzerManagerBase
    {
        protected PermissionAnalyzerManagerBase(Func<Connection, string> applyVariableOnName)
        {
            ApplyVariableOnName = applyVariableOnName;
        }

        /// <summary>
        /// An entry's name as shown, its variables applied.
        /// </summary>
        protected Func<Connection, string> ApplyVariableOnName { get; }

        public abstract bool GetDefaultValue(SecurityRoleRight right);

        public abstract Connection[] GetInheritedGroups(Connection connection, bool includeParent);

        public abstract string[] MapUsersAndRoles(string[] roles);

        public abstract SecurityRoleRight[] RightsSupported();
    }
}
