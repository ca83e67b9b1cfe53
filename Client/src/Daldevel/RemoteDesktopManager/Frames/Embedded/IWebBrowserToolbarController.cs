/*
 * Contract for a web browser toolbar. It covers navigation commands, auto-login filling and typing
 * macros, with flags that report which of these are currently available.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager.Frames.Embedded
{
	public interface IWebBrowserToolbarController
	{
		void GoBack();
		void GoForward();
		void Stop();
		void RefreshPage();
		/// <summary>
		/// Receives whether a submit has already happened and returns through the out parameter
		/// whether this call submitted.
		/// </summary>
		void FillAutoLogin(bool alreadySubmitedValue, out bool submited);
		void ExecuteTypingMacro();
		void Navigate();

		bool CanGoBack { get; }

		bool CanGoForward { get; }

		bool SupportAutoFillLogin { get; }

		bool SupportTypingMacro { get; }
	}
}
