using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Runs view controllers as dialogs, the open and save panels, and alerts. An alert's answer
	/// is the button that closed it: the first gives OK, the second Cancel, the third Abort and so
	/// on down DialogResult. A panel calls its callback only when the user confirms a choice.
	/// </summary>
	public static partial class DialogHelper
	{
		#region Dialogs

		/// <summary>
		/// The modal session of the dialog running now, if any.
		/// </summary>
		public static nint ModalSession { get; private set; }

		public static bool HasModalSession => ModalSession != IntPtr.Zero;

		public static DialogResult RunSheetForController(this BaseViewController controller)
		{
			return RunSheetForController(controller, false);
		}

		/// <summary>
		/// As a sheet over the key window, or as a window of its own.
		/// </summary>
		public static DialogResult RunSheetForController(this BaseViewController controller, bool isSheet)
		{
			return RunSheetForController(controller, isSheet ? NSApplication.SharedApplication.KeyWindow : null);
		}

		/// <summary>
		/// Shows the controller in a dialog, as a sheet over the parent window when there is one,
		/// and waits until a button closes it; the answer is the button that did.
		/// </summary>
		public static DialogResult RunSheetForController(this BaseViewController controller, NSWindow parent)
		{
			// The dialog ends its sheet itself when it closes (DialogWindowController.CloseModal).
			var dialog = GetDialogWindowForViewController(controller, parent != null);
			if (parent != null)
			{
				NSApplication.SharedApplication.BeginSheet(dialog.Window, parent);
			}
			ModalSession = dialog.Window.Handle;
			NSApplication.SharedApplication.RunModalForWindow(dialog.Window);
			ModalSession = IntPtr.Zero;
			controller.DialogHost = null;
			dialog.Release();
			return dialog.Result;
		}

		/// <summary>
		/// With returnResult the dialog runs modally and its answer is returned; without, it is shown
		/// as a non-modal sheet and the answer is None.
		/// </summary>
		public static DialogResult RunSheetForController(this BaseViewController controller, NSWindow parent = null, bool returnResult = true)
		{
			if (returnResult)
			{
				return RunSheetForController(controller, parent);
			}
			RunNonModalSheetForController(controller, parent, null);
			return DialogResult.None;
		}

		/// <summary>
		/// Shows the controller as a sheet over the parent window and returns at once; closed
		/// gets the button that closed it.
		/// </summary>
		public static void RunNonModalSheetForController(BaseViewController controller, NSWindow parent, Action<DialogResult> closed)
		{
			var dialog = GetDialogWindowForViewController(controller, parent != null);
			dialog.DialogWillClose += () =>
			{
				controller.DialogHost = null;
				closed?.Invoke(dialog.Result);
			};
			if (parent != null)
			{
				NSApplication.SharedApplication.BeginSheet(dialog.Window, parent);
			}
			else
			{
				dialog.ShowWindow(controller);
			}
		}

		#endregion

		#region Panels

		/// <summary>
		/// The extensions a panel accepts, from filters written as extensions ("kdbx", "*.trp")
		/// or as "Name (*.a;*.b)|*.a;*.b"; none (any file) when the filters name none.
		/// </summary>
		internal static string[] GetAllowedFileTypes(string[] filters)
		{
			var types = (filters ?? Array.Empty<string>())
				.Where(filter => !string.IsNullOrEmpty(filter))
				.SelectMany(filter => (filter.Contains('|') ? filter.Substring(filter.IndexOf('|') + 1) : filter).Split(';', '|'))
				.Select(pattern => pattern.Trim().TrimStart('*', '.'))
				.Where(type => type.Length > 0 && type != "*" && !type.Contains(' '))
				.Distinct()
				.ToArray();
			return types.Length > 0 ? types : null;
		}

		public static void ShowOpenPanel(string[] extensions, bool multiselect, Action<string[]> openPanelResult, bool asynchronous = true, bool resolveAliases = true)
		{
			ShowOpenPanel(extensions, multiselect, false, false, true, string.Empty, openPanelResult, asynchronous, resolveAliases);
		}

		public static void ShowOpenPanel(string[] extensions, bool multiselect, bool canCreateDirectories, bool canChooseDirectories, bool canChooseFiles, string directory, Action<string[]> openPanelResult, bool asynchronous = true, bool resolveAliases = true)
		{
			var panel = new NSOpenPanel
			{
				AllowsMultipleSelection = multiselect,
				CanCreateDirectories = canCreateDirectories,
				CanChooseDirectories = canChooseDirectories,
				CanChooseFiles = canChooseFiles,
				ResolvesAliases = resolveAliases,
				AllowedFileTypes = GetAllowedFileTypes(extensions),
			};
			if (!string.IsNullOrEmpty(directory))
			{
				panel.Directory = directory;
			}

			Run(panel, asynchronous, () => openPanelResult?.Invoke(panel.Urls.Select(url => url.Path).ToArray()));
		}

		/// <summary>
		/// Opens at startPath (the last folder when empty) and runs modally: the choice is handed on before the
		/// call returns.
		/// </summary>
		public static void ShowOpenPanel(string[] extensions, bool multiselect, Action<string[]> openPanelResult, string startPath)
		{
			ShowOpenPanel(extensions, multiselect, false, false, true, startPath, openPanelResult, false);
		}

		public static void ShowOpenDirectoryPanel(bool multiselect, bool canCreateDirectories, Action<string[]> openPanelResult, string directory = null, bool asynchronous = true)
		{
			ShowOpenPanel(null, multiselect, canCreateDirectories, true, false, directory, openPanelResult, asynchronous);
		}

		public static void ShowOpenDirectoryPanel(bool multiselect, bool canCreateDirectories, Action<string[]> openPanelResult, string directory, bool asynchronous, bool resolveAliases)
		{
			ShowOpenPanel(null, multiselect, canCreateDirectories, true, false, directory, openPanelResult, asynchronous, resolveAliases);
		}

		public static void ShowSavePanel(string[] extensions, string defaultFileName, bool allowOtherExtensions, bool canCreateDirectories, Action<string> fileSelectCallback, bool asynchronous = true, NSWindow parentWindow = null)
		{
			var panel = new NSSavePanel
			{
				AllowedFileTypes = GetAllowedFileTypes(extensions),
				AllowsOtherFileTypes = allowOtherExtensions,
				CanCreateDirectories = canCreateDirectories,
				NameFieldStringValue = defaultFileName ?? string.Empty,
			};

			Run(panel, asynchronous, () => fileSelectCallback?.Invoke(panel.Url?.Path), parentWindow);
		}

		/// <summary>
		/// The chosen path, or null when the panel was cancelled.
		/// </summary>
		public static string ShowSavePanel(string[] extensions, string defaultFileName, bool allowOtherExtensions, bool canCreateDirectories, NSWindow parentWindow = null)
		{
			string path = null;
			ShowSavePanel(extensions, defaultFileName, allowOtherExtensions, canCreateDirectories, file => path = file, false, parentWindow);
			return path;
		}

		/// <summary>
		/// A synchronous panel runs modally; an asynchronous one runs as a sheet over the parent
		/// (or key) window, or on its own, and answers later.
		/// </summary>
		private static void Run(NSSavePanel panel, bool asynchronous, Action confirmed, NSWindow parentWindow = null)
		{
			if (!asynchronous)
			{
				if (panel.RunModal() == (nint)NSModalResponse.OK)
				{
					confirmed();
				}
				return;
			}

			Action<nint> completed = result =>
			{
				if (result == (nint)NSModalResponse.OK)
				{
					confirmed();
				}
			};
			var window = parentWindow ?? NSApplication.SharedApplication.KeyWindow;
			if (window != null)
			{
				panel.BeginSheet(window, completed);
			}
			else
			{
				panel.Begin(completed);
			}
		}

		#endregion

		#region Alerts

		public static DialogResult RunAlert(NSAlertStyle style, string message, string button1Text, string button2Text)
		{
			return RunAlertForWindow(null, style, message, button1Text, button2Text);
		}

		public static DialogResult RunAlert(NSAlertStyle style, string message, string button1Text, string button2Text, string button3Text, params string[] otherButtonTexts)
		{
			return Run(null, CreateAlert(style, message, null, new[] { button1Text, button2Text, button3Text }.Concat(otherButtonTexts).ToArray()));
		}

		public static DialogResult RunAlertSheet(NSAlertStyle style, string message, string button1Text, string button2Text, string button3Text, string informativeText, IImage symbol)
		{
			return RunAlertForWindow(NSApplication.SharedApplication.KeyWindow, style, message, button1Text, button2Text, button3Text, informativeText, symbol);
		}

		public static DialogResult RunAlertForWindow(NSWindow window, NSAlertStyle style, string message, string button1Text = null, string button2Text = null, string informativeText = null)
		{
			return Run(window, CreateAlert(style, message, informativeText, button1Text, button2Text));
		}

		public static DialogResult RunAlertForWindow(NSWindow window, NSAlertStyle style, string message, string button1Text, string button2Text, string button3Text, string informativeText, IImage symbol)
		{
			var alert = CreateAlert(style, message, informativeText, button1Text, button2Text, button3Text);
			if (symbol != null)
			{
				alert.Icon = NSImage.ImageNamed(symbol.ImageName);
			}
			return Run(window, alert);
		}

		public static DialogResult Alert(string message)
		{
			return ShowMessage(message, NSAlertStyle.Warning);
		}

		public static DialogResult ShowMessage(string message, NSAlertStyle style = NSAlertStyle.Informational)
		{
			return RunAlertForWindow(null, style, message);
		}

		public static DialogResult ShowMessage(string message, string informativeText, NSAlertStyle style = NSAlertStyle.Informational)
		{
			return RunAlertForWindow(null, style, message, null, null, informativeText);
		}

		public static DialogResult ShowMessage(string message, string informativeText, NSWindow window)
		{
			return RunAlertForWindow(window, NSAlertStyle.Informational, message, null, null, informativeText);
		}

		public static DialogResult ShowMessage(string message, NSWindow window)
		{
			return RunAlertForWindow(window, NSAlertStyle.Informational, message);
		}

		public static DialogResult ShowMessage(NSWindow window, string message, NSAlertStyle style = NSAlertStyle.Informational)
		{
			return RunAlertForWindow(window, style, message);
		}

		/// <summary>
		/// An informational alert whose second button runs the action.
		/// </summary>
		public static void ShowMessageWithAction(string message, string informativeText, NSAlertStyle style, string actionButtonText, EventHandler action)
		{
			if (RunAlertForWindow(null, style, message, UIResources.butOk, actionButtonText, informativeText) == DialogResult.Cancel)
			{
				action?.Invoke(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// True once the user has acknowledged the error.
		/// </summary>
		public static bool ShowErrorMessage(string message, string informativeText = null, NSAlertStyle style = NSAlertStyle.Critical, NSWindow inWindow = null, bool direct = false)
		{
			return RunAlertForWindow(inWindow, style, message, null, null, informativeText) == DialogResult.OK;
		}

		public static void ShowError(string message)
		{
			ShowErrorMessage(message);
		}

		/// <summary>
		/// The exception's message, with its full text as the detail. False: nothing was retried.
		/// </summary>
		public static bool ShowErrorDetailMessage(Exception exception)
		{
			ShowErrorMessage(exception.Message, exception.ToString());
			return false;
		}

		/// <summary>
		/// False: the expired subscription lets the action go no further.
		/// </summary>
		public static bool ShowExpiredSubscriptionMessage()
		{
			ShowExpiredFeatureMessage();
			return false;
		}

		/// <summary>
		/// Says that a feature is unavailable because the subscription has expired.
		/// </summary>
		public static void ShowExpiredFeatureMessage()
		{
			ShowErrorMessage(MsgResources.TheCurrentSubscriptionIsExpired);
		}

		public static void ShowSubscriptionExpiredPanel()
		{
			ShowErrorMessage(MsgResources.TheCurrentSubscriptionIsExpired);
		}

		public static DialogResult ShowValidationMessage(string message)
		{
			return ShowValidationMessage(null, message);
		}

		public static DialogResult ShowValidationMessage(NSWindow window, string message)
		{
			return RunAlertForWindow(window, NSAlertStyle.Warning, message);
		}

		public static DialogResult ShowConfirmationMessage(string message, bool doNotAskAgain = false)
		{
			return ShowConfirmationMessage(null, message, null, doNotAskAgain);
		}

		public static DialogResult ShowConfirmationMessage(NSWindow window, string message, bool doNotAskAgain)
		{
			return ShowConfirmationMessage(window, message, null, doNotAskAgain);
		}

		/// <summary>
		/// OK or Cancel. With doNotAskAgain the alert offers its suppression check box.
		/// </summary>
		public static DialogResult ShowConfirmationMessage(NSWindow window, string message, string informativeText, bool doNotAskAgain)
		{
			var alert = CreateAlert(NSAlertStyle.Warning, message, informativeText, UIResources.butOk, UIResources.butCancel);
			alert.ShowsSuppressionButton = doNotAskAgain;
			return Run(window, alert);
		}

		/// <summary>
		/// Yes, Yes to all or No: the answers OK, Cancel and Abort.
		/// </summary>
		public static DialogResult ShowConfirmationMessageWithButtonYesAll(string message)
		{
			return Run(null, CreateAlert(NSAlertStyle.Warning, message, null, UIResources.butYes, UIResources.butYesToAll, UIResources.butNo));
		}

		public static bool ShowOKCancelConfirmationMessage(string message)
		{
			return RunAlertForWindow(null, NSAlertStyle.Informational, message, UIResources.butOk, UIResources.butCancel) == DialogResult.OK;
		}

		public static DialogResult ShowOKCancelWarningMessage(string message)
		{
			return RunAlertForWindow(null, NSAlertStyle.Warning, message, UIResources.butOk, UIResources.butCancel);
		}

		public static bool ShowQuestion(string message)
		{
			return RunAlertForWindow(null, NSAlertStyle.Warning, message, UIResources.butYes, UIResources.butNo) == DialogResult.OK;
		}

		private static NSAlert CreateAlert(NSAlertStyle style, string message, string informativeText, params string[] buttonTexts)
		{
			var alert = new NSAlert
			{
				AlertStyle = style,
				MessageText = message ?? string.Empty,
				InformativeText = informativeText ?? string.Empty,
			};
			foreach (var text in buttonTexts.Where(text => !string.IsNullOrEmpty(text)))
			{
				alert.AddButton(text);
			}
			return alert;
		}

		/// <summary>
		/// As a sheet over the window when there is one, else as a modal alert; button n (from
		/// 0) answers DialogResult n + 1.
		/// </summary>
		private static DialogResult Run(NSWindow window, NSAlert alert)
		{
			var response = window != null ? alert.RunSheetModal(window) : alert.RunModal();
			return (DialogResult)(int)(response - (nint)NSAlertButtonReturn.First + 1);
		}

		#endregion
	}
}
