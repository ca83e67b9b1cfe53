/*
 * Connects a remote PowerShell console to its terminal screen. Connect builds a WinRMConnection
 * from the PowerShell connection and starts a PowerShellSM that is handed this instance.
 * ReceiveData and the public Load, Show and Ask methods publish ConnectingStateModel or
 * TerminalLiveDataModel values, wrapped in JavaObjectWrapper, to two LiveData streams. ReadInput
 * feeds typed input back into the machine's current state, and a command history with a cursor
 * supports previous and next recall. Connect must run before ReadInput or CancelCommand, which use
 * the machine without a null check, and before Load, which reads the host.
 */
using AndroidX.Lifecycle;
using Core.Mobile.Enums;
using Core.Mobile.Interfaces.ViewModel;
using Core.Mobile.Models;
using Core.Mobile.StateMachines;
using Core.Mobile.StateMachines.PowerShellStateMachine;
using Daldevel.NetworkManagement.WinRM;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils.Android;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Client.ViewModels.Sessions
{
    public class PowerShellRemoteConsoleSessionViewModel : ViewModel, IPowerShellRemoteConsoleSessionViewModel
    {
        private readonly SavedStateHandle savedStateHandle;
        /// <summary>
        /// Receives connection progress through PostValue, so it can be fed from any thread.
        /// </summary>
        private readonly MutableLiveData connectingStateLiveData;
        /// <summary>
        /// Receives terminal output and prompt requests, always set on the UI thread.
        /// </summary>
        private readonly MutableLiveData terminalStateLiveData;
        private PowerShellSM powerShellStateMachine;
        /// <summary>
        /// Cursor into the history, ranging from -1 (before the first command) to Count (past the
        /// last one, a fresh line).
        /// </summary>
        private int historyIndex;
        private List<string> commandHistory;

        public PowerShellRemoteConsoleSessionViewModel(SavedStateHandle savedStateHandle)
        {
            this.savedStateHandle = savedStateHandle;
            connectingStateLiveData = new MutableLiveData();
            terminalStateLiveData = new MutableLiveData();
        }

        public string RunningCommandId { get; set; }

        public WinRMConnection WinRmConnection { get; set; }

        public MutableLiveData ConnectingStateLiveData
        {
            get
            {
                return connectingStateLiveData;
            }
        }

        public MutableLiveData TerminalStateLiveData
        {
            get
            {
                return terminalStateLiveData;
            }
        }

        /// <summary>
        /// Guid.Empty after a Connect with no runespace id; null only when no connection exists.
        /// </summary>
        public Guid? RunespaceID
        {
            get
            {
                return WinRmConnection?.runspacepool_id;
            }
        }

        public string SessionID
        {
            get
            {
                return WinRmConnection?.session_id;
            }
        }

        public string ShellID
        {
            get
            {
                return WinRmConnection?.shell_id;
            }
        }

        public List<string> CommandHistory
        {
            get
            {
                return this.commandHistory ?? (this.commandHistory = new List<string>());
            }

            // Puts the index one past the end, so the first Previous call returns the
            // last command; a null value throws here.
            set
            {
                this.commandHistory = value;
                this.historyIndex = this.commandHistory.Count;
            }
        }

        /// <summary>
        /// Errors while closing the shell are logged, not thrown; without a connection this does
        /// nothing.
        /// </summary>
        public void CloseSession()
        {
            try
            {
                WinRmConnection?.close_shell();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
        }

        /// <summary>
        /// Each call replaces the WinRMConnection and the state machine; a null runespace id is
        /// stored as Guid.Empty.
        /// </summary>
        public void Connect(PowerShellConnection powerShellConnection, Guid? runespace_id, string sessionID, string shellID)
        {
            SetupWinRM(powerShellConnection, runespace_id, sessionID, shellID);

            powerShellStateMachine = new PowerShellSM(this);
            powerShellStateMachine.StartStateMachine();
        }

        public void Load(bool showIndicator)
        {
            // showIndicator chooses START_LOADING or RESET_RESET_CURSOR; the text is the
            // connecting label followed by the quoted host.
            JavaObjectWrapper<ConnectingStateModel> message = new JavaObjectWrapper<ConnectingStateModel>
            {
                obj = new ConnectingStateModel((showIndicator ? LoadingState.START_LOADING : LoadingState.RESET_RESET_CURSOR), string.Format("{0} '{1}' ...", UIResources.lblConnectingTo, WinRmConnection.host))
            };

            // Plain PostValue keeps only the latest pending value, so a Load followed quickly by
            // ShowSuccessMessage may reach observers only as SUCCESS.
            this.connectingStateLiveData.PostValue(message);
        }

        public void ShowSuccessMessage()
        {
            JavaObjectWrapper<ConnectingStateModel> message = new JavaObjectWrapper<ConnectingStateModel>
            {
                obj = new ConnectingStateModel(LoadingState.SUCCESS, UIResources.lblSuccess)
            };

            this.connectingStateLiveData.PostValue(message);
        }

        public void ShowErrorMessage(string message, ErrorReason errorReason)
        {
            JavaObjectWrapper<ConnectingStateModel> messageWrapper = new JavaObjectWrapper<ConnectingStateModel>
            {
                obj = new ConnectingStateModel(LoadingState.ERROR, message)
            };

            this.connectingStateLiveData.PostValue(messageWrapper);
        }

        public void ReceiveData(string message, bool newLine, int readonlySection = -1, bool isError = false)
        {
            // Appends Environment.NewLine only when newLine is set, so ("PS>", false) stays "PS>";
            // readonlySection stays -1 unless it is given.
            var messageValue = string.Format("{0}{1}", message, newLine ? Environment.NewLine : string.Empty);

            var terminalLiveDataModelWrapper = new JavaObjectWrapper<TerminalLiveDataModel>
            {
                obj = new TerminalLiveDataModel
                {
                    AskForInput = false,
                    Data = messageValue,
                    ReadonlySection = readonlySection,
                    IsError = isError,
                }
            };

            // Each chunk gets its own SetValue on the UI thread, so unlike PostValue, no chunk is
            // replaced by a later one when several arrive together.
            ApplicationUtils.RunOnUIThread((_) =>
            {
                this.terminalStateLiveData.SetValue(terminalLiveDataModelWrapper);
            });
        }

        /// <summary>
        /// Publishes a model with only IsRestore set; the other fields keep their defaults.
        /// </summary>
        public void RestoreSession()
        {
            var terminalLiveDataModelWrapper = new JavaObjectWrapper<TerminalLiveDataModel>
            {
                obj = new TerminalLiveDataModel
                {
                    IsRestore = true
                }
            };

            ApplicationUtils.RunOnUIThread((_) =>
            {
                this.terminalStateLiveData.SetValue(terminalLiveDataModelWrapper);
            });
        }

        public void AskForPrompt()
        {
            var terminalLiveDataModelWrapper = new JavaObjectWrapper<TerminalLiveDataModel>
            {
                obj = new TerminalLiveDataModel
                {
                    AskForInput = true,
                    Data = null,
                }
            };

            ApplicationUtils.RunOnUIThread((_) =>
            {
                this.terminalStateLiveData.SetValue(terminalLiveDataModelWrapper);
            });
        }

        /// <summary>
        /// Publishes the same model as AskForPrompt: input requested, with no data.
        /// </summary>
        public void AskForCommand()
        {
            var terminalLiveDataModelWrapper = new JavaObjectWrapper<TerminalLiveDataModel>
            {
                obj = new TerminalLiveDataModel
                {
                    AskForInput = true,
                    Data = null,
                }
            };

            ApplicationUtils.RunOnUIThread((_) =>
            {
                this.terminalStateLiveData.SetValue(terminalLiveDataModelWrapper);
            });
        }

        /// <summary>
        /// Cancels only while the machine is in RunCommand, and reports whether it did; any other
        /// state returns false.
        /// </summary>
        public bool CancelCommand()
        {
            if (this.powerShellStateMachine.GetState() is RunCommand state)
            {
                state.CancelCommand();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks backward. With history [a, b] and the cursor at 2, calls return b, then a, then
        /// null with the cursor at -1, after which the next-command call returns a.
        /// </summary>
        public string GetPreviousCommandFromCommandHistory()
        {
            if (historyIndex <= 0)
            {
                historyIndex = -1;
                return null;
            }

            historyIndex--;
            return CommandHistory[historyIndex];
        }

        /// <summary>
        /// Walks forward. Past the last entry it parks the cursor at Count and returns null, so the
        /// following previous-command call yields the last command. On an empty history it always
        /// returns null.
        /// </summary>
        public string GetNextCommandFromCommandHistory()
        {
            if (historyIndex >= CommandHistory.Count - 1)
            {
                historyIndex = CommandHistory.Count;
                return null;
            }

            historyIndex++;
            return CommandHistory[historyIndex];
        }

        /// <summary>
        /// In the AskForCommand state, the input is recorded and then run, followed by "prompt", on
        /// a background task. In any other state it is stored as InputValue before the current
        /// state is released, so that state can read it.
        /// </summary>
        public void ReadInput(string input)
        {
            var state = this.powerShellStateMachine.GetState();

            if (state is AskForCommand askForCommandState)
            {
                // The command is recorded in the history before it runs, whatever its outcome.
                AddCommandHistory(input);

                Task.Run(() =>
                {
                    askForCommandState.RunCommand(input, true);
                    askForCommandState.RunCommand("prompt", false);
                });
            }
            else
            {
                this.powerShellStateMachine.InputValue = input;
                this.powerShellStateMachine.GetState().Release();
            }
        }

        public BaseState GetState()
        {
            return this.powerShellStateMachine?.GetState();
        }

        private void SetupWinRM(PowerShellConnection powerShellConnection, Guid? runespace_id = null, string sessionID = null, string shellID = null)
        {
            WinRmConnection = new WinRMConnection
            {
                authMethod = powerShellConnection.AuthMethod,
                host = powerShellConnection.Host,
                port = powerShellConnection.Port,
                ssl = powerShellConnection.UseSSL,
                login = powerShellConnection.UserName,
                domain = powerShellConnection.Domain,
                password = powerShellConnection.Password,
                runspacepool_id = runespace_id ?? Guid.Empty,
                session_id = sessionID,
                shell_id = shellID
            };
        }

        /// <summary>
        /// Only the empty string is skipped; whitespace and repeated commands are stored. Resetting
        /// the cursor to Count makes the next previous-command call return this input.
        /// </summary>
        private void AddCommandHistory(string input)
        {
            if (input == string.Empty)
            {
                return;
            }

            this.CommandHistory.Add(input);
            this.historyIndex = this.CommandHistory.Count;
        }
    }
}
