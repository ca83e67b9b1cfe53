using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The fixed vault (repository) IDs: the default vault, the global vault that data sources
    /// don't store in their Repository table, and the "none" vault that stands for no vault.
    /// </summary>
    public static class RepositoryConsts
    {
        public static readonly Guid DefaultRepositoryID = Guid.Empty;

        public static readonly string DefaultRepositoryIDString = DefaultRepositoryID.ToString();

        public static readonly Guid GlobalRepositoryID = new Guid("00000000-0000-0000-0000-000000000001");

        public static readonly Guid NoneRepositoryID = new Guid("00000000-0000-0000-0000-000000000002");

        public static bool IsGlobalRepositoryID(string repositoryID)
        {
            return Guid.TryParse(repositoryID, out var id) && id == GlobalRepositoryID;
        }

        public static bool IsNoneRepositoryID(string repositoryID)
        {
            return Guid.TryParse(repositoryID, out var id) && id == NoneRepositoryID;
        }

        public static bool IsNoneRepositoryID(Guid? repositoryID)
        {
            return repositoryID == NoneRepositoryID;
        }
    }
}
