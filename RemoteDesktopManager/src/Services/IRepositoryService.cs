/*
 * Declares an IService that manages RepositoryEntity records: listing, saving, deleting, emptiness
 * checks and name-uniqueness checks. It also exposes the current repository id as a string and
 * fixed global and none ids as Guids.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRepositoryService : IService
    {
        string DefaultRepositoryIDString { get; }
        Guid GlobalRepositoryID { get; }
        bool IsSupported { get; }
        Guid NoneRepositoryID { get; }
        string RepositoryID { get; }
        /// <summary>
        /// newRepositoryID is nullable, so a delete can be requested with no target repository
        /// given.
        /// </summary>
        bool DeleteRepository(Guid repositoryID, Guid? newRepositoryID);
        RepositoryEntity[] GetAllRepositories();
        bool IsRepositoryEmpty(Guid repositoryID);
        /// <summary>
        /// The check runs against the passed ISecurityManager, with repositoryId naming the
        /// repository being edited.
        /// </summary>
        bool RepositoryNameExists(string name, string repositoryId, ISecurityManager manager);
        SaveDataRowResult SaveRepository(RepositoryEntity repository);
    }
}
