/*
 * Offline enums: the action on an item, the storage engine, the offline mode and offline security.
 * OfflineMode has the most structure: a few base values and many aliases of them.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
	public enum OfflineAction
	{
		None,
		Add,
		Edit,
		Delete,
		Disabled,
		RecoverDeleted,
		New,
		Modified,
		Removed,
		Deleted,
		Unset,
		IgnoreOffline,
		Remove,
		Update,
		NotSet,
		Auto,
	}

	public enum OfflineEngineType
	{
		Default = 0,
		SQLite = 1,
		OpenMCDF = 2,
		OpenMCDFv2 = 3,
		None,
		CloudMemory,
		Mcdf,
		RdpCore11,
		LiteDB,
		UseSystemCache,
		Vault,
		Redis,
	}

	/// <summary>
	/// Cache is 1, ReadOnly adds 2 for 3, and ReadWrite is 7, so mode.HasFlag(Cache) is true for
	/// all three.
	/// </summary>
	[Flags]
	public enum OfflineMode
	{
		Disabled = 0,
		Cache = 1,
		ReadOnly = Cache | 2,
		ReadWrite = 7,
		Default = Disabled,
		None = Disabled,
		No = Disabled,
		Disable = Disabled,
		NotDefined = Disabled,
		Unspecified = Disabled,
		Online = Disabled,
		OnlineOnly = Disabled,
		AlwaysOnline = Disabled,
		Live = Disabled,
		AllowOffline = Cache,
		AllowOfflineMode = Cache,
		Limited = Cache,
		Normal = Cache,
		Meta = Cache,
		ReadCacheConnections = 512,
		Auto = Cache,
		Hybrid = Cache,
		FallbackToOnline = Cache,
		ValueOnly = Cache,
		OfflineCache = Cache,
		AutoTransition = Cache,
		NoOffline = Disabled,
		OfflineMode = ReadOnly,
		SharedVaultView = ReadOnly,
		OfflineEdit = ReadWrite,
		Full = ReadWrite,
		FullAccess = ReadWrite,
		/// <summary>
		/// ~0 is -1 with every bit set, so HasFlag of any member is true for All.
		/// </summary>
		All = ~0,
		Enable = ReadWrite,
		Yes = ReadWrite,
		Always = ReadWrite,
		AlwaysOffline = ReadWrite,
		FullVaultOffline = ReadWrite,
		SharedVaultEdit = ReadWrite,
		SyncAllowHash = Cache,
		SyncNoCreateHash = Cache,
		EmptyDataSource = Cache,
		/// <summary>
		/// These single bits lie outside 7, so they can be ORed onto a mode: ReadWrite | UsePolicy
		/// is 263.
		/// </summary>
		BlockAllCredentialsAccess = 32,
		BlockConnectionModifications = 64,
		Modified = 128,
		UsePolicy = 256,
		Enabled = Enable,
		AllowUserToChange = ReadWrite,
		AutoDetect = Auto,
		Forced = AlwaysOffline,
		Nothing = Disabled,
		Deny = Disabled,
		HighLevel = Cache,
		FollowGlobal = UsePolicy,
		FillRequestServer = 1024,
	}

	public enum OfflineSecurity
	{
		Default,
		Enhanced,
		/// <summary>
		/// Compatible shares 1 with Enhanced, so the two cannot be told apart once stored.
		/// </summary>
		Compatible = 1,
		Secure = 2,
		None = 4,
		Password = 8,
		Classic = 16,
		EnhancedSecurity = 32,
		DefaultSecurity = 64,
		EnchancedSecurity = 128,
		Normal = 256,
	}
}
