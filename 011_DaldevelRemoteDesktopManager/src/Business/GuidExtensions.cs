using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class GuidExtensions
    {
        /// <summary>
        /// Guid.Empty as a string, used as the salt when no other one is given.
        /// </summary>
        public static readonly string EmptyGuidString = Guid.Empty.ToString();

        public static bool IsNoneRepositoryID(this Guid repositoryID)
        {
            return RepositoryConsts.IsNoneRepositoryID(repositoryID);
        }
    }
}
