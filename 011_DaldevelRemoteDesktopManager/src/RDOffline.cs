using System;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// None is 0 and means no pending offline change.
	/// </summary>
	public enum OfflineAction
	{
		None,
		Add,
		Edit,
		Delete
	}

	/// <summary>
	/// Explicit values. Default is 0, and OpenMCDFv2 is 3.
	/// </summary>
	public enum OfflineEngineType
	{
		Default = 0,
		SQLite = 1,
		OpenMCDF = 2,
		OpenMCDFv2 = 3
	}

	/// <summary>
	/// Bit values: Cache 1, ReadOnly 3 (Cache plus bit 2), ReadWrite 7 (adds bit 4). Each mode
	/// includes the bits of the one before it.
	/// </summary>
	[Flags]
	public enum OfflineMode
	{
		Disabled = 0,
		Cache = 1,
		ReadOnly = Cache | 2,
		ReadWrite = 7,
	}

	/// <summary>
	/// Default is 0. Enhanced is 1.
	/// </summary>
	public enum OfflineSecurity
	{
		Default,
		Enhanced
	}
}
