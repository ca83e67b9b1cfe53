using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The "none" repository's ID beside RepositoryManager's default and global ones (the repository service asks for it).
    /// </summary>
    internal static class RepositoryManagerNone
    {
        extension(RepositoryManager)
        {
            public static Guid NoneRepositoryID => RepositoryConsts.NoneRepositoryID;
        }
    }
}
