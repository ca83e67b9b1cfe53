/*
 * Hosts an XtermRaw terminal session inside an embedded view built on the xterm base view. Setup
 * checks the connection's host, attaches this class's handlers to the terminal's events and
 * creates the toolbar view model. OnConnect runs the terminal's Connect. The Connected handler
 * then starts recording, sends the after-connect macros and command line, and registers for
 * broadcasts. Disconnect and the Disconnected handler both detach the same handlers, and the
 * closed flag stops late events from acting after an explicit disconnect. Log messages are
 * appended to the session and user log files whenever those flags are set.
 */
#nullable disable
using Avalonia.Controls;
using Client.Interfaces;
using Client.Views.Controls;
using Client.Views.Controls.Xtermjs;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Action = System.Action;
using Orientation = Gtk.Orientation;
using RecorderManager = Daldevel.RemoteDesktopManager.Managers.RecorderManager;
using MenuItem = Gtk.MenuItem;

namespace Client.Views.Embedded
{
    /// <summary>
    /// Terminal is read through InternalTerminal with an 'as' cast, so every member here that uses
    /// it expects the base view's terminal to be an XtermRaw.
    /// </summary>
    public class EmbeddedRawTerminalView : EmbeddedXtermView
    {
        private Gtk.Box boxMain;

        /// <summary>
        /// Set only by Disconnect. Once it is true, the Connected handler skips macros and
        /// broadcast registration, and the Disconnected handler ignores the event.
        /// </summary>
        private bool closed;

        /// <summary>
        /// Holds the most recent Error-type log message and is passed along when the disconnection
        /// cause is processed. It stays null until an error is logged.
        /// </summary>
        private string lastLogMessage;

        /// <summary>
        /// Created once in CreateToolbar even when the toolbar option is off, so menu commands
        /// routed through it still work. It stays null if Setup returned early.
        /// </summary>
        private NativeRawToolbarViewModel toolbarViewModel;

        /// <summary>
        /// Null when the terminal toolbar option is off, which makes ToggleToolbarVisibility do
        /// nothing.
        /// </summary>
        private AvaloniaWidget<NativeRawToolbarViewModel> toolbarWidget;

        public EmbeddedRawTerminalView(EmbeddedConnectionResult result) : base(result)
        {
        }

        protected override bool UseAsyncConnect => true;

        private XtermRaw InternalTerminal => Terminal as XtermRaw;

        public override void Disconnect()
        {
            // Set before the base disconnect, so any Disconnected event raised during it returns
            // early instead of running the disconnect-action handling.
            closed = true;
            base.Disconnect();
            IServiceExtensions.Instance.UnregisterBroadcast(this);
            UnregisterCallbacks();
        }

        public override void FocusContent()
        {
            InternalTerminal.GrabFocus();
        }

