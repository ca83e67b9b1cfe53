using System;
using Daldevel.SpiceworksManagement.Business;

namespace Daldevel.SpiceworksManagement
{
	/// <summary>
	/// Signs in to a Spiceworks server and reports what its web client could not handle.
	/// </summary>
	public static class SpiceworksManager
	{
		/// <summary>
		/// Raised with the XML of a reply that could not be read.
		/// </summary>
		public static event EventHandler<ApiEventArgs> OnApiError;

		/// <summary>
		/// Raised with each exception the web client catches instead of throwing.
		/// </summary>
		public static event EventHandler<LogEventArgs> OnLogSilent;

		public static void ApiError(string xml)
		{
			OnApiError?.Invoke(null, new ApiEventArgs(xml));
		}

		/// <summary>
		/// The groups a device belongs to are the words of its auto tag, lower-cased; a device with
		/// no auto tag belongs to none.
		/// </summary>
		public static string[] GetDeviceGroups(SpiceworksDevice device)
		{
			return (device.AutoTag ?? string.Empty).ToLower().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Signs in at once; the result tells whether the server accepted the account.
		/// </summary>
		public static SpiceworksLoginResult Login(string host, string username, string password)
		{
			return new SpiceworksLoginResult(new SpiceworksWebClient(host, username, password));
		}

		internal static void LogSilent(Exception exception)
		{
			OnLogSilent?.Invoke(null, new LogEventArgs(exception));
		}

		public class ApiEventArgs : EventArgs
		{
			public ApiEventArgs(string xml)
			{
				Xml = xml;
			}

			public string Xml { get; }
		}

		public class LogEventArgs : EventArgs
		{
			public LogEventArgs(Exception exception)
			{
				Exception = exception;
			}

			public Exception Exception { get; }
		}
	}
}
