/*
 * Capability interfaces a sharee can implement. Some declare events: certificate checks,
 * credential prompts, cursor changes, and display changes, which also come with a display list and
 * an index selector. The others are input handlers for scan codes, virtual key codes, sym keys and
 * the mouse. Each key handler has separate down and up calls, and every input call returns a bool.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace WaykSharee
{
	public interface ICertificateSharee
	{
		event VerifyCertificateEventHandler OnVerifyCertificate;
		event VerifyX509CertificateEventHandler OnVerifyX509Certificate;
	}

	public interface IBasicAuthenticateSharee
	{
		event PasswordAuthenticateEventHandler OnPasswordAuthenticate;
		event PasswordUsernameAuthenticateEventHandler OnPasswordUsernameAuthenticate;
		event PasswordUsernameDomainAuthenticateEventHandler OnPasswordUsernameDomainAuthenticate;
	}

	public interface ICursorSharee
	{
		event CursorChangedEventHandler OnCursorChanged;
	}

	public interface IDisplaySharee
	{
		IEnumerable<ShareeDisplay> Displays { get; }

		event DisplaysUpdatedEventHandler OnDisplaysUpdated;
		event DisplayChangedEventHandler OnDisplayChanged;

		void SetDisplay(int index);
	}

	public interface IScanCodeHandler
	{
		bool HandleScanCodeDown(uint scanCode, bool extended);
		bool HandleScanCodeUp(uint scanCode, bool extended);
	}

	public interface IVirtualKeyCodeHandler
	{
		bool HandleVirtualKeyCodeDown(uint virtualKeyCode);
		bool HandleVirtualKeyCodeUp(uint virtualKeyCode);
	}

	public interface ISymKeyHandler
	{
		bool HandleSymKeyDown(uint symKey);
		bool HandleSymKeyUp(uint symKey);
	}

	public interface IMouseHandler
	{
		/// <summary>
		/// Both buttons and button use the MouseButtons flags type, so either can hold a combined
		/// set such as Left | Middle (5).
		/// </summary>
		bool HandleMouseDown(MouseButtons buttons, MouseButtons button, int x, int y);
        bool HandleMouseUp(MouseButtons buttons, MouseButtons button, int x, int y);
		bool HandleMouseMove(MouseButtons buttons, int x, int y);
		bool HandleMouseScroll(MouseButtons buttons, int x, int y, int delta);
	}
}
