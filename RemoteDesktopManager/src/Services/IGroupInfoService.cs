/*
 * Group-info contract extending IService: builds a DataTable, deletes by ID, checks duplicate
 * names through a security manager, and lists group infos overall or per user ID.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IGroupInfoService : IService
	{
		System.Data.DataTable CreateGroupInfoDataTable();

		bool DeleteGroupInfo(Guid groupInfoID);

		bool DuplicateExists(string name, Guid existingID, Daldevel.RemoteDesktopManager.Managers.ISecurityManager manager);

		Business.Entities.GroupInfoEntity[] GetAllGroupInfos();

		Business.Entities.GroupInfoEntity[] GetGroupInfos(Guid userInfoID);
	}
}
