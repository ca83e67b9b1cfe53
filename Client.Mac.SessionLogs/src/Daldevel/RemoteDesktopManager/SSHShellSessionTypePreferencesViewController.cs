/*
 * Backs the SSH shell preferences pane by showing the terminal font on a button, letting the user
 * change it through the shared font panel, and restoring default terminal colours. Clicking the
 * button makes this controller first responder and opens the panel, so the panel's changeFont:
 * messages reach ChangeFont, which writes family and size into Model.TerminalOption. Observers on
 * FontMac and FontSizeMac, started in AwakeFromNib, then call UpdateButton to refresh the label
 * and the monospace flag. On close, the copy settings are pushed into the static terminal options.
 */
using System;
using Foundation;
using AppKit;
using RemoteDesktopManager.Business.SessionTypes;
using Client;
using Daldevel.Utils.Helpers;
using Daldevel.Protocols;
using VT100Terminal = Daldevel.Protocols.Xterm;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SSHShellSessionTypePreferencesView")]
	public class SSHShellSessionTypePreferencesView : BaseView
	{
		public SSHShellSessionTypePreferencesView (nint handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public SSHShellSessionTypePreferencesView (NSCoder coder) : base (coder)
		{
		}

		#region Dispose

		private void DisposeOutlets ()
		{
			
		}

		#endregion
	}

	[Register ("SSHShellSessionTypePreferencesViewController")]
	public class SSHShellSessionTypePreferencesViewController : BasePreferencesViewController
	{
		private NSButton butChangeFontField;
		private NSScrollView svScrollViewField;
		private NSFont selectedFont;
		/// <summary>
		/// Backs the key-value observable IsMonospaced property; it starts true until UpdateButton
		/// checks the real font.
		/// </summary>
		private bool isMonospaced = true;

		[Export ("initWithCoder:")]
		public SSHShellSessionTypePreferencesViewController (NSCoder coder) : base (coder)
		{
		}

		public SSHShellSessionTypePreferencesViewController () : base (Constants.SSHShellSessionTypePreferencesViewController)
		{
		}

		[Outlet]
		private NSButton butChangeFont
		{
			get { return this.butChangeFontField; }
			set { this.butChangeFontField = value; }
		}

		[Outlet]
		private NSScrollView svScrollView
		{
			get { return this.svScrollViewField; }
			set { this.svScrollViewField = value; }
		}

		[Action("butChangeFontClick:")]
		private void ButChangeFontClick(NSObject sender)
		{
			// Seeds selectedFont from the model so the panel opens on the current font and
			// ChangeFont converts from it.
			selectedFont = FontHelper.GetFont(base.Model.TerminalOption.FontMac, base.Model.TerminalOption.FontSizeMac);
			NSFontManager fontManager = NSFontManager.SharedFontManager;
			// The font manager sends changeFont: along the responder chain, so this controller
			// must be first responder to receive it.
			bool responder = View.Window.MakeFirstResponder(this);
			NSFontPanel panel = fontManager.FontPanel(true);
			// Passing false marks a single font selection rather than several.
			fontManager.SetSelectedFont(selectedFont, false);
			panel.MakeKeyAndOrderFront(this);
		}

		[Action("butRestoreDefaultsClick:")]
		private void ButRestoreDefaultsClick(NSObject sender)
		{
			this.Model.SetDefaultSSHTerminalColor();
		}

		#region Dispose

		private void DisposeOutlets()
		{
			// Each outlet is nulled after disposal so a second call does not dispose it again.
			if (this.svScrollView != null) {this.svScrollView.Dispose (); this.svScrollView = null;}
			if (this.butChangeFont != null) {this.butChangeFont.Dispose (); this.butChangeFont = null;}
		}

		#endregion

		#region Properties

		public override NSImage Icon
		{
			get
			{
                return NSImage.ImageNamed((string)AppkitConstants.NSImageNameNetwork);
			}
		}

        public new SSHShellSessionTypePreferencesView View
        {
            get { return (SSHShellSessionTypePreferencesView)base.View; }
        }

		[Export("isMonospaced")]
		private bool IsMonospaced
		{
			get { return isMonospaced; }
			// The Will/DidChangeValue pair raises the key-value notifications that observers of
			// the exported isMonospaced key depend on.
			set { this.WillChangeValue("isMonospaced"); isMonospaced = value; this.DidChangeValue("isMonospaced"); }
		}

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.svScrollView.ScrollToTop (true);

			UpdateButton();
			// Both keys are observed because ChangeFont sets family and size separately, and
			// either change must refresh the button.
			ObservingHandler.StartObserving(this.Model.TerminalOption, "FontMac", NSKeyValueObservingOptions.New, this.ObserveFontChanged);
			ObservingHandler.StartObserving(this.Model.TerminalOption, "FontSizeMac", NSKeyValueObservingOptions.New, this.ObserveFontChanged);
		}

		public override void OnClose()
		{
			base.OnClose();
			// A mode value of 1 selects plain-text copying; any other value turns it off.
			VT100Terminal.CopyAsPlainText = Model.TerminalCopyModeValue.Value == 1;
			VT100Terminal.AutoCopy = Model.TerminalAutoCopySelection;
		}

		protected override void Initialize()
		{
			this.Title = RemoteDesktopManager.Properties.UIResources.gbSSHShell;
			base.Initialize();

		}

		[Export ("changeFont:")]
		private void ChangeFont(NSObject sender)
		{
			var Manager = sender as NSFontManager;
			if (Manager == null) return;
			// ConvertFont applies the panel's pending change to the current font; picking 14pt
			// from Menlo 12 gives Menlo 14.
			selectedFont = Manager.ConvertFont(selectedFont);
			base.Model.TerminalOption.FontMac = selectedFont.FamilyName;
			// The int cast truncates fractional sizes, so 12.5pt is stored as 12.
			base.Model.TerminalOption.FontSizeMac = (int)selectedFont.PointSize;
		}

		private void ObserveFontChanged()
		{
			UpdateButton();
		}

		private void UpdateButton()
		{
			// Produces a label such as "Menlo 12pt", and SizeToFit resizes the button to that
			// text.
			butChangeFont.Title = String.Format("{0} {1}pt", base.Model.TerminalOption.FontMac, base.Model.TerminalOption.FontSizeMac);
			butChangeFont.SizeToFit();
			NSFont font = FontHelper.GetFont(base.Model.TerminalOption.FontMac, base.Model.TerminalOption.FontSizeMac);
			IsMonospaced = font.HasTraits(NSFontSymbolicTraits.MonoSpaceTrait);
		}
	}
}