        /// <summary>
        /// Builds a fresh set of eleven menu items on each call. vm is captured once, so the
        /// handlers act on the view model present when the menu was built. When it is null, the
        /// view-model items do nothing, while copy, clear, reset, palette and toolbar toggle still
        /// work.
        /// </summary>
        public override MenuItem[] GetSpecialCommands()
        {
            var vm = toolbarViewModel;
            MenuItem mnuCopyAll = new ImageMenuItem(UIResources.lblCopyAllToClipboard)
                { Image = new Gtk.Image(ImageResources.GetRibbonSmall("Clipboard")) };
            mnuCopyAll.Activated += (sender, args) => { CopyAllToClipboard(); };
            MenuItem mnuClearScrollback = new ImageMenuItem(UIResources.lblClearScrollback)
                { Image = new Gtk.Image(ImageResources.GetRibbonSmall("SELROVIA")) };
            mnuClearScrollback.Activated += (sender, args) => { Terminal.ClearScrollBack(); };
            MenuItem mnuResetTerminal = new ImageMenuItem(UIResources.lblResetTerminal)
                { Image = new Gtk.Image(ImageResources.GetRibbonSmall("ResetTerminal")) };
            mnuResetTerminal.Activated += (sender, args) => { Terminal.ResetTerminal(); };
            MenuItem mnuCommandPalette = new ImageMenuItem(UIResources.lblExecuteTerminalScript)
                { Image = new Gtk.Image(ImageResources.GetRibbonSmall("ExecuteMacro")) };
            mnuCommandPalette.Activated += (sender, args) => { ActionManager.ShowTerminalCommandPalette(Engine); };
            MenuItem mnuPreserveFormatting = new ImageMenuItem(UIResources.lblPreserveFormattingOnCopy)
                { Image = new Gtk.Image(ImageResources.GetRibbonSmall("SSHPreserveFormatting")) };
            mnuPreserveFormatting.Activated += (sender, args) => { vm?.TogglePreserveFormattingCommand.Execute(null); };
            MenuItem mnuToggleToolbarVisibility = new ImageMenuItem(UIResources.lblToggleToolbarVisibility)
                { Image = new Gtk.Image(ImageResources.GetRibbonSmall("Tools")) };
            mnuToggleToolbarVisibility.Activated += (sender, args) => { ToggleToolbarVisibility(); };
            MenuItem mnuLogSettings = new ImageMenuItem(UIResources.lblLogSettings)
                { Image = new Gtk.Image(ImageResources.GetRibbonSmall("LocalLog")) };
            mnuLogSettings.Activated += (sender, args) => { vm?.ShowLogSettingsCommand.Execute(null); };
            // The start and stop logging items reflect the logging state at build time. NoShowAll
            // keeps a hidden item hidden even when the menu is shown with ShowAll.
            var showStartLogging = vm?.IsStartLoggingVisible ?? false;
            MenuItem mnuStartLogging = new ImageMenuItem(UIResources.lblStartLogging)
            {
                Image = new Gtk.Image(ImageResources.GetRibbonSmall("RecordStart")),
                NoShowAll = !showStartLogging,
                Visible = showStartLogging
            };
            mnuStartLogging.Activated += (sender, args) => { vm?.StartLoggingCommand.Execute(null); };
            var showStopLogging = vm?.IsStopLoggingVisible ?? false;
            MenuItem mnuStopLogging = new ImageMenuItem(UIResources.lblStopLogging)
            {
                Image = new Gtk.Image(ImageResources.GetRibbonSmall("RecordStop")),
                NoShowAll = !showStopLogging,
                Visible = showStopLogging
            };
            mnuStopLogging.Activated += (sender, args) => { vm?.StopLoggingCommand.Execute(null); };
            MenuItem mnuColors = new ImageMenuItem(UIResources.lblColors)
                { Image = new Gtk.Image(ImageResources.GetRibbonSmall("Color")) };
            mnuColors.Activated += (sender, args) => { vm?.ShowColorSettingsCommand.Execute(null); };
            MenuItem mnuFont = new ImageMenuItem(UIResources.lblFont)
                { Image = new Gtk.Image(ImageResources.GetRibbonSmall("Font")) };
            mnuFont.Activated += (sender, args) => { vm?.ShowFontSettingsCommand.Execute(null); };

            return new[]
            {
                mnuCopyAll,
                mnuClearScrollback,
                mnuResetTerminal,
                mnuCommandPalette,
                mnuPreserveFormatting,
                mnuToggleToolbarVisibility,
                mnuLogSettings,
                mnuStartLogging,
                mnuStopLogging,
                mnuColors,
                mnuFont
            };
        }

        /// <summary>
        /// Returns false without calling the base setup when the connection is null, or when its
        /// terminal host is empty (after showing an error). The handlers attached below are the
        /// same five that UnregisterCallbacks removes.
        /// </summary>
        public override bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode)
        {
            if (connection == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(connection.Terminal.Host))
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            base.Setup(engine, connection, mode);

            InternalTerminal.ZModemUploadFiles = ArrayUtils.Empty;

            InternalTerminal.Connected += RawTerminalConnected;
            InternalTerminal.Disconnected += RawTerminalDisconnected;
            InternalTerminal.Log += RawTerminalLog;
            InternalTerminal.MultilineWarning += Terminal_OnMultilineWarning;
            InternalTerminal.Interactive += OnInteractive;
            // The terminal's context menu labels are resolved through GetLocalizedString, which
            // asks the localization manager for UI text.
            InternalTerminal.LocalizeContextMenu(GetLocalizedString);

            // CreateToolbar packs into boxMain, so when the toolbar option is on,
            // AddTerminalContainer must already have created that box.
            CreateToolbar(engine, connection);

            return true;
        }

