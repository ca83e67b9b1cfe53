/*
 * Shows the Mac dialogs behind the shared UI service: error alerts, SQLite and SQL Server logins,
 * VPN prompts, credential pickers, export options and error-report editing. Most methods build a
 * view controller, run it with DialogHelper.RunSheetForController, and turn a DialogResult of OK
 * into output values, reading any other result as cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Foundation;
using CoreGraphics;
using BrightIdeasSoftware;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Forms;
using Client;
using Core;
using TeamPassManagement;
using Daldevel.Controls;

namespace Daldevel.RemoteDesktopManager.Services
{
#region UIService
	public partial class UIService : IUIService
	{
		/// <summary>
		/// A null or empty message shows nothing. The useSilentError argument, when given,
		/// overrides UIManager.UseSilentErrorDialog; silent mode shows SilentErrorViewController
		/// instead of an NSAlert.
		/// </summary>
		public void ShowErrorMessageBox(IWindow parentWindow, string message, bool? useSilentError = null)
		{
			if (string.IsNullOrEmpty(message))
			{
				return;
			}

			message = ExceptionHelper.ReplaceTrueKeyExceptionExceptionMessage(message);

			var boolUseSilentError = Daldevel.RemoteDesktopManager.Managers.UIManager.UseSilentErrorDialog;
			if (useSilentError.HasValue)
			{
				boolUseSilentError = useSilentError.Value;
			}

			if (!boolUseSilentError)
			{
				var nsw = parentWindow != null ? parentWindow.ToNSWindow() : null;

				// Every percent sign is doubled before display, so "50% done" becomes "50%% done".
				NSAlert alert = new NSAlert()
				{
					InformativeText = message.Replace("%", "%%")
				};

				

				// With a parent window the alert is a sheet on it; otherwise it runs app-modal.
				if (nsw != null)
				{
					alert.RunSheetModal(nsw);
				}
				else
				{
					alert.RunModal();
				}
			}
			else
			{
				SilentErrorViewController silent = new SilentErrorViewController(message);

				try
				{
					var result = DialogHelper.RunSheetForController(silent);
				}
				finally
				{
					// Release in finally frees the controller even when running the sheet throws.
					silent.Release();
				}
			}
		}

		#region Login service
		public ILoginResult ShowLogin(IWindow parentWindow, SQLiteConnectionString connectionString)
		{
			// The result starts as a cancel; only an OK from the dialog clears Cancel and copies
			// the password, and RememberCredentials stays false either way.
			var cancelLoginResult = new LoginResult();
			cancelLoginResult.Cancel = true;
			cancelLoginResult.RememberCredentials = false;

		    SQLiteLoginViewController dllg = new SQLiteLoginViewController();

			if (DialogHelper.RunSheetForController(dllg) == DialogResult.OK)
			{
				cancelLoginResult.Cancel = false;
				cancelLoginResult.Password = dllg.Password;
			}

			return cancelLoginResult;
		}

		public ILoginResult ShowLogin(IWindow parentWindow, SQLServerConnectionString connectionString, string userName = null, string database = null, bool userNameEditable = false, bool isOfflinePrompt = false)
		{
			var cancelLoginResult = new LoginResult();
			cancelLoginResult.Cancel = true;
			cancelLoginResult.RememberCredentials = false;
			
			// The dialog is prefilled from the arguments, and on OK the possibly edited user name
			// is returned with the password.
			var sqlDialog = new SQLServerLoginViewController()
			{
				UserName = userName,
				Database = database,
				UserNameEditable = userNameEditable,
				IsOfflinePrompt = isOfflinePrompt
			};
			
            if (DialogHelper.RunSheetForController(sqlDialog) == DialogResult.OK)
			{
				cancelLoginResult.UserName = sqlDialog.UserName;
				cancelLoginResult.Password = sqlDialog.Password;
				cancelLoginResult.Cancel = false;
				cancelLoginResult.RememberCredentials = false;
			}
			
			return cancelLoginResult;
        }

		#endregion

		public void ShowVPNConfirmationAutoCloseDialog(IWindow parentWindow, Connection connection, out bool confirmationOk)
		{
			VPNAutocloseConfirmationViewController dialog = new VPNAutocloseConfirmationViewController(connection);
			
			var result = DialogHelper.RunSheetForController(dialog);
			// Any result other than OK leaves confirmationOk false.
			confirmationOk = result == DialogResult.OK;
		}

		public void ShowWaitingForVpnDialog(int timeout, string informationMessage)
		{
			var dialog = new WaitingForVPNViewController(timeout, informationMessage);

			DialogHelper.RunSheetForController(dialog);
		}

		public void ShowWaitingForAgentDialog()
		{
			var dialog = new WaitingForAgentViewController();

		}

		public string AskChooseCredentialEntry(IWindow parentWindow, Connection[] connections, string path, out bool selectNone, out bool isNewText, bool showRestore = true)
		{
			selectNone = false;
			isNewText = false;
			
			// path is dereferenced here without a null test, so it must not be null. The Select
			// option shows for AWS secret paths, or when showRestore is set and
			// PrivateConnectionManager.IsCurrent is true.
			var selectVisible = path.StartsWith(GlobalConstants.AwsSecretPath) || (showRestore && PrivateConnectionManager.IsCurrent);
			var componentsChanged = !string.IsNullOrEmpty(path) && path.StartsWith(GlobalConstants.AwsSecretPath);
			SelectCredentialViewController select = new SelectCredentialViewController(connections, path, selectVisible, true, true, !componentsChanged);
			var result = DialogHelper.RunSheetForController(select);
			
			// On OK the answer is the chosen connection's CombinedCredentialPath, else the chosen
			// AWS secret, else an empty string; a cancel returns null with selectNone set, so
			// callers can tell cancel (null) from OK with nothing chosen (empty).
			if (result == DialogResult.OK)
			{
				isNewText = select.IsNewText;

				if (select.SelectedConnection != null)
				{
					return select.SelectedConnection.CombinedCredentialPath;
				}
				else if(select.SelectedAwsSecret != null)
				{
					return select.SelectedAwsSecret;
				}
				return string.Empty;
			}

			selectNone = true;
			return null;
        }

		public void ShowExportDialog(object owner, ConnectionType connectionType, Action<IExportModeResult> changeCallback)
		{
			SelectExportModeViewController dialog = new SelectExportModeViewController(connectionType);

			// The callback gets the chosen file name and reads IncludeCredentials and MasterKey
			// from the dialog at that moment; an owner that is not an NSObject is passed as null.
			var _ = DialogHelper.RunSheetForController(dialog, owner as NSObject, file =>
			{
				changeCallback((new ExportModeResult()
				{
					Canceled = false,
					FileName = file,
					IncludeCredentials = dialog.IncludeCredentials,
					MasterKey = dialog.MasterKey
				}));
			});
		}

		public ConnectionEntryIndex ShowSelectTrueKeyEntryDialog(CredentialsConnection selectedTrueKeyEntry)
		{
			var dialog = new SelectTrueKeyEntryViewController(selectedTrueKeyEntry);

			return dialog.SelectedEntry;
		}

		public void OpenSelectFromListDialog(StringValue[] items, string sAll, string sSelectItemsToDoAction, string sDialogTitle, string sHeaderColumnTitle, bool bShowInfo, SplitItem[] splits, ListObjectViewOption flags = ListObjectViewOption.INITWORD_SELECT_ALL | ListObjectViewOption.CHARS_AS_SELETION)
		{
            var dialog = new SelectFromListViewController(items, sAll, sSelectItemsToDoAction, sDialogTitle, sHeaderColumnTitle, bShowInfo, splits, flags);
			// Double-clicking a list item closes the dialog.
			dialog.ListView.DoubleClickItemEvent += (sender, e) => dialog.Close();
		}

		public void ShowEmailError(EmailInfo email)
		{
			var parentWindow = MainWindowController != null ? MainWindowController.Window : null;
			// SendErrorReport gets an editor callback that shows the message view as a sheet on
			// the parent it receives, returning the edited info on OK and the unchanged emailInfo
			// otherwise.
			Daldevel.RemoteDesktopManager.Managers.UIManager.SendErrorReport(parentWindow, email, (parent, emailInfo) =>
			{
				RDMOSendErrorMessageViewController messageView = new RDMOSendErrorMessageViewController();

				messageView.LoadInControls(emailInfo);
				DialogResult dialogResult = DialogHelper.RunSheetForController(messageView, parent);
				if (dialogResult == DialogResult.OK)
				{
					return messageView.SaveFromControls();
				}
				return emailInfo;
			});
		}
		private NSWindowController MainWindowController
		{
			get
			{
				// Read through the app delegate on every access, so it follows whichever main
				// window controller is current and may be null.
				return App.GetInstance().Delegate.MainWindowController;
			}
		}

		public Connection AskSelectCredential(Connection[] connections, string path, bool doNotSelectCredentail)
		{
			if (path.StartsWith(GlobalConstants.AwsSecretPath, StringComparison.InvariantCulture))
			{
				// Removes every occurrence of the AWS secret prefix, so the prefix followed by
				// "db" becomes just "db" before the dialog sees it.
				path = path.Replace(GlobalConstants.AwsSecretPath, string.Empty);
			}
			
			// && binds tighter than ||, so this is (doNotSelectCredentail and
			// PrivateConnectionManager.IsCurrent) or a non-empty path starting with the AWS
			// prefix.
			var selectVisible = doNotSelectCredentail && PrivateConnectionManager.IsCurrent || (!String.IsNullOrEmpty(path) && path.StartsWith(GlobalConstants.AwsSecretPath, StringComparison.InvariantCulture));
			SelectCredentialViewController select = new SelectCredentialViewController(connections, null, path, selectVisible, true, true, true);
			var result = DialogHelper.RunSheetForController(select);

			if (result == DialogResult.OK)
			{
				return select.SelectedConnection;
			}
			return null;
        }

		public Connection AskSelectCredential(Extensions.WorkspaceConnection[] connections, string path, bool doNotSelectCredentail)
        {
            // Same as the overload above but for workspace connections: the AWS prefix is not
            // stripped and a five-argument dialog constructor is used.
            var selectVisible = doNotSelectCredentail && PrivateConnectionManager.IsCurrent || (!String.IsNullOrEmpty(path) && path.StartsWith(GlobalConstants.AwsSecretPath));
            SelectCredentialViewController select = new SelectCredentialViewController(connections, null, path, selectVisible, true);

            var result = DialogHelper.RunSheetForController(select);

            if (result == DialogResult.OK)
			{
				return select.SelectedConnection;
			}

			return null;
        }
		
		public IEnumerable<Connection> FindEmbeddedContainerViewByConnection(Connection connection)
		{
			// Keeps active containers whose connection has the argument's ID and that report
			// IsConnected; each such container must implement IFormConnectionContainer or the cast
			// throws. ToList takes a snapshot.
			IEnumerable<IEmbeddedContainerView> containers = EmbeddedViewManager
				.Instance
				.ActiveContainerByConnections
				.Where(ce => 
				{
					if (ce.Connection != null)
					{
						if (ce.Connection.ID == connection.ID)
						{
							return ((IFormConnectionContainer) ce).IsConnected;
						}
					}

					return false;
				})
				.ToList();

			if (containers != null)
			{
				// One entry per matching container, so a connection open in two containers appears
				// twice.
				List<Connection> connections = new List<Connection>(containers.Count()); 
				foreach (var container in containers)
				{
					connections.Add(container.Connection);
				}
				return connections;
			}

			return  null;
		}
	}

#endregion
}
