using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A row of a list that can be selected by its ID.
    /// </summary>
    public interface ISelectRow
    {
        /// <summary>
        /// True when the row has this ID.
        /// </summary>
        bool Select(Guid? id);
    }
}
