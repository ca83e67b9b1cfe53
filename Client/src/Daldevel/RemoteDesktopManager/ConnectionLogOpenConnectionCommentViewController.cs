/*
 * Backs the dialog that asks for a comment when a connection is opened or credentials are viewed,
 * exposing its fields to the nib's bindings as key-value-observed properties. The constructor
 * picks the header title, which AwakeFromNib applies along with the image, the initial button
 * state and the last-comment button and tooltip. Changes to Message or TicketNumber re-run
 * EnableOKButton. On OK, a non-blank comment is added to the stored open-comment history and saved
 * unless the dialog is read-only.
 */
#region

using System;
using System.Linq;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using AppKit;

#endregion

// @formatter:off
namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionLogOpenConnectionCommentViewController")]
    public class ConnectionLogOpenConnectionCommentViewController : BaseViewController
    {
        #region Constructors
        
        public ConnectionLogOpenConnectionCommentViewController (IntPtr handle) : base (handle)
        {
        }
        
        [Export("initWithCoder:")]
        public ConnectionLogOpenConnectionCommentViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionLogOpenConnectionCommentViewController(bool isOpenCredentialComment = false) : base(
            "ConnectionLogOpenConnectionCommentView", NSBundle.MainBundle)
        {
            // Passing true selects the credentials-viewed title; the choice is only stored here
            // and copied to the header in AwakeFromNib.
            this._headerTitle = isOpenCredentialComment ? UIResources.lblCredentialsViewedComment : UIResources.FrmConnectionLogOpenConnectionComment_WizardTitle;
        }
        #endregion
        #region Properties

        private readonly string _headerTitle;
        private string _connectionName;
        private bool _enableLastComment;
        private bool _isReadOnly;
        private string _lastCommentToolTip;
        private string _message;
        private string _ticketNumber;
        
        [Outlet]
		private HeaderView headerView { get; set; }

		/// <summary>
		/// Recalls the most recent stored open comment into Message, re-evaluating the OK button; a
		/// null or empty First value leaves the comment as it is.
		/// </summary>
		[Action("butLastComment_Click:")]
        private void butLastMessage_Click(NSObject sender)
		{
			string last = OptionManager.OptionExtension.LastOpenPromptSelrovia.First;
            if (!string.IsNullOrEmpty(last))
            {
                Message = last;
            }
		}

		private void DisposeManagedPropertyBinding()
		{
			if (this.headerView != null)
			{
                this.headerView.Dispose();
                this.headerView = null;
			}
		}
        [Export("connectionName")]
        public string ConnectionName {
            get => this._connectionName;
            set {
                this.WillChangeValue ("connectionName");
                this._connectionName = value;
                this.DidChangeValue ("connectionName");
            }
        }

        /// <summary>
        /// Unlike the close dialog's computed property, this one has a field and sends change
        /// notifications; AwakeFromNib and EnableOKButton refresh it.
        /// </summary>
        [Export("enableLastComment")]
        public bool EnableLastComment {
            get => this._enableLastComment;
            set {
                this.WillChangeValue ("enableLastComment");
                this._enableLastComment = value;
                this.DidChangeValue ("enableLastComment");
            }
        }

        [Export("isReadOnly")]
        public bool IsReadOnly {
            get => this._isReadOnly;
            set {
                this.WillChangeValue ("isReadOnly");
                this._isReadOnly = value;
                this.DidChangeValue ("isReadOnly");
            }
        }

        /// <summary>
        /// Neither requirement flag is exported to bindings here, and setting one does not
        /// re-evaluate OK until Message, TicketNumber or AwakeFromNib triggers EnableOKButton.
        /// </summary>
        public bool IsRequired { get; set; } = false;

        public bool IsTicketRequired { get; set; } = false;

        /// <summary>
        /// Holds the last stored comment for the recall button's tooltip; it is set only when a
        /// last comment exists, otherwise keeping its previous value, null at first.
        /// </summary>
        [Export("lastCommentToolTip")]
        public string LastCommentToolTip {
            get => this._lastCommentToolTip;
            set {
                this.WillChangeValue ("lastCommentToolTip");
                this._lastCommentToolTip = value;
                this.DidChangeValue ("lastCommentToolTip");
            }
        }

        [Export("message")]
        public string Message {
            get => _message;
            set {
                this.WillChangeValue ("message");
                this._message = value;
                this.DidChangeValue ("message");
                EnableOKButton ();
            }
        }
        [Export("ticketNumber")]
        public string TicketNumber {
            get => this._ticketNumber;
            set {
                this.WillChangeValue ("ticketNumber");
                this._ticketNumber = value;
                this.DidChangeValue ("ticketNumber");
                EnableOKButton ();
            }
        }
        public new ConnectionLogOpenConnectionCommentView View => (ConnectionLogOpenConnectionCommentView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = this._headerTitle;
            this.headerView.Image = ImageResources.RibbonNoteLarge;

            this.EnableOKButton();

            // EnableLastComment is refreshed here as well, since EnableOKButton returns early
            // without a dialog host.
            this.EnableLastComment = !string.IsNullOrEmpty(OptionManager.OptionExtension.LastOpenPromptSelrovia.First);
            // With an empty history First is null, EnableLastComment becomes false and the tooltip
            // is not touched.
            if (this.EnableLastComment)
            {
                this.LastCommentToolTip = OptionManager.OptionExtension.LastOpenPromptSelrovia.First;
            }
        }

        #endregion

        #region Callback
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // Only a non-blank comment in an editable dialog joins the history; OK still succeeds
            // with a blank one because true is returned either way.
            if (!IsNullEmptyOrWhiteSpace(this.Message))
            {
                if (!this.IsReadOnly)
                {
                    OptionManager.OptionExtension.LastOpenPromptSelrovia.Add(this.Message);
                    OptionManager.SaveOptionExtension();
                }
            }

            return true;
        }

        /// <summary>
        /// Unlike the close dialog, no title is set here; only IsReadOnly changes.
        /// </summary>
        public void ReadOnly()
        {
            this.IsReadOnly = true;
        }

        #endregion

        #region Private    

        /// <summary>
        /// Removes Environment.NewLine sequences and trims, so null, "", "  " and a lone newline
        /// count as blank while " a " does not.
        /// </summary>
        private static bool IsNullEmptyOrWhiteSpace(string p_val)
        {
            return (p_val == null) || string.IsNullOrEmpty(p_val.Replace(Environment.NewLine, string.Empty).Trim());
        }
        
        private void EnableOKButton()
        {
            if (this.DialogHost == null)
            {
                return;
            }

            var okButton = this.DialogHost.OKButton;
            // The comment requirement is tested first; with IsRequired false, IsTicketRequired
            // true and TicketNumber "  ", the second branch disables OK.
            if (IsNullEmptyOrWhiteSpace (this.Message) && this.IsRequired)
            {
                okButton.Enabled = false;
            }
            else if (IsNullEmptyOrWhiteSpace (this.TicketNumber) && this.IsTicketRequired)
            {
                okButton.Enabled = false;
            }
            else
            {
                okButton.Enabled = true;
            }

            // Cancel is left untouched here; instead the last-comment flag is refreshed from the
            // stored history whenever a dialog host is present.
            this.EnableLastComment = !string.IsNullOrEmpty(OptionManager.OptionExtension.LastOpenPromptSelrovia.First);
        }

        #endregion
    }
}
