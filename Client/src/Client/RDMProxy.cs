/*
 * Receives remote requests through IRemoteDesktopManagerProxy and replays them on the
 * application's side through ThreadManager.Invoke. The Open and CloseConnections overloads store
 * their arguments in a static runParameters field and queue DoRun, which feeds them to
 * ConsoleManager and AutoOpenManager and then clears the field. The remaining methods refresh
 * views, data sources or repositories, or report state such as the ids of opened connections.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Server;
using Daldevel.Utils;
using Foundation;
using AppKit;

namespace Client
{
	public class RDMProxy : IRemoteDesktopManagerProxy
	{
		/// <summary>
		/// Shared by every instance; each request overwrites it and DoRun clears it after a
		/// successful run.
		/// </summary>
		private static string[] runParameters = null;

		private static IMainForm MainForm
		{
			get
			{
				if (UIManager.FrmMain == null)
				{
					return null;
				}

				return UIManager.FrmMain;
			}
		}


        public static void Execute(Action action)
        {
            ThreadManager.Invoke(action, false, false);
        }


        public void CloseConnections(string[] parameters)
        {
            LogManager.LogDebug("CloseConnections(string[] parameters)", DebugLevel.Server);

            for (var i = 0; i < parameters.Length; i++)
            {
                LogManager.LogDebug($"parameters[{i}] : {parameters[i]}", DebugLevel.Server);
            }

			// Handled exactly like Open(parameters): the stored parameters go through DoRun and
			// ConsoleManager.
			runParameters = parameters;

			Execute(DoRun);
		}

		public string GetCurrentOAuthToken()
		{
			return ConnectionManager.DataSource.GetOAuthToken();
		}

		public void Open()
		{

			// Runs with whatever runParameters currently holds, which is null after an earlier
			// completed run.
			Execute(DoRun);           
        }

        public void Open(string[] parameters)
        {
            LogManager.LogDebug("Open(string[] parameters)", DebugLevel.Server);

            for (var i = 0; i < parameters.Length; i++)
            {
                LogManager.LogDebug($"parameters[{i}] : {parameters[i]}", DebugLevel.Server);
            }

            runParameters = parameters;

			Execute(DoRun);
        }

        public void Open(string[] parameters, string[] openingAttributes)
        {
            LogManager.LogDebug("Open(string[] parameters, string[] openingAttributes)", DebugLevel.Server);

            for (var i = 0; i < parameters.Length; i++)
            {
                LogManager.LogDebug($"parameters[{i}] : {parameters[i]}", DebugLevel.Server);
            }

            var dico = new System.Collections.Generic.Dictionary<string, string>();

            for (var i = 0; i < openingAttributes.Length; i++)
            {
                LogManager.LogDebug("openingParameter: " + openingAttributes[i], DebugLevel.Server);
                
                // Each attribute is split at its first colon, so "Name:a:b" gives key "Name" and
                // value "a:b"; an attribute without a colon makes Substring throw, and a repeated
                // key makes Dictionary.Add throw.
                var val = openingAttributes[i].IndexOf(':');
                dico.Add(openingAttributes[i].Substring(0,val), openingAttributes[i].Substring(val + 1));
            }

            AutoOpenManager.OpeningAttributes = dico;

            runParameters = parameters;

			Execute(DoRun);
        }

        public string[] OpenedConnectionsID()
        {
            // Starts as an empty array so the caller gets an empty result rather than null if the
            // delegate does not assign it.
            var openedConnectionsId = new string[0];

            ThreadManager.Invoke(() =>
            {
                openedConnectionsId = OpenedConnectionManager.OpenedConnections.Select(p => p.ConnectionID.ToString()).ToArray();
            }, false, false);

            return openedConnectionsId;
        }

        public void RefreshConnections()
        {
            ThreadManager.Invoke(UIManager.RefreshView, false, false);
        }

		public void RefreshDataSources()
		{
			ThreadManager.Invoke(() =>
			{
				var passwd = OptionManager.Options.ApplicationPassword;

				// Options are reloaded from storage; if the reloaded options require an encrypted
				// application password, the app is locked instead of refreshing the main form's
				// data sources.
				OptionManager.LoadOptions();
				OptionManager.LoadSensitiveOptions();
                
				if (OptionManager.Options.ApplicationPasswordEncrypt)
				{
					LockService.Lock(false, false);
				}
				else
				{
					UIManager.FrmMain?.RefreshDataSources();
				}
			}, false, false);
		}

		public void RefreshRepositories()
		{
			ThreadManager.Invoke(() =>
			{
				// The repository list is refreshed before the main form is asked to redraw it.
				RepositoryManager.Refresh(true);

				UIManager.FrmMain?.RefreshRepositories();
			}, false, false);
		}

		public string WebLoginRequest(string request)
		{
		    return string.Empty;		
		}

        private static void DoRun()
        {
	        try
	        {
		        if (runParameters != null)
		        {
			        LogManager.LogDebug("DoRun parameters received: " + runParameters.Length);
		        }

		        // Without a main form the method returns early and leaves runParameters set, so a
		        // later call can still process them.
		        if (MainForm == null)
		        {
			        return;
		        }

		        if (!ArrayUtils.IsNullOrEmpty(runParameters))
		        {
			        // The console state is reset before each run so arguments from an earlier
			        // request do not carry over.
			        ConsoleManager.Reset();
			        ConsoleManager.Run(runParameters);

			        AutoOpenManager.Process();
		        }

		        runParameters = null;
            }
	        catch (Exception e)
	        {
		        // Every exception is caught and logged here, so a failing request does not
		        // propagate out of the invoked delegate.
		        LogManager.LogDebug(e, false, true);
	        }
        }
    }
}
