/*
 * Preferences page for terminal sessions. It shows the current terminal font on a button, lets the
 * user pick a new font through the shared font panel, choose a smart card PKCS library file and
 * restore default colors. When the page closes, it applies the copy settings to the VT100
 * terminal. Font changes go through the model's FontMac and FontSizeMac, and observers on those
 * two values refresh the button title and the IsMonospaced flag.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TerminalSessionTypePreferencesViewController")]
	public class TerminalSessionTypePreferencesViewController : BasePreferencesViewController
	{
		#region Constructors
		[Export("initWithCoder:")]
		public TerminalSessionTypePreferencesViewController(NSCoder coder) : base(coder)
		{ }

		public TerminalSessionTypePreferencesViewController() : base("TerminalSessionTypePreferencesView") { }

		#endregion

		#region Outlets

		[Outlet]
		NSButton butChangeFont { get; set; }

		[Outlet]
		NSScrollView svScrollView { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (butChangeFont != null)
			{
				butChangeFont.Dispose();
				butChangeFont = null;
			}

			if (svScrollView != null)
			{
				svScrollView.Dispose();
				svScrollView = null;
			}
		}

		#endregion

		#region Properties
		public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameNetwork);

		public new TerminalSessionTypePreferencesView View
		{
			get { return (TerminalSessionTypePreferencesView)base.View; }
		}

		/// <summary>
		/// Exported for key-value observing and recomputed from the chosen font's traits in
		/// UpdateFontButtonTitle.
		/// </summary>
		bool _isMonospaced = true;

		[Export("isMonospaced")]
		bool IsMonospaced
		{
			get
			{
				return _isMonospaced;
			}
			set
			{
				WillChangeValue("isMonospaced");
				_isMonospaced = value;
				DidChangeValue("isMonospaced");
			}
		}
		
		#endregion

		#region Methods
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			svScrollView.ScrollToTop(true);

			UpdateFontButtonTitle();

			// The Initial option fires each callback once at registration as well as on later
			// changes to the font name or size.
			ObservingHandler.StartObserving(Model.TerminalOption, "FontMac", NSKeyValueObservingOptions.Initial, () => UpdateFontButtonTitle());
			ObservingHandler.StartObserving(Model.TerminalOption, "FontSizeMac", NSKeyValueObservingOptions.Initial, () => UpdateFontButtonTitle());
		}


		[Action("BrowseForSmartcardPKCSLibrary:")]
		void ActionBrowseForSmartcardPKCSLibrary(NSObject sender)
		{
			UIService.ShowOpenPanel(FilterConsts.MACOS_LIBRARY_FILTER, false, (paths) =>
			{
				// A cancelled panel or an empty selection leaves the stored path unchanged, and
				// otherwise only the first path is kept.
				if (ArrayUtils.IsNullOrEmpty(paths))
				{
					return;
				}

				Model.TerminalOption.SmartCardPKCSProviderPathMac = paths[0];
			}, false, false);
		}

		public override void OnClose()
		{
			base.OnClose();

			// Copies the chosen copy mode and the auto-copy selection into static VT100Terminal
			// settings. These are set only when the page closes, not while it is being edited.
			Daldevel.Protocols.VT100Terminal.CopyAsPlainText = Model.TerminalCopyModeValue.Value == TerminalCopyMode.CopyTerminalTextBuffer;
			Daldevel.Protocols.VT100Terminal.AutoCopy = Model.TerminalAutoCopySelection;
		}

		protected override void Initialize()
		{
			Title = UIResources.gbTerminal;

			base.Initialize();
		}

		NSFont _selectedFont;

		/// <summary>
		/// The font manager sends changeFont: to the first responder, and ActionButChangeFontClick
		/// makes this controller the first responder before opening the panel.
		/// </summary>
		[Export("changeFont:")]
		void ActionChangeFont(NSObject sender)
		{
			NSFontManager fontManager = sender as NSFontManager;
			if (fontManager == null)
			{
				return;
			}

			// Converts the previous font into the panel's choice, so _selectedFont must be set
			// beforehand by the button click.
			_selectedFont = fontManager.ConvertFont(_selectedFont);
			Model.TerminalOption.FontMac = _selectedFont.FamilyName;
			// The point size is truncated to an int, so 12.5 is stored as 12.
			Model.TerminalOption.FontSizeMac = (int)_selectedFont.PointSize;
		}

		[Action("butChangeFontClick:")]
		void ActionButChangeFontClick(NSObject sender)
		{
			_selectedFont = FontHelper.GetFont(Model.TerminalOption.FontMac, Model.TerminalOption.FontSizeMac);

			NSFontManager fontManager = NSFontManager.SharedFontManager;

			// Making the controller first responder routes font panel changes to ActionChangeFont.
			var responder = View.Window.MakeFirstResponder(this);

			NSFontPanel fontPanel = fontManager.FontPanel(true);
			fontManager.SetSelectedFont(_selectedFont, false);

			fontPanel.MakeKeyAndOrderFront(this);
		}

		[Action("butRestoreDefaultsClick:")]
		void ActionButRestoreDefaultsClick(NSObject sender)
		{
			Model.SetDefaultSSHTerminalColor();
		}

		private void UpdateFontButtonTitle()
		{
			butChangeFont.Title = string.Format(UIResources.gbTerminal_btnChangeFont_content, Model.TerminalOption.FontMac, Model.TerminalOption.FontSizeMac);
			butChangeFont.SizeToFit();
			var font = FontHelper.GetFont(Model.TerminalOption.FontMac, Model.TerminalOption.FontSizeMac);
			// A font without the MonoSpaceTrait sets IsMonospaced to false.
			IsMonospaced = font.HasTraits(NSFontSymbolicTraits.MonoSpaceTrait);
		}
		#endregion
	}
}
