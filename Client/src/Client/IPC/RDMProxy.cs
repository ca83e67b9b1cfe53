/*
 * Serves inter-process requests by running them on the UI thread through ThreadManager.Invoke. The
 * Open overloads and CloseConnections store their arguments in the static runParameters, then
 * DoRun passes them to ConsoleManager and AutoOpenManager and clears them. The other requests
 * reload options, data sources, repositories or the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.ArgumentHandling;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.Utils;
using Service = Daldevel.RemoteDesktopManager.ServiceContainer;

namespace Client.IPC
{
    public class RDMProxy : IRemoteDesktopManagerProxy
    {
        /// <summary>
        /// Shared handoff between the request methods and DoRun; DoRun clears it only after a
        /// successful run with a main form present.
        /// </summary>
        private static string[] runParameters;

        static IMainForm MainForm => Daldevel.RemoteDesktopManager.Managers.UIManager.FrmMain == null ? null : Daldevel.RemoteDesktopManager.Managers.UIManager.FrmMain;

        public static void Execute(Action action)
        {
            ThreadManager.Invoke(action);
        }

        public void CloseConnections(string[] parameters)
        {
            LogManager.LogDebug("CloseConnections(string[] parameters)");

            for (var i = 0; i < parameters.Length; i++)
            {
                LogManager.LogDebug($"parameters[{i}] : {parameters[i]}");
            }
            runParameters = parameters;

            Execute(DoRun);
        }
        
        /// <summary>
        /// Runs DoRun with whatever parameters are already stored, possibly none.
        /// </summary>
        public void Open()
        {
            Execute(DoRun);
        }

        public void Open(string[] parameters)
        {
            LogManager.LogDebug("Open(string[] parameters)");

            for (var i = 0; i < parameters.Length; i++)
            {
                LogManager.LogDebug($"parameters[{i}] : {parameters[i]}");
            }

            runParameters = parameters;

            Execute(DoRun);
        }

        public void Open(string[] parameters, string[] openingAttributes)
        {
            LogManager.LogDebug("Open(string[] parameters, string[] openingAttributes)");

            for (var i = 0; i < parameters.Length; i++)
            {
                LogManager.LogDebug($"parameters[{i}] : {parameters[i]}");
            }

            var attributes = new Dictionary<string, string>();

            for (var i = 0; i < openingAttributes.Length; i++)
            {
                LogManager.LogDebug("openingParameter: " + openingAttributes[i]);
                // Splits each "key:value" at the first colon, so "host:a:b" gives key "host" and
                // value "a:b". An item without a colon makes Substring throw, and a repeated key
                // makes Add throw.
                var charpos = openingAttributes[i].IndexOf(':');
                attributes.Add(openingAttributes[i].Substring(0, charpos), openingAttributes[i].Substring(charpos + 1));
            }

            AutoOpenManager.OpeningAttributes = attributes;

            runParameters = parameters;


            Execute(DoRun);
        }
        
        public string[] OpenedConnectionsID()
        {
            var result = new string[0];

            // result is read after Invoke returns, so it holds the IDs only if Invoke runs the
            // lambda before returning; otherwise the empty array is returned.
            ThreadManager.Invoke(() =>
            result = OpenedConnectionManager.OpenedConnections.Select(p => p.ConnectionID.ToString()).ToArray());

            return result;
        }

        public void RefreshConnections()
        {
            ThreadManager.Invoke(UIManager.RefreshView);
        }

        public void RefreshDataSources()
        {
            ThreadManager.Invoke(() =>
            {
                var oldOption = OptionManager.Options.ApplicationPassword;

                OptionManager.LoadOptions();

                OptionManager.LoadSensitiveOptions();

                // With an encrypted application password, the reloaded options lock the
                // application instead of refreshing data sources.
                if (OptionManager.Options.ApplicationPasswordEncrypt)
                {
                    LockService.Lock(false, false);
                }
                else
                {
                    MainForm?.RefreshDataSources();
                }
            });
        }
        
        public void RefreshRepositories()
        {
            ThreadManager.Invoke(() =>
            {
                RepositoryManager.Refresh(true);
                MainForm?.RefreshRepositories();
            });
        }

        public string WebLoginRequest(string request)
        {
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// With no main form it returns before clearing runParameters, so a later call can still
        /// use them. Reset runs before Run so earlier console state does not mix in, and
        /// AutoOpenManager.Process then acts on what Run and any opening attributes set. Exceptions
        /// are logged at debug level and swallowed, which also leaves runParameters set.
        /// </summary>
        static void DoRun()
        {
            try
            {
                if (runParameters != null)
                {
                    LogManager.LogDebug("DoRun parameters received: " + runParameters.Length);
                }

                if (MainForm == null)
                {
                    return;

                }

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
                LogManager.LogDebug(ex);
            }
        }
    }
}
