using System;
using Foundation;
using ObjCRuntime;

namespace Client
{
	/// <summary>
	/// Foundation's string constants that the bindings don't expose, looked up by name in the
	/// Foundation framework on first use. Foundation gives these constants their own name as value,
	/// so the name stands in where the lookup finds nothing.
	/// </summary>
	public static class FoundationConstants
	{
		private static readonly Lazy<NSString> appleScriptErrorMessage = new(() => GetConstant("NSAppleScriptErrorMessage"));
		private static readonly Lazy<NSString> connectionDidDieNotification = new(() => GetConstant("NSConnectionDidDieNotification"));

		public static NSString NSAppleScriptErrorMessage => appleScriptErrorMessage.Value;

		public static NSString NSConnectionDidDieNotification => connectionDidDieNotification.Value;

		private static NSString GetConstant(string constantName, string libraryPath = "/System/Library/Frameworks/Foundation.framework/Foundation")
		{
			var libraryHandle = Dlfcn.dlopen(libraryPath, 0);
			var result = Dlfcn.GetStringConstant(libraryHandle, constantName);
			Dlfcn.dlclose(libraryHandle);

			return result ?? new NSString(constantName);
		}
	}
}
