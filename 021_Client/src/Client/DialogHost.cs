using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
	/// <summary>
	/// The dialog window around a view controller, with OK, Cancel and an optional third button. A
	/// button closes the dialog only when the controller's matching OnBefore...Click (and the
	/// handler set on the host) agrees; Result tells which button closed it.
	/// </summary>
	public class DialogHost : NSWindowController, IDialogHost
	{
		private readonly BaseViewController controller;

		public DialogHost(BaseViewController controller)
			: base(new NSWindow(new CGRect(0, 0, 480, 320), NSWindowStyle.Titled | NSWindowStyle.Closable, NSBackingStore.Buffered, false))
		{
			this.controller = controller;
			controller.DialogHost = this;

			OKButton = new NSButton { Title = UIResources.butOk, KeyEquivalent = "\r" };
			CancelButton = new NSButton { Title = UIResources.butCancel, KeyEquivalent = "\u001b" };
			OtherButton = new NSButton { Hidden = true };
			OKButton.Activated += (s, e) => Click(DialogResult.OK, () => controller.OnBeforeOKClick(), BeforeOKClick);
			CancelButton.Activated += (s, e) => Click(DialogResult.Cancel, controller.CanCancel, BeforeCancelClick);
			OtherButton.Activated += (s, e) => Click(DialogResult.No, () => controller.OnBeforeOtherClick(), BeforeOtherClick);

			Window.Title = controller.Title ?? string.Empty;
			Window.ContentView.AddSubview(controller.View);
			Window.ContentView.AddSubview(OKButton);
			Window.ContentView.AddSubview(CancelButton);
			Window.ContentView.AddSubview(OtherButton);
			foreach (var control in controller.AdditionalDialogControls ?? Enumerable.Empty<NSControl>())
			{
				Window.ContentView.AddSubview(control);
			}
		}

		public event Action DialogWillClose;

		public Func<bool> BeforeCancelClick { private get; set; }

		public Func<bool> BeforeOKClick { private get; set; }

		public Func<bool> BeforeOtherClick { private get; set; }

		public NSButton CancelButton { get; }

		public NSButton OKButton { get; }

		public NSButton OtherButton { get; }

		public bool OtherButtonVisible
		{
			get => !OtherButton.Hidden;
			set => OtherButton.Hidden = !value;
		}

		/// <summary>
		/// Cancel until a button or Close gives another result.
		/// </summary>
		public DialogResult Result { get; private set; } = DialogResult.Cancel;

		private void Click(DialogResult result, Func<bool> controllerAllows, Func<bool> hostAllows)
		{
			if (controllerAllows() && (hostAllows == null || hostAllows()))
			{
				Close(result);
			}
		}

		public override void Close()
		{
			Close(Result);
		}

		public void Close(DialogResult result)
		{
			Result = result;
			DialogWillClose?.Invoke();
			controller.OnClose();
			if (NSApplication.SharedApplication.ModalWindow == Window)
			{
				NSApplication.SharedApplication.StopModal();
			}
			base.Close();
		}
	}
}
