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
        }
    }
}
