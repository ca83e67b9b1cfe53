/*
 * Serves remote requests to the running client through IRemoteDesktopManagerProxy and passes each
 * piece of work to ThreadManager.Invoke. Open and CloseConnections both store their arguments in
 * the static runParameters and queue DoRun. DoRun hands the arguments to ConsoleManager and
 * AutoOpenManager, then clears them. The remaining members refresh views, data sources or
 * repositories, or report the IDs of open connections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Client.IPC
{
	public class RDMProxy : IRemoteDesktopManagerProxy
	{
		private static IMainForm? MainForm
		{
			get
			{
				if (UIManager.FrmMain == null)
					return null;
				else
					return UIManager.FrmMain;
			}
		}

		public static void Execute(Action action)
		{
			ThreadManager.Invoke(action);
		}

		/// <summary>
		/// Shared between the request methods and DoRun; each request overwrites any value still
		/// stored here.
		/// </summary>
		private static string[] runParameters;

		#region IRemoteDesktopManagerProxy Members

		public void CloseConnections(string[] parameters)
		{
			LogManager.LogDebug("CloseConnections(string[] parameters)", DebugLevel.Debug);
			for (int i = 0; i < parameters.Length; i++)
				LogManager.LogDebug($"parameters[{i}] : {parameters[i]}", DebugLevel.Debug);

			runParameters = parameters;

			Execute(DoRun);
		}

		/// <summary>
		/// Runs DoRun with whatever runParameters still holds, which is null after a completed run.
		/// </summary>
		public void Open()
		{
			Execute(DoRun);
		}

		public void Open(string[] parameters)
		{
			LogManager.LogDebug("Open(string[] parameters)", DebugLevel.Debug);
			for (int i = 0; i < parameters.Length; i++)
				LogManager.LogDebug(string.Format("parameters[{0}] : {1}", i, parameters[i]), DebugLevel.Debug);

			runParameters = parameters;

			Execute(DoRun);
		}

		public void Open(string[] parameters, string[] openingAttributes)
		{
			LogManager.LogDebug("Open(string[] parameters, string[] openingAttributes)", DebugLevel.Debug);
			for (int i = 0; i < parameters.Length; i++)
				LogManager.LogDebug(string.Format("parameters[{0}] : {1}", i, parameters[i]), DebugLevel.Debug);

			var openingParameters = new Dictionary<string, string>();

			for (int i = 0; i < openingAttributes.Length; i++)
			{
				LogManager.LogDebug("openingParameter: " + openingAttributes[i], DebugLevel.Debug);
				// Each attribute is split at its first colon, so mode:a:b gives key mode and value
				// a:b. An attribute without a colon makes Substring throw, and a repeated key
				// makes Add throw, before anything is run.
				int index = openingAttributes[i].IndexOf(':');
				openingParameters.Add(openingAttributes[i].Substring(0, index), openingAttributes[i].Substring(index + 1));
			}

			Daldevel.RemoteDesktopManager.Managers.AutoOpenManager.OpeningAttributes = openingParameters;
			runParameters = parameters;

			Execute(DoRun);
		}

		public string[] OpenedConnectionsID()
		{
			var opened = new string[0];

			// opened starts as an empty array, and the callback replaces it with the IDs of the
			// opened connections.
			ThreadManager.Invoke(() =>
			{
				opened = OpenedConnectionManager.OpenedConnections.Select(p => p.ConnectionID.ToString()).ToArray();
			});

			return opened;
		}

		public void RefreshConnections()
		{
			ThreadManager.Invoke(UIManager.RefreshView);
		}

		public void RefreshDataSources()
		{
			ThreadManager.Invoke(() =>
			{
				var password = OptionManager.Options.ApplicationPassword;
				OptionManager.LoadOptions();
				OptionManager.LoadSensitiveOptions();
				// After the options are reloaded, an encrypted application password locks the
				// application instead of refreshing the data sources.
				if (OptionManager.Options.ApplicationPasswordEncrypt)
				{
					Daldevel.RemoteDesktopManager.Kernel.LockService.Lock(false);
					return;
				}
				UIManager.FrmMain?.RefreshDataSources();
			});
		}

		public void RefreshRepositories()
		{
			ThreadManager.Invoke(() =>
			{
				RepositoryManager.Refresh(true);
				UIManager.FrmMain?.RefreshRepositories();
			});
		}

		public string WebLoginRequest(string request)
		{
			throw new NotImplementedException();
		}

		#endregion IRemoteDesktopManagerProxy Members

		private static void DoRun()
		{
			try
			{
				if (runParameters != null)
                    LogManager.LogDebug("DoRun parameters received: " + runParameters.Length);

				// Without a main form the parameters are not cleared, so a later DoRun can still
				// process them.
				if (MainForm == null)
					return;

				if (!ArrayUtils.IsNullOrEmpty(runParameters))
				{
					ConsoleManager.Reset();
					ConsoleManager.Run(runParameters);
					AutoOpenManager.Process();
				}

				runParameters = null;
			}
			catch (Exception ex)
			{
				// Failures are only logged at debug level and are not passed back to the IPC
				// caller.
				LogManager.LogDebug(ex);
			}
		}
	}
}
