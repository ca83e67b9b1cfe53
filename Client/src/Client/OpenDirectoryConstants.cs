using System;
using Foundation;
using ObjCRuntime;

namespace Client
{
	/// <summary>
	/// OpenDirectory's exported string constants that ODNode's callers pass, read from the framework.
	/// </summary>
	public static class OpenDirectoryConstants
	{
		private static readonly IntPtr framework = Dlfcn.dlopen("/System/Library/Frameworks/OpenDirectory.framework/OpenDirectory", 0);

		public static NSString kODRecordTypeUsers => Dlfcn.GetStringConstant(framework, "kODRecordTypeUsers");
	}
}
