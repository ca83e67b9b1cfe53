/*
 * Edits style sheet text in a modal sheet. The constructor keeps the initial text in a field
 * because the txtEditor outlet exists only after the view loads. ViewDidLoad copies it into the
 * editor and sets up an extra button that the dialog host shows beside its own buttons. Data reads
 * the editor's live text, so callers read it after the dialog closes with OK. The extra button
 * closes with No, which the caller treats as dropping the custom sheet.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Collections.Generic;
	using AppKit;
	using Foundation;
	using Client;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Managers;

	public partial class StyleSheetEditorViewController : BaseViewController
    {
		string data;
		/// <summary>
		/// Created in the field initializer so AdditionalDialogControls can return it before the
		/// view loads.
		/// </summary>
		readonly NSButton useDefaultStyleSheetButton = new NSButton();

        public StyleSheetEditorViewController (IntPtr handle) : base (handle)
        {
		}

		[Export("initWithCoder:")]
		public StyleSheetEditorViewController (NSCoder coder) : base (coder)
		{
		}


		public StyleSheetEditorViewController (string data) : base ("StyleSheetEditorViewController",    NSBundle.MainBundle)
        {
			this.data = data;
		}

		public override IEnumerable<NSControl> AdditionalDialogControls => new NSControl[] { this.useDefaultStyleSheetButton };

		public new StyleSheetEditorView View => (StyleSheetEditorView)base.View;


		/// <summary>
		/// Reads the text view directly, so this is valid only while the outlet is set.
		/// </summary>
		public String Data => this.txtEditor.Value;


		public override void ViewDidLoad()
		{
			this.useDefaultStyleSheetButton.Activated += this.BtnDialogOk_OnClick;

			this.useDefaultStyleSheetButton.Title = Properties.UIResources.butUseDefaultStyleSheet;
			this.useDefaultStyleSheetButton.BezelStyle = NSBezelStyle.RoundRect;
			this.useDefaultStyleSheetButton.Bordered = true;
			this.useDefaultStyleSheetButton.Font = NSFont.SystemFontOfSize(13);
			this.useDefaultStyleSheetButton.SetButtonType(NSButtonType.MomentaryPushIn);

			this.txtEditor.Value = this.data;
		}

		void BtnDialogOk_OnClick(object sender, EventArgs e)
		{
			// Returns No rather than OK, so the editor text is ignored and the caller clears its
			// style sheet.
			this.DialogHost.Close(System.Windows.Forms.DialogResult.No);
		}
	}
}
