/*
 * Builds, on first request, one ActionState for each of a set of actions: add data entry or
 * document, switch to the all-connections view, cancel a request, copy fields to the clipboard,
 * paste, and view connection history. Every getter follows the same steps: it reads a static
 * field, creates the state only if that field is null, stores it and returns it, so later calls
 * get the same instance. Each state may carry a Visible and an Enabled predicate, both called with
 * a source and a states object, and a Command called with the source alone. The predicates chain
 * their checks with short-circuit &&, so the order of the checks decides which calls run at all.
 * Some copy commands hand work to ActionManager on a thread-pool task when the credential type is
 * KeePassXC and run it inline otherwise.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using System;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionStateManager
    {
        /// <summary>
        /// Shown only while AreDataEntriesAvailable returns false, and enabled only when all four
        /// Enabled checks hold. Running it asks ActionManager to add an entry of the DataEntry
        /// type, with null as the third argument.
        /// </summary>
        public static Client.Views.Controls.ActionState AddDataEntryState
        {
            get
            {
                // The field is copied into a local, and a new state is built only when that local
                // is null. The first call pays for building the delegates and every later call
                // returns the stored instance unchanged.
                var state = addDataEntryState;

                if (state == null)
                {
                    // The target-typed new creates an ActionState. Only the members set in this
                    // initializer are assigned here. Any member left out keeps whatever
                    // ActionState gives it by default.
                    state = new() 
                    {
                        Visible = (source, states) =>
                        {
                            // The result is negated, so the action is hidden as soon as
                            // AreDataEntriesAvailable reports true for these states.
                            return !AreDataEntriesAvailable(states);
                        },

                        Enabled = (source, states) =>
                        {
                            // The && chain stops at the first false term. For example, if
                            // AllowEnabledEvenOffline returns false, states.Engine.DefaultEngine
                            // is never read and the private-vault policy check never runs.
                            return AllowEnabledEvenOffline(states)
                                && states.Engine.DefaultEngine.IsOnlineOrWritableOffline
                                && states.CanAdd
                                && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine);
                        },

                        Command = (source) =>
                        {
                            ActionManager.AddEntry(source, AddConnectionType.DataEntry, null);
                        }
                    };

                    // Storing the state before returning is what makes the cached path above
                    // succeed on the next call.
                    addDataEntryState = state;
                }

                return state;
            }
        }

        /// <summary>
        /// Built the same way as AddDataEntryState, with two differences: it tests
        /// AreDocumentsAvailable for visibility and AllowEnabled, not AllowEnabledEvenOffline, as
        /// the first Enabled check.
        /// </summary>
        public static Client.Views.Controls.ActionState AddDocumentEntryState
        {
            get
            {
                var state = addDocumentEntryState;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            return !AreDocumentsAvailable(states);
                        },

                        Enabled = (source, states) =>
                        {
                            return AllowEnabled(states)
                                && states.Engine.DefaultEngine.IsOnlineOrWritableOffline
                                && states.CanAdd
                                && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine);
                        },

                        Command = (source) =>
                        {
                            // AddConnectionType.Docment is used exactly as the enum member is
                            // spelled. The null third argument matches the data-entry action.
                            ActionManager.AddEntry(source, AddConnectionType.Docment, null);
                        }
                    };

                    addDocumentEntryState = state;
                }

                return state;
            }
        }

        /// <summary>
        /// Only a Command is assigned, so this state's Visible and Enabled keep the ActionState
        /// defaults.
        /// </summary>
        public static Client.Views.Controls.ActionState AllConnectionState
        {
            get
            {
                var state = allConnectionState;

                if (state == null)
                {
                    state = new()
                    {
                        Command = (source) =>
                        {
                            // The command changes UIManager.ViewMode and nothing else. Anything
                            // that follows from the view change is left to UIManager.
                            UIManager.ViewMode = ViewMode.All;
                        }
                    };

                    allConnectionState = state;
                }

                return state;
            }
        }

        /// <summary>
        /// Visible only when states.CanCancelPam is true. No Enabled predicate is set, so
        /// enablement falls back to the ActionState default.
        /// </summary>
        public static Client.Views.Controls.ActionState CancelRequestState
        {
            get
            {
                var state = cancelRequestState;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            return states.CanCancelPam;
                        },

                        Command = (source) =>
                        {
                            // The request is cancelled for source.CurrentConnection, which is read
                            // when the command runs, not when the state is built.
                            PamVaultManager.CancelRequest(source.CurrentConnection);
                        }
                    };

                    cancelRequestState = state;
                }

                return state;
            }
        }

        /// <summary>
        /// This state has predicates but no Command. It is hidden for PAM entries, and
        /// AllowEnabledEvenOffline alone decides whether it is enabled.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardState
        {
            get
            {
                var state = clipboardState;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            return !states.IsPam;
                        },

                        Enabled = (source, states) =>
                        {
                            return AllowEnabledEvenOffline(states);
                        }
                    };

                    clipboardState = state;
                }

                return state;
            }
        }

        /// <summary>
        /// The first of three custom clipboard slots, which differ only in the text and password
        /// properties they read and the index they pass. The slot is visible only when there is a
        /// connection, its text is non-empty, it is allowed as a password, and the mode is not
        /// limited.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardCustom1State
        {
            get
            {
                var state = clipboardCustom1State;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            // The password term only matters when the slot is marked as a
                            // password. For example, with CustomClipboard1IsPassword false the
                            // parenthesis is true and ClipboardCustomCanCopyPassword is skipped.
                            // With it true, that call alone decides this term.
                            return states.HasConnection
                                && !string.IsNullOrEmpty(states.CustomClipboard1Text)
                                && (!states.CustomClipboard1IsPassword || ClipboardCustomCanCopyPassword(states))
                                && IsNotLimitedMode(states);
                        },

                        Command = (source) =>
                        {
                            // The index passed is zero-based, so slot 1 sends 0. If
                            // ConnectionTypeManager.Find returns null, the null-conditional call
                            // does nothing and no error is raised.
                            ConnectionTypeManager.Find(source.CurrentConnection)?.ExecuteCustomClipboard(source.CurrentConnection, 0); //1
                        }
                    };

                    clipboardCustom1State = state;
                }

                return state;
            }
        }

        /// <summary>
        /// The second custom clipboard slot. It reads the CustomClipboard2 text and password flag,
        /// and passes index 1.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardCustom2State
        {
            get
            {
                var state = clipboardCustom2State;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            return states.HasConnection
                                && !string.IsNullOrEmpty(states.CustomClipboard2Text)
                                && (!states.CustomClipboard2IsPassword || ClipboardCustomCanCopyPassword(states))
                                && IsNotLimitedMode(states);
                        },

                        Command = (source) =>
                        {
                            // Passes index 1 for the second slot. A null result from Find skips
                            // the call.
                            ConnectionTypeManager.Find(source.CurrentConnection)?.ExecuteCustomClipboard(source.CurrentConnection, 1); //2
                        }
                    };

                    clipboardCustom2State = state;
                }

                return state;
            }
        }

        /// <summary>
        /// The third custom clipboard slot. It reads the CustomClipboard3 text and password flag,
        /// and passes index 2.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardCustom3State
        {
            get
            {
                var state = clipboardCustom3State;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            return states.HasConnection
                                && !string.IsNullOrEmpty(states.CustomClipboard3Text)
                                && (!states.CustomClipboard3IsPassword || ClipboardCustomCanCopyPassword(states))
                                && IsNotLimitedMode(states);
                        },

                        Command = (source) =>
                        {
                            // Passes index 2 for the third slot. A null result from Find skips the
                            // call.
                            ConnectionTypeManager.Find(source.CurrentConnection)?.ExecuteCustomClipboard(source.CurrentConnection, 2); //3
                        }
                    };

                    clipboardCustom3State = state;
                }

                return state;
            }
        }

        /// <summary>
        /// The first of three custom-field copy actions. Visibility reads the connection's
        /// MetaInformation: the field value from GetCustomField1ValueOrSensitive must be non-empty,
        /// and a hidden field additionally needs ClipboardCustomFieldCanCopy to pass.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardCustomField1State
        {
            get
            {
                var state = clipboardCustomField1State;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            // HasConnection is evaluated first, so the MetaInformation calls on
                            // states.CurrentConnection run only when it is true.
                            return states.HasConnection
                                && !string.IsNullOrEmpty(states.CurrentConnection.MetaInformation.GetCustomField1ValueOrSensitive())
                                && (!states.CurrentConnection.MetaInformation.CustomField1Hidden || ClipboardCustomFieldCanCopy(states))
                                && IsNotLimitedMode(states);
                        },

                        Command = (source) =>
                        {
                            // Field 1 maps to index 0. The engine passed along is whatever
                            // EngineCurrencyManager.EngineOrDefault returns for the current
                            // connection.
                            ActionManager.CopyCustomField(source.CurrentConnection, 0, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection));
                        }
                    };

                    clipboardCustomField1State = state;
                }

                return state;
            }
        }

        /// <summary>
        /// Same checks as field 1, but reading the CustomField2 value and hidden flag.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardCustomField2State
        {
            get
            {
                var state = clipboardCustomField2State;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            return states.HasConnection
                                && !string.IsNullOrEmpty(states.CurrentConnection.MetaInformation.GetCustomField2ValueOrSensitive())
                                && (!states.CurrentConnection.MetaInformation.CustomField2Hidden || ClipboardCustomFieldCanCopy(states))
                                && IsNotLimitedMode(states);
                        },

                        Command = (source) =>
                        {
                            // Field 2 maps to index 1, with the engine resolved for the current
                            // connection.
                            ActionManager.CopyCustomField(source.CurrentConnection, 1, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection));
                        }
                    };

                    clipboardCustomField2State = state;
                }

                return state;
            }
        }

        /// <summary>
        /// Same checks as field 1, but reading the CustomField3 value and hidden flag.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardCustomField3State
        {
            get
            {
                var state = clipboardCustomField3State;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            return states.HasConnection
                                && !string.IsNullOrEmpty(states.CurrentConnection.MetaInformation.GetCustomField3ValueOrSensitive())
                                && (!states.CurrentConnection.MetaInformation.CustomField3Hidden || ClipboardCustomFieldCanCopy(states))
                                && IsNotLimitedMode(states);
                        },

                        Command = (source) =>
                        {
                            // Field 3 maps to index 2, with the engine resolved for the current
                            // connection.
                            ActionManager.CopyCustomField(source.CurrentConnection, 2, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection));
                        }
                    };

                    clipboardCustomField3State = state;
                }

                return state;
            }
        }

        /// <summary>
        /// StatesCanCopyDomain decides visibility, and CurrentConnectionSupported decides
        /// enablement. The command copies the domain using the engine resolved for the current
        /// connection.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardDomainState
        {
            get
            {
                var state = clipboardDomainState;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            return StatesCanCopyDomain(states);
                        },

                        Enabled = (source, states) =>
                        {
                            return states.CurrentConnectionSupported;
                        },

                        Command = (source) =>
                        {
                            ActionManager.CopyDomain(source.CurrentConnection, EngineCurrencyManager.EngineOrDefault(source.CurrentConnection));
                        }
                    };

                    clipboardDomainState = state;
                }

                return state;
            }
        }

        /// <summary>
        /// Visibility rules out data entries, root selection, documents, contacts, session script
        /// tools and playlists. It then requires a connection with a non-empty Host and a non-empty
        /// CurrentConnections list.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardHostState
        {
            get
            {
                var state = clipboardHostState;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            // ActionManager.CanCopyHostName is the last term, so it is called only
                            // after every earlier condition has passed.
                            return !states.IsDataEntry
                                && !states.IsRootSelected
                                && !states.IsDocument
                                && !states.IsContact
                                && !states.IsSessionScriptTools
                                && states.HasConnection
                                && !string.IsNullOrEmpty(states.Connection.Host)
                                && !states.IsPlayList
                                && !states.CurrentConnections.IsNullOrEmpty()
                                && IsActionAllowedByCheckOut(states)
                                && AllowEnabledEvenOffline(states)
                                && ActionManager.CanCopyHostName(states.CurrentConnections);
                        },

                        Enabled = (source, s) =>
                        {
                            // The states parameter is named s here; it is the same argument the
                            // other predicates receive.
                            return s.CurrentConnectionSupported;
                        },

                        Command = (source) =>
                        {
                            // The host names of every connection in source.CurrentConnections are
                            // passed, even though visibility checks only the Host of
                            // states.Connection.
                            ActionManager.CopyHostName(source.CurrentConnections);
                        }
                    };

                    clipboardHostState = state;
                }

                return state;
            }
        }

        /// <summary>
        /// The command takes one of three routes: the PAM vault, a background task for KeePassXC
        /// credentials, or a direct call for everything else.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardPasswordState
        {
            get
            {
                var state = clipboardPasswordState;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            // && binds tighter than ||, so this reads as (DualCopyAction &&
                            // StatesCanCopyPassword) || CanCopyPasswordPam. For example, with
                            // DualCopyAction false and CanCopyPasswordPam true, the action is
                            // still visible.
                            return DualCopyAction && StatesCanCopyPassword(states) || states.CanCopyPasswordPam;
                        },

                        Enabled = (source, states) =>
                        {
                            return AllowEnabledEvenOffline(states);
                        },

                        Command = (source) =>
                        {
                            var connection = source.CurrentConnection;

                            // The PAM check comes first, so a PAM-type connection never reaches
                            // the KeePassXC branch. The PAM copy is given
                            // CurrentConnectionWithGroup, not the plain connection.
                            if (ConnectionDefinitionManager.IsPamType(connection, false))
                            {
                                PamVaultManager.CopyPassword(source.CurrentConnectionWithGroup);
                            }
                            else if (connection?.Credentials.CredentialType == CredentialResolverConnectionType.KeePassXC)
                            {
                                // The copy runs on a thread-pool task that nobody awaits, so the
                                // command returns at once. Exceptions are caught inside the task
                                // and logged at debug level, because no caller will ever observe
                                // them.
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        ActionManager.CopyPassword(connection);
                                    }
                                    catch (Exception e)
                                    {
                                        LogManager.LogDebug(e);
                                    }
                                });
                            }
                            else
                            {
                                // This branch also runs when connection is null. A null connection
                                // makes the KeePassXC comparison false, and the copy then happens
                                // synchronously on the calling thread.
                                ActionManager.CopyPassword(connection);
                            }
                        }
                    };

                    clipboardPasswordState = state;
                }

                return state;
            }
        }

        /// <summary>
        /// Needs a single selection with a connection that either can open a URL or has a non-empty
        /// WebBrowserUrl. It must also pass the check-out rule and ActionManager.CanCopyUrl for the
        /// single connection.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardUrlState
        {
            get
            {
                var state = clipboardUrlState;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            return states.IsSingle && states.HasConnection
                                && (states.CanOpenUrl || !string.IsNullOrEmpty(states.Connection.WebBrowserUrl))
                                && IsActionAllowedByCheckOut(states)
                                && ActionManager.CanCopyUrl(states.SingleConnection);
                        },

                        Enabled = (source, states) =>
                        {
                            return states.CurrentConnectionSupported;
                        },

                        Command = (source) =>
                        {
                            // The copy uses source.CurrentConnection, while the visibility check
                            // used states.SingleConnection.
                            ActionManager.CopyUrl(source.CurrentConnection);
                        }
                    };

                    clipboardUrlState = state;
                }

                return state;
            }
        }

        /// <summary>
        /// Shown only when DualCopyAction is set and StatesCanCopyUsername passes. It is enabled
        /// only when the engine is ready or offline, the mode is not limited, and the repository is
        /// not locked.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardUserNameState
        {
            get
            {
                var state = clipboardUserNameState;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            return DualCopyAction && StatesCanCopyUsername(states);
                        },

                        Enabled = (source, states) =>
                        {
                            return states.Engine.IsReadyOrOffline && IsNotLimitedMode(states) && !RepositoryManager.IsLocked;
                        },

                        Command = (source) =>
                        {
                            var connection = source.CurrentConnection;

                            // Same split as the password copy, without a PAM branch: KeePassXC
                            // credentials are copied on a background task with debug logging, and
                            // all others are copied inline.
                            if (connection?.Credentials.CredentialType == CredentialResolverConnectionType.KeePassXC)
                            {
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        ActionManager.CopyUserName(connection);
                                    }
                                    catch (Exception e)
                                    {
                                        LogManager.LogDebug(e);
                                    }
                                });
                            }
                            else
                            {
                                ActionManager.CopyUserName(connection);
                            }
                        }
                    };

                    clipboardUserNameState = state;
                }

                return state;
            }
        }

        /// <summary>
        /// Visible always returns false, so this action is never shown. Its Enabled predicate and
        /// Command are still built and cached like the others.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardUserNameAndPasswordState
        {
            get
            {
                var state = clipboardUserNameAndPasswordState;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            return false;
                        },

                        Enabled = (source, states) =>
                        {
                            return states.CurrentConnectionSupported
                                && states.Engine.IsReadyOrOffline
                                && IsNotLimitedMode(states)
                                && !RepositoryManager.IsLocked;
                        },

                        Command = (source) =>
                        {
                            // This action uses CurrentConnectionWithGroup, while the separate
                            // username and password actions use CurrentConnection.
                            var connection = source.CurrentConnectionWithGroup;

                            if (connection?.Credentials.CredentialType == CredentialResolverConnectionType.KeePassXC)
                            {
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        // The engine comes from the same connection, and the last
                                        // argument is false on both the background and the inline
                                        // path.
                                        ActionManager.CopyUserNameAndPassword(connection, EngineCurrencyManager.EngineOrDefault(connection), false);
                                    }
                                    catch (Exception e)
                                    {
                                        LogManager.LogDebug(e);
                                    }
                                });
                            }
                            else
                            {
                                ActionManager.CopyUserNameAndPassword(connection, EngineCurrencyManager.EngineOrDefault(connection), false);
                            }
                        }
                    };

                    clipboardUserNameAndPasswordState = state;
                }

                return state;
            }
        }

        public static Client.Views.Controls.ActionState ClipboardPasteState
        {
            get
            {
                var state = clipboardPasteState;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            return !states.IsPam;
                        },

                        Enabled = (source, states) =>
                        {
                            // Paste is disabled in the favorites, SELROVIA and opened-connection views
                            // and while offline. The import right may be bypassed in the private
                            // vault, but only when the policy does not disable import there.
                            return IsNotLimitedMode(states)
                                && ConnectionManager.IsReady
                                && !FavoriteManager.IsCurrent
                                && !SELROVIAConnectionManager.IsCurrent
                                && !OpenedConnectionManager.IsCurrent
                                && !OfflineManager.IsOffline
                                && states.Engine.Security.EnableAdd(states.ConnectionWithGroup, states.IsRootSelected)
                                && (states.Engine.Role.CanImport || PrivateConnectionManager.IsCurrent)
                                && (!RepositoryManager.IsNoneRepositoryCurrent || PrivateConnectionManager.IsCurrent)
                                && (!PolicyManager.Policy.DisableImportInPrivateVault || !PrivateConnectionManager.IsCurrent)
                                && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(states.Engine);
                        },

                        Command = (source) =>
                        {
                            // The paste targets source.CurrentGroup. A non-null result triggers a
                            // connection refresh with both flags false; a null result skips the
                            // refresh.
                            var result = ClipboardManager.Paste(source.CurrentGroup);

                            if (result != null)
                                ActionManager.RefreshConnections(false, false);
                        }
                    };

                    clipboardPasteState = state;
                }

                return state;
            }
        }

        /// <summary>
        /// Visible only when the role allows viewing history for states.Connection and the data
        /// source log supports version history.
        /// </summary>
        public static Client.Views.Controls.ActionState ViewConnectionHistoryState
        {
            get
            {
                var state = viewConnectionHistoryState;

                if (state == null)
                {
                    state = new()
                    {
                        Visible = (source, states) =>
                        {
                            return states.Engine.Role.CanViewConnectionHistory(states.Connection) && states.Engine.DataSource.Log.IsVersionHistorySupported;
                        },

                        Enabled = (source, states) =>
                        {
                            // The first parenthesis groups (IsSingle && HasConnection),
                            // IsGroupSelected and IsRootSelected, so any one of them is enough. In
                            // a private vault the private-vault engine's log must also support
                            // version history; for example, if it does not, the action stays
                            // disabled.
                            return (states.IsSingle && states.HasConnection || states.IsGroupSelected || states.IsRootSelected)
                                 && !states.Engine.IsOffline
                                 && (!IsPrivateVault(states) || EngineCurrencyManager.PrivateVaultEngine.DataSource.Log.IsVersionHistorySupported)
                                 && IsNotLimitedMode(states);
                        },

                        Command = (source) =>
                        {
                            // Root selection is read from source.IsConnectionRootSelected here,
                            // while Enabled tested states.IsRootSelected. The root path passes the
                            // root connection with false, and any other selection passes
                            // CurrentConnectionWithGroup with true.
                            if (source.IsConnectionRootSelected)
                            {
                                ActionManager.ViewConnectionHistory(RootConnectionManager.RootConnection, false);
                            }
                            else
                            {
                                ActionManager.ViewConnectionHistory(source.CurrentConnectionWithGroup, true);
                            }
                        }
                    };

                    viewConnectionHistoryState = state;
                }

                return state;
            }
        }
    }
}
