using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The folder-path forms the Linux front end's ActionManager writes: an entry's folders joined
    /// back into its Group value, and a folder's parent path.
    /// </summary>
    static partial class GroupConnectionManager
    {
        /// <summary>
        /// Joins folder paths into one Group value, separated by ';' as GetMultiGroups splits them.
        /// </summary>
        internal static string ToGroup(IEnumerable<string> groups) => groups == null ? string.Empty : string.Join(";", groups);

        /// <summary>
        /// The path without its last level: "A\B\C" gives "A\B", "A" gives "".
        /// </summary>
        internal static string TrimLastGroup(string group) => GroupConnectionTypeManager.GetParentGroup(group);
    }
}
