/*
 * Runs a dialog page that asks for a comment, and optionally a ticket number, when a connection is
 * opened. Message and TicketNumber raise key-value notifications for bound controls, and each
 * change re-runs UpdateOkButton. UpdateOkButton enables OK only when required fields hold
 * non-blank text. A button can copy in the First value of OptionManager's LastOpenPromptSelrovia.
 * On OK, a non-blank comment is added to that collection and the options are saved, unless the
 * page is read-only.
 */
using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionLogOpenConnectionCommentViewController")]
    public class ConnectionLogOpenConnectionCommentViewController : BaseViewController
    {
        /// <summary>
        /// Set only by the bool constructor, so it stays null when the controller is built from a
        /// handle or a coder.
        /// </summary>
        private readonly string title;
        private string connectionName;
        private bool enableLastComment;
        private bool isReadOnly;
        private string lastCommentToolTip;
        private string message;
        private string ticketNumber;
        private bool isRequired;
        private bool isTicketRequired;

        public ConnectionLogOpenConnectionCommentViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionLogOpenConnectionCommentViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionLogOpenConnectionCommentViewController(bool isOpenCredentialComment = false)
            : base("ConnectionLogOpenConnectionCommentView", NSBundle.MainBundle)
        {
            this.title = isOpenCredentialComment ? UIResources.lblCredentialsViewedComment : UIResources.FrmConnectionLogOpenConnectionComment_WizardTitle;
        }

        #region Outlet

        [Outlet]
        private HeaderView headerView { get; set; }

        #endregion

        #region Action

        /// <summary>
        /// Leaves Message unchanged when there is no stored comment; otherwise the Message setter
        /// notifies bindings and refreshes the OK button.
        /// </summary>
        [Action ( "butLastComment_Click:" )]
        void ButLastCommentClick(NSObject sender)
        {
            string lastComment = OptionManager.OptionExtension.LastOpenPromptSelrovia.First;
            if (!string.IsNullOrEmpty(lastComment))
                Message = lastComment;
        }

        #endregion

        private void ReleaseDesignerOutlets()
        {
            if (this.headerView != null)
            {
                this.headerView.Dispose();
                this.headerView = null;
            }
        }

        [Export("connectionName")]
        public string ConnectionName
        {
            get { return this.connectionName; }
            set
            {
                this.WillChangeValue("connectionName");
                this.connectionName = value;
                this.DidChangeValue("connectionName");
            }
        }

        [Export("enableLastComment")]
        public bool EnableLastComment
        {
            get { return this.enableLastComment; }
            set
            {
                this.WillChangeValue("enableLastComment");
                this.enableLastComment = value;
                this.DidChangeValue("enableLastComment");
            }
        }

        [Export("isReadOnly")]
        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            set
            {
                this.WillChangeValue("isReadOnly");
                this.isReadOnly = value;
                this.DidChangeValue("isReadOnly");
            }
        }

        /// <summary>
        /// IsRequired is not exported and its setter does not call UpdateOkButton, so a change
        /// takes effect only at the next Message or TicketNumber change or at AwakeFromNib.
        /// </summary>
        public bool IsRequired
        {
            get { return this.isRequired; }
            set { this.isRequired = value; }
        }

        public bool IsTicketRequired
        {
            get { return this.isTicketRequired; }
            set { this.isTicketRequired = value; }
        }

        [Export("lastCommentToolTip")]
        public string LastCommentToolTip
        {
            get { return this.lastCommentToolTip; }
            set
            {
                this.WillChangeValue("lastCommentToolTip");
                this.lastCommentToolTip = value;
                this.DidChangeValue("lastCommentToolTip");
            }
        }

        /// <summary>
        /// The setter raises Will/DidChangeValue so bound controls see the change, then re-checks
        /// whether OK may be enabled.
        /// </summary>
        [Export("message")]
        public string Message
        {
            get { return this.message; }
            set
            {
                this.WillChangeValue("message");
                this.message = value;
                this.DidChangeValue("message");
                this.UpdateOkButton();
            }
        }

        [Export("ticketNumber")]
        public string TicketNumber
        {
            get { return this.ticketNumber; }
            set
            {
                this.WillChangeValue("ticketNumber");
                this.ticketNumber = value;
                this.DidChangeValue("ticketNumber");
                this.UpdateOkButton();
            }
        }

        public new ConnectionLogOpenConnectionCommentView View
        {
            get { return (ConnectionLogOpenConnectionCommentView)(base.View); }
        }


        /// <summary>
        /// UpdateOkButton runs before the tooltip check because it is what sets EnableLastComment,
        /// when a dialog host exists.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            this.headerView.Title = this.title;
            this.headerView.Image = ImageResources.RibbonNoteLarge;

            this.UpdateOkButton();
            
            if (this.enableLastComment)
                this.LastCommentToolTip = OptionManager.OptionExtension.LastOpenPromptSelrovia.First;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // Blank comments are never stored. Read-only pages store nothing, and returning true
            // here does not re-check IsRequired, which only the disabled OK button enforces.
            if (!IsEmpty(this.Message))
            {
                if (!this.IsReadOnly)
                {
                    OptionManager.OptionExtension.LastOpenPromptSelrovia.Add(this.Message);
                    OptionManager.SaveOptionExtension();
                }
            }
            return true;
        }
        
        public void ReadOnly()
        {
            this.IsReadOnly = true;
        }

        /// <summary>
        /// Carriage returns become line feeds and Trim then removes all whitespace, so "\r\n  "
        /// counts as empty just like null or "".
        /// </summary>
        private static bool IsEmpty(string text)
        {
            return text == null || string.IsNullOrEmpty(text.Replace("\x000D", "\x000A").Trim());
        }

        private void UpdateOkButton()
        {
            // Without a dialog host there is no OK button to update, and EnableLastComment is left
            // as it was.
            if (this.DialogHost == null)
                return;
            
            var okButton = this.DialogHost.OKButton;

            // && binds tighter than ||, so OK is disabled when either required field is blank. For
            // example, with IsRequired true and Message "  ", OK is disabled whatever TicketNumber
            // holds.
            if (IsEmpty(this.Message) && this.IsRequired || IsEmpty(this.TicketNumber) && this.IsTicketRequired)
                okButton.Enabled = false;
            else
                okButton.Enabled = true;

            bool hasValue = !string.IsNullOrEmpty(OptionManager.OptionExtension.LastOpenPromptSelrovia.First);

            EnableLastComment = hasValue;
        }
    }
}
