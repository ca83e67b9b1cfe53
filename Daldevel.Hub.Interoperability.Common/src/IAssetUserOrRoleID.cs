/*
 * Settable pair of a Guid ID and a display name.
 */
using System;

namespace Daldevel.Hub.Interoperability.Common
{
    public interface IAssetUserOrRoleID
    {
        string DisplayName { get; set; }
        Guid ID { get; set; }
    }
}
