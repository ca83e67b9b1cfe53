/*
 * Launches an installed Wayk application through the macOS "open" command for a Wayk connection.
 * WaykClient is looked up first, with WaykNow as the fallback. On success it returns a Wayk
 * ConnectionResult; if no app is found or an exception occurs, it returns null.
 */
using System;
using System.Diagnostics;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
	[ConnectorForConnectionTypeDescriptor(typeof(WaykConnectionTypeDescriptor), false)]
	public class WaykConnector : BaseConnector
    {
		private const string waykClientApp = "WaykClient";
		private const string waykNowApp = "WaykNow";

		public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
			try
			{
				string executableFilename = "WaykClient";
                var path = InstallationPathService.GetFullPathForApplication(executableFilename);

				// An empty lookup for WaykClient falls back to WaykNow, and the matching name is
				// kept so the parameters target the app that was found.
				if (string.IsNullOrEmpty(path))
				{
					executableFilename = "WaykNow";
					path = InstallationPathService.GetFullPathForApplication(executableFilename);
				}

			    // A path that is empty, all whitespace, or contains "{" counts as not installed.
			    if (string.IsNullOrEmpty(path) || path.Trim().Length == 0 || path.Contains("{"))
				{
					UIService.ShowErrorMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, "WaykClient"));
					return null;
				}

				var parameters =  WaykHelper.BuildWaykParameters(connection, executableFilename).Trim();

				// The Process handle is disposed at once; the launched app is not waited on or
				// tracked.
				using (Process.Start("open", parameters.Trim())) { }

				return new ConnectionResult(ConnectionType.Wayk, connection, openConnectionMode, null);
			}
			catch (Exception ex)
			{
				LogManager.LogDebug(ex);
			}

	        return null;
        }
    }
}
