/*
 * Hosts an IPC remoting endpoint through which another process can ask this application to open or
 * close connections from console-style arguments, or to refresh its view and data sources. Start
 * creates a named IpcChannel and publishes a listener type (RemoteDesktopManagerListener by
 * default) in SingleCall mode. Stop unregisters the channel on a background worker. The instance
 * methods log what they receive and run their work through UIService.Invoke. Arguments reach
 * ProcessConsoleParameters through the static publicConsoleParameters field, which is cleared
 * after every run.
 */
using System;
using System.ComponentModel;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Services;
using System.Runtime.Remoting;
using System.Runtime.Remoting.MetadataServices;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class RemoteDesktopManagerProxy : IRemoteDesktopManagerProxy
    {
        #region Properties

        /// <summary>
        /// The registered channel. Null means not started, and both Start and Stop use it as their
        /// guard.
        /// </summary>
        private static IpcChannel remotingChannel;

        private static BackgroundWorker remotingStopBackgroundWorker;

        /// <summary>
        /// Hand-off slot between Open or CloseConnections and ProcessConsoleParameters. It is
        /// written and read only inside callbacks passed to UIService.Invoke.
        /// </summary>
        private static string[] publicConsoleParameters;

        private static bool isStarted = false;

        public static bool IsStarted
        {
            get 
            { 
                return isStarted;
            }
            private set { isStarted = value; }
        }

        #endregion

        public RemoteDesktopManagerProxy()
        {
            
        }

        public static void Execute(Action action)
        {
            UIService.Invoke((Action)(() =>
            {
                action();
            }));
        }

        public static void Start()
        {
            Start(typeof(RemoteDesktopManagerListener));
        }

        public static void Start(Type listener)
        {
            // Repeated Start calls return early while a channel exists.
            if (remotingChannel != null)
                return;
            
            try
            {
                LogService.LogDebug("Starting Channel Listener", DebugLevel.ChannelListener);
                LogService.LogDebug("ChannelName: " + RemoteDesktopManagerCommunicator.ChannelServerName, DebugLevel.ChannelListener);
                LogService.LogDebug("ChannelClientName: " + RemoteDesktopManagerCommunicator.ChannelClientName, DebugLevel.ChannelListener);
                LogService.LogDebug("ChannelApplicationName: " + RemoteDesktopManagerCommunicator.ChannelServerPath, DebugLevel.ChannelListener);

                remotingChannel = new IpcChannel(RemoteDesktopManagerCommunicator.ChannelServerName);
                
                ChannelServices.RegisterChannel(remotingChannel, false);

                // With SingleCall, each incoming call gets a new listener object, so no state
                // survives between calls except in static fields such as these.
                RemotingConfiguration.RegisterWellKnownServiceType(listener, RemoteDesktopManagerCommunicator.ChannelServerPath, WellKnownObjectMode.SingleCall);

                IsStarted = true;

                LogService.LogDebug("Start Channel Listener: SUCCESS", DebugLevel.ChannelListener);
            }
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so the caller carries on without the
                // endpoint and IsStarted keeps its previous value.
                LogService.LogSilentError(e);
            }
        }

        public static void Stop()
        {
            if (remotingChannel == null)
                return;

            // The caller waits up to 500 ms for the worker to signal that unregistration finished.
            // The WaitOne result is stored but not acted on, so Stop returns after the timeout
            // even if the worker is still running.
            var wait = new AutoResetEvent(false);
            remotingStopBackgroundWorker = new BackgroundWorker();
            remotingStopBackgroundWorker.DoWork += (sender, e) => 
            {
                ChannelServices.UnregisterChannel(remotingChannel);

                remotingChannel = null;
                IsStarted = false;
                wait.Set();
            };

            remotingStopBackgroundWorker.RunWorkerCompleted += (sender, e) =>
            {
                // Runs on every completion. On success e.Error is null and is still passed to
                // LogSilentError.
                LogService.LogSilentError(e.Error);
            };

            remotingStopBackgroundWorker.RunWorkerAsync();
            var OK = wait.WaitOne(500);
        }

        public void CloseConnections(string[] parameters)
        {
            LogService.LogDebug("CloseConnections received", DebugLevel.ChannelListener);
            // Each argument is logged with its index. A null array throws here before anything is
            // queued.
            for (int index = 0; index < parameters.Length; index++)
            {
                LogService.LogDebug(string.Format("Parameter {0}: {1}", index, parameters[index]), DebugLevel.ChannelListener);
            }

            Execute(() =>
            {
                // The field is set inside the same invoked callback that consumes it, so the value
                // is stored and processed in one step.
                publicConsoleParameters = parameters;
                ProcessConsoleParameters();
            });
        }

        public void Open()
        {
            // Uses whatever arguments are currently stored. After any earlier run the field is
            // null, and nothing is executed.
            Execute(ProcessConsoleParameters);
        }

        public void Open(string[] parameters)
        {
            LogService.LogDebug("Open received", DebugLevel.ChannelListener);
            for (int index = 0; index < parameters.Length; index++)
            {
                LogService.LogDebug(string.Format("Parameter {0}: {1}", index, parameters[index]), DebugLevel.ChannelListener);
            }

            Execute(() =>
            {
                publicConsoleParameters = parameters;
                ProcessConsoleParameters();
            });
        }

        public void RefreshConnections()
        {
            // RefreshView is called with false through the UI service's Invoke.
            UIService.Invoke((Action)(() =>
            {
                UIService.RefreshView(false);
            }));
        }

        public void RefreshDataSources()
        {
            UIService.Invoke((Action)(() =>
            {
                // Options are reloaded before the data sources are refreshed, so the refresh runs
                // after the reload.
                OptionService.LoadOptions();
                UIService.RefreshDataSources();
            }));
        }

        private static void ProcessConsoleParameters()
        {
            if (publicConsoleParameters != null)
                LogService.LogDebug("Console parameters count: " + publicConsoleParameters.Length, DebugLevel.Debug);

            // Null or empty arrays skip the console run, but the field is still cleared below.
            if (!ArrayUtils.IsNullOrEmpty(publicConsoleParameters))
            {
                // For each non-empty batch, Reset precedes Run and AutoOpenService.Process follows
                // it.
                ConsoleService.Reset();
                ConsoleService.Run(publicConsoleParameters);
                AutoOpenService.Process();
            }

            publicConsoleParameters = null;
        }
    }
}     // namespace Daldevel.RemoteDesktopManager.Managers 
