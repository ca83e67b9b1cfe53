/*
 * Shows and edits a secure note in one of three formats, chosen by the entry's SecureNoteType:
 * rich text, plain text or Markdown. AwakeFromNib decides whether the note appears or is masked,
 * and SetText routes text into the matching KVO-bound property or into the embedded Markdown
 * editor. In read-only mode, toggling isRevealed swaps between the stored note and a mask of
 * asterisks. OnBeforeOKClick copies the current text of the active format back into SecureNoteRtf
 * once the base check passes.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using MMTabBar;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Resources;
using MarkdownSharp;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecureNoteDataEntrySettingsViewController")]
    [EditorForTypeDescriptor(typeof(DataEntrySecureNoteConnectionTypeDescriptor))]
    public class SecureNoteDataEntrySettingsViewController : BgalvoTecEntrySettingsViewController
    {
        /// <summary>
        /// RTF form of the mask, loaded into rtfText for rich-text notes while the content is
        /// hidden.
        /// </summary>
        private const string BLOCKED_PWD_RTF = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang4105{\\fonttbl{\\f0\\fnil\\fcharset0 Tahoma;}}\\viewkind4\\uc1\\pard\\f0\\fs17 ********************\\fs17\\par}";
        /// <summary>
        /// Mask used for plain-text and Markdown notes.
        /// </summary>
        private const string BLOCKED_PWD_SIMPLE = "********************";

        /// <summary>
        /// Created with the controller, so SetText can fill it during AwakeFromNib, before
        /// ViewDidLoad attaches its view to tabHTML.
        /// </summary>
        MarkdownEditorViewController markdownEditorController = new MarkdownEditorViewController();

        #region Constructors

        // Called when created from unmanaged code
        public SecureNoteDataEntrySettingsViewController(IntPtr handle) : base(handle)
        {
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public SecureNoteDataEntrySettingsViewController(NSCoder coder) : base(coder)
        {
        }
        // Call to load from the XIB/NIB file
        public SecureNoteDataEntrySettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "SecureNoteDataEntrySettingsViewController", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Reads and writes go straight to the embedded editor; OnBeforeOKClick reads this for
        /// Markdown notes.
        /// </summary>
        private string MarkdownText
        {
            get { return this.markdownEditorController.Text; }
            set { this.markdownEditorController.Text = value; }
        }

        #endregion

        [Export("isRevealed")]
        private bool isRevealed {
            get { return _isRevealed; }
            // When editable, only the flag changes and the shown text stays; when read-only,
            // revealing loads SecureNoteRtf and hiding loads GetBlockedText().
            set { this.SetIsRevealed(value); if (!IsEditable) { this.SetText(value ? ConnectionModel.DataEntry.SecureNoteRtf : this.GetBlockedText()); } }
        }
        bool _isRevealed = false;

        [Export("plainText")]
        private string plainText
        {
            get { return _plainText; }
            // WillChangeValue/DidChangeValue notify bound controls so the text field reloads the
            // new value.
            set { this.WillChangeValue("plainText"); _plainText = value; this.DidChangeValue("plainText"); }
        }
        string _plainText;

        [Export("rtfText")]
        private NSAttributedString rtfText
        {
            get { return _rtfText; }
            set { this.WillChangeValue("rtfText"); _rtfText = value; this.DidChangeValue("rtfText"); }
        }
        NSAttributedString _rtfText;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Editable views always show the real note.
            if (IsEditable)
            {
                this.SetIsRevealed(true);
                this.SetText(ConnectionModel.DataEntry.SecureNoteRtf);
            }
            else
            {
                // Read-only: a protected note starts hidden, e.g. SecureNoteIsProtected true gives
                // isRevealed false and the mask is shown.
                this.SetIsRevealed(!ConnectionModel.DataEntry.SecureNoteIsProtected);
                // Reads the flag just set, not the property's side effects; SetIsRevealed skips
                // the text swap so it is done here.
                if (isRevealed)
                {
                    this.SetText(ConnectionModel.DataEntry.SecureNoteRtf);
                }
                else
                {
                    this.SetText(GetBlockedText());
                }
            }
        }

        public override void ViewDidLoad()
        {
            AddChildViewController(this.markdownEditorController);
            this.tabHTML.AddSubview(this.markdownEditorController.View);
            // The frame gives the initial size; the four edge constraints below (multiplier 1,
            // offset 0) keep the editor filling tabHTML as it resizes.
            this.markdownEditorController.View.Frame = this.tabHTML.Frame;

            this.tabHTML.AddConstraint(NSLayoutConstraint.Create (this.markdownEditorController.View, NSLayoutAttribute.Top, NSLayoutRelation.Equal, 
                this.tabHTML, NSLayoutAttribute.Top, 1, 0));
            this.tabHTML.AddConstraint(NSLayoutConstraint.Create (this.markdownEditorController.View, NSLayoutAttribute.Left, NSLayoutRelation.Equal, 
                this.tabHTML, NSLayoutAttribute.Left, 1, 0));
            this.tabHTML.AddConstraint(NSLayoutConstraint.Create (this.markdownEditorController.View, NSLayoutAttribute.Right, NSLayoutRelation.Equal, 
                this.tabHTML, NSLayoutAttribute.Right, 1, 0));
            this.tabHTML.AddConstraint(NSLayoutConstraint.Create (this.markdownEditorController.View, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, 
                this.tabHTML, NSLayoutAttribute.Bottom, 1, 0));
        }

        public override bool OnBeforeOKClick()
        {
            // A failed base check stops here, leaving SecureNoteRtf unchanged.
            if (!base.OnBeforeOKClick())
                return false;

            switch (ConnectionModel.DataEntry.DataEntryConnection.SecureNoteType)
            {
                case SecureNoteType.RichText:
                    // Only rich text is exported as RTF; plain-text and Markdown notes store raw
                    // text in the same SecureNoteRtf field.
                    ConnectionModel.DataEntry.SecureNoteRtf = rtfText.ExportToString();
                    break;
                case SecureNoteType.PlainText:
                    ConnectionModel.DataEntry.SecureNoteRtf = plainText;
                    break;
                case SecureNoteType.Markdown:
                    ConnectionModel.DataEntry.SecureNoteRtf = MarkdownText;
                    break;
            }

            return true;
        }

        private string GetBlockedText()
        {
            // Picks the mask matching the note's format so rtfText receives valid RTF.
            return ConnectionModel.DataEntry.DataEntryConnection.SecureNoteType == SecureNoteType.RichText ? BLOCKED_PWD_RTF : BLOCKED_PWD_SIMPLE;
        }

        private void SetText(string text)
        {
            // Any other note type sets nothing.
            switch (ConnectionModel.DataEntry.DataEntryConnection.SecureNoteType)
            {
                case SecureNoteType.RichText:
                    rtfText = text.ToNSAttributedString();
                    break;
                case SecureNoteType.Markdown:
                    MarkdownText = text;
                    break;
                case SecureNoteType.PlainText: //Force reload of the textfield value
                    plainText = text;
                    break;
            }
        }

        private void SetIsRevealed(bool value)
        {
            // Updates the flag with KVO notifications but without the text swap done by the
            // isRevealed setter, so callers set the text themselves.
            this.WillChangeValue("isRevealed");
            this._isRevealed = value;
            this.DidChangeValue("isRevealed");
        }

        #region Outlets
        [Outlet]
        NSView tabHTML { get; set; }

        [Outlet]
        MarkdownEditorViewController markdownViewController { get; set; }

        /// <summary>
        /// Disposes each outlet that is set and nulls it so it is not released twice.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (tabHTML != null)
            {
                tabHTML.Dispose();
                tabHTML = null;
            }

            if (markdownViewController != null)
            {
                markdownViewController.Dispose();
                markdownViewController = null;
            }
        }

        #endregion
    }
}
