/*
 * Returns a sorted copy of a password list, by one chosen column or, otherwise, by item priority,
 * name and user.
 */
using Daldevel.RemoteDesktopManager;
using RemoteDesktopManager.Business;
using RestSharp;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordListHelper
    {
        public static PasswordListItem[] SortPasswordListItems(PasswordListItem[] items, PasswordListSortPriority sortPriority)
        {
            // A null list comes back as null instead of throwing.
            if (items == null)
                return null;

            // Column cases sort ascending and stably, so equal keys keep input order.
            switch (sortPriority)
            {
                case PasswordListSortPriority.Name:
                    return items.OrderBy(x => x.Name).ToArray();
                case PasswordListSortPriority.UserName:
                    return items.OrderBy(x => x.User).ToArray();
                case PasswordListSortPriority.Description:
                    return items.OrderBy(x => x.Description).ToArray();
                case PasswordListSortPriority.ExpirationDate:
                    return items.OrderBy(x => x.ExpirationDateTime).ToArray();
                case PasswordListSortPriority.Host:
                    return items.OrderBy(x => x.Host).ToArray();
            }

            // Any unmatched sort value lands here: highest SortPriority first, ties by Name, then
            // User.
            return items.OrderByDescending(x => x.SortPriority).ThenBy(x => x.Name).ThenBy(x=>x.User).ToArray();
        }
    }
}
