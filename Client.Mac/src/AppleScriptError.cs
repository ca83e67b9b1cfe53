using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The error dictionary NSAppleScript hands back when a script fails, read by its standard keys.
	/// </summary>
	public class AppleScriptError
	{
		public AppleScriptError(NSDictionary errorInfo)
		{
			Message = Read(errorInfo, "NSAppleScriptErrorMessage") ?? string.Empty;
			BriefMessage = Read(errorInfo, "NSAppleScriptErrorBriefMessage") ?? Message;
		}

		/// <summary>The full description of the failure (empty when the dictionary holds none).</summary>
		public string Message { get; }

		/// <summary>The short description, or the full one when the script gave no short one.</summary>
		public string BriefMessage { get; }

		private static string Read(NSDictionary errorInfo, string key)
		{
			var value = errorInfo?.ObjectForKey(new NSString(key));
			return value?.ToString();
		}
	}
}
