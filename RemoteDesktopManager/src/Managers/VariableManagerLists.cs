using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The variables a variable picker lists beside the entry variables: the global ones with their current value,
    /// and the parent entry's with what they stand for.
    /// </summary>
    public static class VariableManagerLists
    {
        extension(VariableManager)
        {
            /// <summary>The variables every value may hold ($CURRENT_USER$), each with its current value.</summary>
            public static Dictionary<string, string> GetDefaultVariables() => new Dictionary<string, string>(StringComparer.Ordinal)
            {
                [VariableManager.CurrentUserVariable] = Environment.UserName,
            };

            /// <summary>The variables that name the entry's parent ($PARENT_HOST$: the parent's host).</summary>
            public static Dictionary<string, string> GetParentVariables() => new Dictionary<string, string>(StringComparer.Ordinal)
            {
                [VariableManager.HostParentVariable] = UIResources.lblParent + " " + UIResources.lblHost,
            };

            /// <summary>The variables a linked entry's values read from the entry that uses it, its owner (ResolveLinkedOwnerVariables).</summary>
            public static Dictionary<string, string> GetLinkedOwnerVariables() => new Dictionary<string, string>(StringComparer.Ordinal)
            {
                [VariableManager.HostVariable] = UIResources.lblOwner + " " + UIResources.lblHost,
                [VariableManager.NameVariable] = UIResources.lblOwner + " " + UIResources.lblName,
                [VariableManager.GroupVariable] = UIResources.lblOwner + " " + UIResources.lblGroup,
            };

            /// <summary>Whether the engine's vault (the private vault's) holds variables of its own in its root.</summary>
            public static bool HasPrivateVaultVariables(ConnectionEngine engine) => engine is not null && engine.HasRootConnection && engine.RootConnection.Root.Variables?.Length > 0;
        }
    }
}
