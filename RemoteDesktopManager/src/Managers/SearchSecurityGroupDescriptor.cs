/*
 * Filters connections by security group in a search. The connection's group names are compared
 * with the searched value by exact, case-sensitive equality. It also supplies the sorted list of
 * every group name as choices.
 */
using Daldevel.RemoteDesktopManager.Business;
using System.Linq;
using static System.StringSplitOptions;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class SearchSecurityGroupDescriptor : SearchTextDescriptor
    {
        public SearchSecurityGroupDescriptor()
        {
            SearchItemType = SearchItemType.SecurityGroup;
        }

        public override bool IsIncluded(SearchItemData data, Connection connection)
        {
            if (data == null || connection == null) { return false; }

            // With IncludeInherited, all group names are joined with ";". Otherwise only the
            // connection's own group name is looked up, and it is still split below. For example,
            // "Admins;Users" with the value "Users" matches.
            var securityGroupName = data.IncludeInherited ? SecurityManager.GetSecurityGroupNames(connection, ";") :
                SecurityManager.GetSecurityGroupName(connection.SecurityGroup, GroupInfoManager.GetAllGroupInfos());
            var value = data.Value;

            if (string.IsNullOrEmpty(securityGroupName))
            {
                return false;
            }

            foreach (var group in securityGroupName.Split(';', None))
            {
                if (group == value)
                {
                    return true;
                }
            }
            return false;
        }

        protected string[] GetComboBoxContent()
        {
            var groups = GroupInfoManager.GetAllGroupInfos();
            // A null or empty group list gives an empty array rather than null.
            if (groups == null || groups.Length < 1) { return new string[] { }; }

            // Names are sorted with the default string comparer.
            return groups.Select(g => g.Name).OrderBy(g => g).ToArray();
        }
    }
}
