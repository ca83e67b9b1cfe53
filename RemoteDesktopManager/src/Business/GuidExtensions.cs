using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class GuidExtensions
    {
        /// <summary>
        /// Guid.Empty as a string, used as the salt when no other one is given.
        /// </summary>
        public const string EmptyGuidString = "00000000-0000-0000-0000-000000000000";

        public static bool IsNoneRepositoryID(this Guid repositoryID)
        {
            return RepositoryConsts.IsNoneRepositoryID(repositoryID);
        }
    }
}
