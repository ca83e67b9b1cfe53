using System;
using System.Threading;
using System.Windows.Forms;
using AppKit;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
	/// <summary>
	/// The macOS front end's message boxes: alerts run through DialogHelper (Yes/No alerts answer
	/// Yes, No and Cancel by button order), and the wait window shown while work runs.
	/// </summary>
	public static class MessageBox
	{
		private static WaitProgressWindowController waitProgress;

		#region Messages

		/// <summary>
		/// Shows the message with an OK button; true when it was closed with OK.
		/// </summary>
		public static bool Show(string message)
		{
			return DialogHelper.ShowMessage(message) == DialogResult.OK;
		}

		/// <summary>
		/// The message with an OK button.
		/// </summary>
		public static void OK(string message)
		{
			DialogHelper.ShowMessage(message);
		}

		/// <summary>
		/// The warning with an OK button.
		/// </summary>
		public static void Warning(string message)
		{
			DialogHelper.ShowMessage(message, NSAlertStyle.Warning);
		}

		/// <summary>
		/// A Yes/No question; true when the user answered Yes.
		/// </summary>
		public static bool YesNo(string message)
		{
			return ShowQuestionResourcesYesNo(message) == DialogResult.Yes;
		}

		public static DialogResult Show(string message, string informativeText, NSWindow window)
		{
			return window != null ? DialogHelper.ShowMessage(message, informativeText, window) : DialogHelper.ShowMessage(message, informativeText);
		}

		public static void QuickShow(string message)
		{
			DialogHelper.ShowMessage(message);
		}

		public static void ShowInfo(string message)
		{
			DialogHelper.ShowMessage(message);
		}

		public static bool ShowErrorMessage(string message)
		{
			return DialogHelper.ShowErrorMessage(message);
		}

		public static bool Error(string message, string informativeText, NSWindow window)
		{
			return DialogHelper.ShowErrorMessage(message, informativeText, NSAlertStyle.Critical, window);
		}

		/// <summary>
		/// Shows the error without waiting for it to be closed: the alert is run on the main thread.
		/// </summary>
		public static bool ShowErrorAsync(string message)
		{
			NSApplication.SharedApplication.BeginInvokeOnMainThread(() => DialogHelper.ShowErrorMessage(message));
			return true;
		}

		public static DialogResult ShowValidationMessage(string message)
		{
			return DialogHelper.ShowValidationMessage(message);
		}

		public static DialogResult ShowWarningMessage(string message)
		{
			return DialogHelper.ShowMessage(message, NSAlertStyle.Warning);
		}

		public static DialogResult ShowWarningMessage(string message, string additionalInformation)
		{
			return DialogHelper.ShowMessage(message, additionalInformation, NSAlertStyle.Warning);
		}

		public static DialogResult ShowWarningMessage(string message, NSWindow window)
		{
			return DialogHelper.ShowMessage(window, message, NSAlertStyle.Warning);
		}

		/// <summary>
		/// Shows the message for the given number of seconds, or until it is closed; true when it
		/// was closed with OK before the time ran out.
		/// </summary>
		public static bool ShowTimedMessage(string message, int seconds)
		{
			var alert = new NSAlert { AlertStyle = NSAlertStyle.Informational, MessageText = message ?? string.Empty };
			alert.AddButton(UIResources.butOk);
			using var timer = new System.Threading.Timer(_ => NSApplication.SharedApplication.BeginInvokeOnMainThread(() => NSApplication.SharedApplication.StopModal()), null, seconds * 1000, Timeout.Infinite);
			return alert.RunModal() == (nint)NSAlertButtonReturn.First;
		}

		#endregion

		#region Questions

		public static bool Confirm(string message)
		{
			return DialogHelper.ShowQuestion(message);
		}

		public static DialogResult Question(string message, bool doNotAskAgain)
		{
			return YesNo(DialogHelper.ShowConfirmationMessage(message, doNotAskAgain));
		}

		public static DialogResult ShowQuestionResourcesYesNo(string message)
		{
			return YesNo(DialogHelper.RunAlert(NSAlertStyle.Informational, message, UIResources.butYes, UIResources.butNo));
		}

		public static DialogResult ShowYesNoQuestionMessage(string message, bool doNotAskAgain)
		{
			return YesNo(DialogHelper.ShowConfirmationMessage(message, doNotAskAgain));
		}

		public static DialogResult ShowYesNoWarningMessage(string message)
		{
			return YesNo(DialogHelper.RunAlert(NSAlertStyle.Warning, message, UIResources.butYes, UIResources.butNo));
		}

		public static DialogResult ShowYesNoCancelErrorMessage(string message)
		{
			return YesNo(DialogHelper.RunAlert(NSAlertStyle.Critical, message, UIResources.butYes, UIResources.butNo, UIResources.butCancel));
		}

		public static DialogResult ShowYesNoCancelWarningMessage(string message)
		{
			return YesNo(DialogHelper.RunAlert(NSAlertStyle.Warning, message, UIResources.butYes, UIResources.butNo, UIResources.butCancel));
		}

		public static DialogResult ShowYesNoCancelMessage(IImage largeImage, string message, string yesText, string noText, string cancelText, string informativeText)
		{
			return YesNo(DialogHelper.RunAlertSheet(NSAlertStyle.Informational, message, yesText, noText, cancelText, informativeText, largeImage));
		}

		public static DialogResult ShowYesNoCancelMessage(IImage largeImage, string message, string yesText, string noText, string cancelText, string informativeText, IWindow window)
		{
			return YesNo(DialogHelper.RunAlertForWindow(window?.ToNSWindow(), NSAlertStyle.Informational, message, yesText, noText, cancelText, informativeText, largeImage));
		}

		/// <summary>
		/// Asks whether the VPN the entry opened is closed with it.
		/// </summary>
		public static DialogResult ShowVPNAutocloseConfirmation(Connection connection)
		{
			return YesNo(DialogHelper.RunAlert(NSAlertStyle.Informational, UIResources.lblVPNAutocloseConfirmation, UIResources.butYes, UIResources.butNo));
		}

		/// <summary>
		/// Asks for a line of text; null when the dialog is cancelled.
		/// </summary>
		public static string ShowTextFieldDialog(string title, string defaultValue, string label, IWindow window)
		{
			var textField = new NSTextField(new CoreGraphics.CGRect(0, 0, 300, 24)) { StringValue = defaultValue ?? string.Empty };
			var alert = new NSAlert { AlertStyle = NSAlertStyle.Informational, MessageText = title ?? string.Empty, InformativeText = label ?? string.Empty, AccessoryView = textField };
			alert.AddButton(UIResources.butOk);
			alert.AddButton(UIResources.butCancel);
			var parent = window?.ToNSWindow();
			var response = parent != null ? alert.RunSheetModal(parent) : alert.RunModal();
			return response == (nint)NSAlertButtonReturn.First ? textField.StringValue : null;
		}

		/// <summary>
		/// The alerts answer by button order (OK, Cancel, Abort): the Yes, No and Cancel of a
		/// question.
		/// </summary>
		private static DialogResult YesNo(DialogResult result)
		{
			switch (result)
			{
				case DialogResult.OK:
					return DialogResult.Yes;
				case DialogResult.Cancel:
					return DialogResult.No;
				default:
					return DialogResult.Cancel;
			}
		}

		#endregion

		#region Wait progress

		public static void ShowBusyMessage(string message)
		{
			ShowWaitProgress(message);
		}

		public static void HideBusyMessage()
		{
			HideWaitProgress();
		}

		/// <summary>
		/// Shows the wait window until HideWaitProgress.
		/// </summary>
		public static void ShowWaitProgress(string message)
		{
			HideWaitProgress();
			waitProgress = new WaitProgressWindowController(message);
			waitProgress.ShowWindow(null);
		}

		/// <summary>
		/// Shows the wait window after the delay (milliseconds), unless HideWaitProgress came first.
		/// </summary>
		public static void ShowWaitProgress(string message, int delay)
		{
			var controller = new WaitProgressWindowController(message);
			HideWaitProgress();
			waitProgress = controller;
			new System.Threading.Timer(_ => NSApplication.SharedApplication.BeginInvokeOnMainThread(() =>
			{
				if (waitProgress == controller)
				{
					controller.ShowWindow(null);
				}
			}), null, Math.Max(0, delay), Timeout.Infinite);
		}

		public static void ShowWaitProgress(string message, Action action, NSWindow window)
		{
			ShowWaitProgress(message, 0, _ => action?.Invoke(), window);
		}

		/// <summary>
		/// Runs the action with the wait window shown; the action reports its progress (up to
		/// maxProgress) and message through the window.
		/// </summary>
		public static void ShowWaitProgress(string message, int maxProgress, Action<IWaitProgressWindow> action, NSWindow window)
		{
			using var controller = new WaitProgressWindowController(maxProgress, message);
			controller.ShowWindow(window);
			try
			{
				action?.Invoke(controller);
			}
			finally
			{
				controller.Close();
			}
		}

		public static void HideWaitProgress()
		{
			waitProgress?.Close();
			waitProgress = null;
		}

		/// <summary>
		/// Waits the given number of milliseconds.
		/// </summary>
		public static void Sleep(int sleepTime)
		{
			Thread.Sleep(sleepTime);
		}

		#endregion
	}
}
