/*
 * Runs a typing-macro session tool. PrepareCustomParameters first puts resolved parameter values
 * into the macro's {1}, {2} placeholders. Execute then starts a one-shot timer that carries the
 * session and the tool connection. When the timer fires, the macro is sent as keystrokes, after a
 * tray notification unless that option is turned off. The delay lets the target session appear
 * before keys are typed.
 */
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class MacroSessionToolRunner : BaseSessionToolRunner
    {
        /// <summary>
        /// Timer subclass that carries both connections to the Elapsed handler, since the event
        /// only passes the sender.
        /// </summary>
        private class MacroExecutionTimer : Timer
        {
            private readonly Connection session;
            private readonly Connection sessionToolConnection;

            public MacroExecutionTimer(Connection session, Connection sessionToolConnection)
            {
                this.session = session;
                this.sessionToolConnection = sessionToolConnection;
            }

            public Connection Session { get { return session; } }

            public Connection SessionToolConnection { get { return sessionToolConnection; } }
        }

        /// <summary>
        /// Replaces {1} with the first value, {2} with the second, and so on. For example, "ping
        /// {1} -n {2}" with ["host","4"] gives "ping host -n 4". Placeholders with no matching
        /// value stay as they are. Any exception, such as from a null macro or a null value array,
        /// yields an empty string.
        /// </summary>
        public static string GetNewTypingMacroWithCustomParameters(string commandLine, string[] parameterValues)
        {
            try
            {
                int i = 1;
                foreach (string parameterValue in parameterValues)
                    commandLine = commandLine.Replace("{" + (i++) + "}", parameterValue);

                return commandLine;
            }
            catch
            {
                return string.Empty;
            }
        }

        public override ToolExecuteResult Execute(Connection sessionToolConnection, Connection session, Managers.ConnectionEngine engine = null)
        {
            base.Execute(sessionToolConnection, session, engine);

            // No macro text means nothing to type, so no timer is created.
            if (string.IsNullOrEmpty(sessionToolConnection.Events.AfterConnectionTypingMacro))
                return null;

            var task = new MacroExecutionTimer(session, sessionToolConnection);
            task.Elapsed += this.ExecuteTimer_Elapsed;
            // The initial delay setting is in seconds and Interval is in milliseconds. A missing
            // or non-terminal session gets 500 ms more, so a 2 s setting becomes 2500 ms.
            double delay = sessionToolConnection.Events.AfterConnectionTypingMacroInitialDelay * 1000;
            if (session == null || session.ConnectionType != ConnectionType.Terminal)
                delay += 500.0d;
            // Timer rejects a zero interval, so 100 ms is used instead. This only happens for a
            // terminal session with a zero initial delay.
            task.Interval = delay != 0 ? delay : 100;
            task.Start();

            return null;
        }

        private void ExecuteTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first makes the timer fire only once, since a System.Timers.Timer repeats
            // by default.
            var timer = sender as Timer;
            timer.Stop();
            var macroExecutionTimer = sender as MacroExecutionTimer;
            if (macroExecutionTimer == null)
                return;

            if (macroExecutionTimer.Session != null && !Kernel.OptionService.DisableExecuteTypingMacroBalloon)
            {
                string message = string.Format(MsgResources.ExecutingMacroForX, macroExecutionTimer.Session.GetNameFormatted());
                TrayNotifierManager.ShowStatusToolTip(Kernel.ApplicationService.ApplicationName, message, ImageResources.GetSvgLargeImage(SvgNames.ExecuteMacro, ImagePaletteType.LightPaletteBlue));
            }

            // Password variables are allowed only when the data source allows sending passwords
            // and either there is no session or the session allows them.
            Kernel.SendKeyService.Send(
                macroExecutionTimer.SessionToolConnection.Events.AfterConnectionTypingMacro,
                macroExecutionTimer.SessionToolConnection.Events.AfterConnectionTypingMacroDelayValue,
                macroExecutionTimer.SessionToolConnection.Events.AfterConnectionTypingMacroCommandDelayValue,
                macroExecutionTimer.Session,
                (macroExecutionTimer.Session == null || macroExecutionTimer.Session.AllowPasswordVariable) && ConnectionManager.DataSource.Context.AllowSendKeyPassword);
        }

        public override bool PrepareCustomParameters(Connection sessionToolConnection, ConnectionEngine engine = null)
        {
            // Unlike the base, this does not set CurrentEngine. It only finds an engine so that
            // the connection's passwords can be resolved.
            if (engine == null)
                engine = EngineCurrencyManager.FromConnection(sessionToolConnection);

            engine.DataSource.ResolvePasswords(sessionToolConnection);

            CustomParameters customParameters = sessionToolConnection?.Tools.CustomParameters;
            if (customParameters == null || !customParameters.Any())
                return true;

           string[] valuesToResolve = customParameters.ParametersValues;
            // When prompting, the user's values replace the stored ones, and cancelling aborts the
            // tool by returning false.
            if (customParameters.PromptForParametersOnOpen)
            {
                var (result, values) = Kernel.UIService.ShowPromptCmdParameter(sessionToolConnection.Tools.CustomParameters);
                if (result == System.Windows.Forms.DialogResult.Cancel)
                    return false;

                valuesToResolve = values;
            }

            // Each value is resolved in place before substitution, so the macro receives the
            // resolved text.
            for (int i = 0; i < valuesToResolve.Length; i++)
                valuesToResolve[i] = ActionManager.ResolveSensitive(valuesToResolve[i]);

            sessionToolConnection.Events.AfterConnectionTypingMacro = GetNewTypingMacroWithCustomParameters(sessionToolConnection.Events.AfterConnectionTypingMacro, valuesToResolve);
            return true;
        }
    }
}