        /// <summary>
        /// Wraps the terminal container in a vertical box, packed from the end with expand and
        /// fill. This leaves the start of the box free for the toolbar that CreateToolbar moves to
        /// index 0.
        /// </summary>
        protected override void AddTerminalContainer(XtermContainer container)
        {
            boxMain = new Gtk.Box(Orientation.Vertical, 0);
            boxMain.PackEnd(container, true, true, 0);
            Add(boxMain);
            boxMain.ShowAll();
        }

        /// <summary>
        /// Marks the view as connecting, runs the terminal's Connect through the service Invoke and
        /// stores the result in connected. When the connected value set by that action is false, an
        /// error naming the connection is shown through a second Invoke.
        /// </summary>
        protected override void OnConnect()
        {
            connecting = true;
            IServiceExtensions.Instance.Invoke(new Action(() => { connected = InternalTerminal.Connect(); }), false, false);
            if (!connected)
            {
                IServiceExtensions.Instance.Invoke(new Action(() =>
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToConnectToHostX, Connection.Name));
                }), false, false);
            }
        }

        /// <summary>
        /// Clears connecting and moves focus to the terminal only on success. The result is the
        /// connected flag that OnConnect set.
        /// </summary>
        protected override bool OnConnectCompleted()
        {
            connecting = false;
            if (connected)
            {
                FocusContent();
            }

            return connected;
        }

        /// <summary>
        /// Copies the whole terminal output as text. The toolbar view model also gets this method
        /// as OnCopyAllToClipboard, so the toolbar and the menu share it.
        /// </summary>
        private void CopyAllToClipboard()
        {
            IServiceExtensions.Instance.SetText(Terminal.GetTerminalOutput());
        }

        /// <summary>
        /// Returns early when the view model already exists, so a repeated call never builds a
        /// second toolbar. PackStart followed by ReorderChild to 0 puts the toolbar above the
        /// terminal container, which was packed from the end. Vexpand false with VexpandSet keeps
        /// it from taking extra height.
        /// </summary>
        private void CreateToolbar(ConnectionEngine engine, Connection connection)
        {
            if (toolbarViewModel != null)
            {
                return;
            }

            toolbarViewModel = new NativeRawToolbarViewModel(engine, connection, InternalTerminal)
            {
                OnCopyAllToClipboard = CopyAllToClipboard
            };

            if (!OptionManager.Options.Terminal.ShowToolbar)
            {
                return;
            }

            toolbarWidget = new AvaloniaWidget<NativeRawToolbarViewModel>(toolbarViewModel, null)
            {
                Vexpand = false,
                VexpandSet = true
            };
            boxMain.PackStart(toolbarWidget, false, false, 0);
            boxMain.ReorderChild(toolbarWidget, 0);
            toolbarWidget.ShowAll();
        }

        private string GetLocalizedString(string id)
        {
            return LocalizationManager.GetUIText(id, false);
        }

        /// <summary>
        /// Forwards the terminal's interactive requests along with the terminal's key data, the
        /// connection and whether authentication happens on the terminal.
        /// </summary>
        private void OnInteractive(object sender, Interactive interactive)
        {
            DaldevelTerminalManager.OnInteractive(Engine, sender, interactive, new TerminalInteractiveParameters
            {
                KeyData = InternalTerminal.KeyData,
                Connection = Connection,
                IsAuthOnTerminal = InternalTerminal.InteractiveAuthOnTerminal
            });
        }

        /// <summary>
        /// When recording can't start, a pushed action clears connecting, detaches the handlers and
        /// closes the view, and no macros are sent. This check comes before the closed check, so a
        /// failed recording start closes the view even after Disconnect.
        /// </summary>
        private void RawTerminalConnected(object sender, EventArgs args)
        {
            if (!RecorderManager.StartRecording(this))
            {
                IServiceExtensions.Instance.Push(new Action(() =>
                {
                    connecting = false;
                    UnregisterCallbacks();
                    EmbeddedViewManager.Close(this);
                }), 100);
                return;
            }

            if (closed)
            {
                return;
            }

            UIService.Invoke(new Action(() => { connecting = false; }));

            // Macros are collected in this order: AfterConnectMacros, then AfterConnectMacrosMore,
            // both with an empty expected prompt and zero timeout, then AfterConnectTerminalMacros
            // with their own prompt and timeout.
            var macros = new List<TerminalMacro>();
            if (!ArrayUtils.IsNullOrEmpty(Connection.Terminal.AfterConnectMacros))
            {
                foreach (string macro in Connection.Terminal.AfterConnectMacros)
                {
                    macros.Add(new TerminalMacro(macro, string.Empty, 0));
                }
            }

            if (!ArrayUtils.IsNullOrEmpty(Connection.Terminal.AfterConnectMacrosMore))
            {
                foreach (string macro in Connection.Terminal.AfterConnectMacrosMore)
                {
                    macros.Add(new TerminalMacro(macro, string.Empty, 0));
                }
            }

            if (!ArrayUtils.IsNullOrEmpty(Connection.Terminal.AfterConnectTerminalMacros))
            {
                macros.AddRange(Connection.Terminal.AfterConnectTerminalMacros.Select(m => new TerminalMacro(m.Macro, m.ExpectedPrompt, m.Timeout)));
            }

            // Each macro is suffixed with "{ENTER}" when that option is set, and always with
            // "{DELAY}". Items from AfterConnectTerminalMacros are copies, so the stored macros
            // keep their text.
            foreach (TerminalMacro macro in macros)
            {
                if (Connection.Terminal.AfterConnectMacroEnterAfterCommand)
                {
                    macro.Macro += "{ENTER}";
                }

                macro.Macro += "{DELAY}";
            }

            // The trimmed command line is added last, with {ENTER} but without {DELAY}. For
            // example, "  ls -l " becomes "ls -l{ENTER}".
            if (!string.IsNullOrEmpty(Connection.CommandLine))
            {
                macros.Add(new TerminalMacro(Connection.CommandLine.Trim() + "{ENTER}", string.Empty, 0));
            }

            // Broadcast registration happens only after the macros are handed to the send manager.
            // Disconnect and the Disconnected handler undo it.
            SendKeyManager.SendToTerminal(Engine, macros.ToArray(), Connection.Terminal.AfterConnectMacroDelay, Connection, Connection.AllowPasswordVariable, this);
            IServiceExtensions.Instance.RegisterBroadcast(this);
        }

        /// <summary>
        /// Does nothing after an explicit Disconnect. Otherwise it detaches broadcast and event
        /// handlers on the UI service and reports the disconnection cause together with the last
        /// error message. If the resolved disconnect action is KeepOpen, the view stays open and is
        /// only notified. Otherwise the first event stops capture and recording and calls
        /// LateClose, and setting disconnecting keeps a later event from doing that again.
        /// </summary>
        private void RawTerminalDisconnected(object sender, EventArgs args)
        {
            if (closed)
            {
                return;
            }

            UIService.Invoke(new Action(() =>
            {
                IServiceExtensions.Instance.UnregisterBroadcast(this);
                UnregisterCallbacks();
                connecting = false;
                DaldevelTerminalManager.ProcessDisconnectionCause(Engine, Connection, InternalTerminal.DisconnectionCause, lastLogMessage);
            }));

            if (DisconnectActionResolver.Resolve(Engine, Connection, null) == DisconnectAction.KeepOpen)
            {
                IServiceExtensions.Instance.Invoke(new Action(NotifyDisconnected), false, false);
                return;
            }

            if (!disconnecting)
            {
                UIService.Invoke(new Action(() =>
                {
                    StopCapture();
                    RecorderManager.StopRecording(this);
                }));
                disconnecting = true;
                LateClose();
            }
        }

        /// <summary>
        /// Ignores messages when there is no connection terminal. Every message goes to the
        /// terminal manager's event log, and error messages are also kept in lastLogMessage. The
        /// session log and then the user log each get the message when their flag is set.
        /// </summary>
        private void RawTerminalLog(object sender, LogType type, string message)
        {
            if (Connection?.Terminal == null)
            {
                return;
            }

            if (type == LogType.Error)
            {
                lastLogMessage = message;
            }

            DaldevelTerminalManager.LogEventToFile(message);

            if (sessionLoggingEnabled)
            {
                SendLogToPath(sessionLogFile, message);
            }

            if (loggingEnabled)
            {
                SendLogToPath(logFile, message);
            }
        }

        /// <summary>
        /// Skips writing when the path, or its directory part, is empty. For example, a bare
        /// "session.log" has no directory and is not written. It creates a missing directory and
        /// gives up if the directory still doesn't exist. Each message is appended with a local
        /// date and time prefix. Write adds no newline, so line breaks come only from the message
        /// itself. Any exception is logged for debugging and not rethrown.
        /// </summary>
        private void SendLogToPath(string logPath, string message)
        {
            if (string.IsNullOrEmpty(logPath))
            {
                return;
            }

            string directory = System.IO.Path.GetDirectoryName(logPath);
            if (string.IsNullOrEmpty(directory))
            {
                return;
            }

            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                    if (!Directory.Exists(directory))
                    {
                        return;
                    }
                }

                using (StreamWriter writer = File.AppendText(logPath))
                {
                    writer.Write($"[{DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}] {message}");
                }
            }
            catch (Exception e)
            {
                IServiceExtensions.Instance.LogDebug(e, false, true);
            }
        }

        /// <summary>
        /// Returns whether to paste and which text to paste. Text goes through unchanged when the
        /// option is False, or when no newline remains after trailing CR and LF are trimmed:
        /// "ls\r\n" passes straight through, while "a\nb" prompts. Any answer other than Yes
        /// cancels the paste. On Yes, the dialog's Clipboard text is pasted instead of the
        /// original, and ticking the dialog's disable box turns the warning off for later pastes.
        /// </summary>
        private (bool, string) Terminal_OnMultilineWarning(object sender, string text)
        {
            if (OptionManager.Options.Terminal.WarnOnMultilinePaste == DefaultBoolean.False)
            {
                return (true, text);
            }

            if (!text.TrimEnd('\r', '\n').Contains('\n'))
            {
                return (true, text);
            }

            var warningViewModel = new TerminalMultilinePasteWarningViewModel(Engine, text);
            if (ViewLocator.ShowDialog(warningViewModel) != DialogResult.Yes)
            {
                return (false, text);
            }

            if (warningViewModel.DisableThisWarning)
            {
                OptionManager.Options.Terminal.WarnOnMultilinePaste = DefaultBoolean.False;
            }

            return (true, warningViewModel.Clipboard);
        }

        /// <summary>
        /// Reveals the toolbar with ShowAll rather than Show, so its child widgets become visible
        /// too.
        /// </summary>
        private void ToggleToolbarVisibility()
        {
            if (toolbarWidget == null)
            {
                return;
            }

            if (toolbarWidget.Visible)
            {
                toolbarWidget.Hide();
                return;
            }

            toolbarWidget.ShowAll();
        }

        /// <summary>
        /// Detaches the five handlers attached in Setup. It runs from Disconnect, from the
        /// Disconnected handler and from a failed recording start.
        /// </summary>
        private void UnregisterCallbacks()
        {
            InternalTerminal.Connected -= RawTerminalConnected;
            InternalTerminal.Disconnected -= RawTerminalDisconnected;
            InternalTerminal.Log -= RawTerminalLog;
            InternalTerminal.MultilineWarning -= Terminal_OnMultilineWarning;
            InternalTerminal.Interactive -= OnInteractive;
        }
    }
}
