/*
 * Profiler categories as bit flags on a 64-bit base, so several can be combined with | and tested
 * with HasFlag; NORMAL, VERBOSE, TRACE and DEBUG are aliases that share their mixed-case member's
 * value.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Each distinct value is a single power of two, so Debug | SQL gives 3 and keeps both bits.
	/// </summary>
	[Flags]
	public enum ProfilerLevel : long
	{
		Debug = 1,
		SQL = 2,
		Web = 4,
		RemoteTools = 8,
		Remote = 16,
		Other = 32,
		Controls = 64,
		Level2 = 128,
		Level1 = 256,
		Normal = 512,
		ReadActionOnly = 1024,
		NORMAL = Normal,
		/// <summary>
		/// VERBOSE refers to Verbose on the next line; C# allows this forward reference, and both
		/// hold 8192.
		/// </summary>
		VERBOSE = Verbose,
		Verbose = 8192,
		LoadConnections = 16384,
		Basic = 32768,
		ExtraVerbose = 65536,
		Trace = 131072,
		DatabaseLoading = 262144,
		OpenSession = 524288,
		WARNING = 1048576,
		DatasourceGet = 2097152,
		Datasource = 4194304,
		RepositoryContent = 8388608,
		LowLevel = 16777216,
		User = 33554432,
		Narration = 67108864,
		SecurityFiltering = 134217728,
		Load = 268435456,
		CacheDebug = 536870912,
		OfflineMode = 1073741824,
		/// <summary>
		/// From Caching (2^31) upward the values exceed the int range, which is why the base type
		/// is long.
		/// </summary>
		Caching = 2147483648,
		Policy = 4294967296,
		Development = 8589934592,
		Critical = 17179869184,
		Full = 34359738368,
		Advanced = 68719476736,
		Offline = 137438953472,
		Documentation = 274877906944,
		OfflineSync = 549755813888,
		AutoGenericCredentialLoading = 1099511627776,
		ConsoleAndFile = 2199023255552,
		Info = 4398046511104,
		Detailed = 8796093022208,
		APP = 17592186044416,
		TRACE = Trace,
		Profiler = 70368744177664,
		Startup = 140737488355328,
		O2 = 281474976710656,
		MethodDuration = 562949953421312,
		Additional = 1125899906842624,
		SIMPLE = 2251799813685248,
		DEBUG = Debug,
		RemoteClientProfiler = 9007199254740992,
		MESSAGE_INFORMATION = 18014398509481984,
	}
}
