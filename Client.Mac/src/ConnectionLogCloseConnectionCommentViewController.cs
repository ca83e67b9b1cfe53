/*
 * Runs the dialog that collects a closing comment and ticket number for a connection log entry,
 * with every field exposed through key-value-observable properties that the nib binds to.
 * LoadDataInControls fills the name, times and duration, and ReadOnly switches the dialog to
 * viewing mode. Setting Message or TicketNumber reruns UpdateFormForValidation, which enables or
 * disables the host's OK and Cancel buttons. On OK, a non-blank comment is appended to
 * OptionManager's LastClosePromptSelrovia list and the options are saved, and the last-comment
 * button reads that list's First entry back into Message.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name so the nib can create
    /// it.
    /// </summary>
    [Register("ConnectionLogCloseConnectionCommentViewController")]
    public class ConnectionLogCloseConnectionCommentViewController : Client.BaseViewController
    {
        private string _Duration;
        private string _EndDateTime;
        private bool _IsReadOnly;
        private string _Message;
        private string _Name;
        private string _StartDateTime;
        private string _TicketNumber;
        private bool _IsRequired;
        private bool _IsTicketRequired;
        /// <summary>
        /// Starts true while the other flags start false; callers turn it off to disable the ticket
        /// binding.
        /// </summary>
        private bool _TicketNumberEnabled = true;

        public ConnectionLogCloseConnectionCommentViewController(IntPtr handle)
        : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionLogCloseConnectionCommentViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the view from the nib named ConnectionLogCloseConnectionCommentView in the main
        /// bundle.
        /// </summary>
        public ConnectionLogCloseConnectionCommentViewController() : base("ConnectionLogCloseConnectionCommentView", NSBundle.MainBundle)
        {
        }

        #region Forms Variables

        [Outlet]
        Client.HeaderView headerView { get; set; }

        #endregion

        #region Constructor

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmConnectionLogCloseConnectionComment_WizardTitle;
            this.headerView.Image = ImageResources.RibbonNoteLarge;

            // UpdateFormForValidation returns at once if DialogHost is not yet assigned here, so
            // the buttons then change only on a later Message or TicketNumber change.
            this.UpdateFormForValidation();
        }

        /// <summary>
        /// Disposes the header outlet and nulls it, so a second call skips it.
        /// </summary>
        private void CleanFormsControls()
        {
            if (this.headerView != null)
            {
                this.headerView.Dispose();
                this.headerView = null;
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// Copies LastClosePromptSelrovia.First into Message, whose setter notifies bindings and
        /// revalidates; a null or empty entry leaves the current message unchanged.
        /// </summary>
        [Action("butLastCommentClick:")]
        void OninitProxyButtonClick(NSObject sender)
        {
            var lastMessage = OptionManager.OptionExtension.LastClosePromptSelrovia.First;

            if (!string.IsNullOrEmpty(lastMessage))
            {
                this.Message = lastMessage;
            }
            
        }

        #endregion

        #region Properties

        /// <summary>
        /// Casts the base view, so a nib whose root view is another type throws
        /// InvalidCastException here.
        /// </summary>
        public ConnectionLogCloseConnectionCommentView View
        {
            get { return (ConnectionLogCloseConnectionCommentView)base.View; }
        }

        [Export("duration")]
        public string Duration
        {
            get
            {
                return _Duration;
            }

            set
            {
                // The key passed to WillChangeValue and DidChangeValue must match the Export name
                // exactly or bound controls will not refresh; the other notifying setters follow
                // the same pattern.
                this.WillChangeValue("duration");
                _Duration = value;
                this.DidChangeValue("duration");
            }
        }

        [Export("isReadOnly")]
        public bool IsReadOnly
        {
            get
            {
                return _IsReadOnly;
            }

            set
            {
                this.WillChangeValue("isReadOnly");
                _IsReadOnly = value;
                this.DidChangeValue("isReadOnly");
            }
        }

        /// <summary>
        /// Computed from the SELROVIA list with no change notification, so bindings read it when they
        /// bind and do not see later additions to the list.
        /// </summary>
        [Export("enableLastComment")]
        public bool EnableLastComment
        {
            get
            {
                return !string.IsNullOrEmpty(OptionManager.OptionExtension.LastClosePromptSelrovia.First);
            }
        }

        [Export("endDateTime")]
        public string EndDateTime
        {
            get
            {
                return _EndDateTime;
            }

            set
            {
                this.WillChangeValue("endDateTime");
                _EndDateTime = value;
                this.DidChangeValue("endDateTime");
            }
        }

        /// <summary>
        /// Sends no change notification and does not revalidate, so the buttons reflect a new value
        /// only on the next UpdateFormForValidation call.
        /// </summary>
        [Export("isRequired")]
        public bool IsRequired
        {
            get { return _IsRequired; }
            set { _IsRequired = value; }
        }

        /// <summary>
        /// Like IsRequired, takes effect only when Message or TicketNumber is next set.
        /// </summary>
        [Export("isTicketRequired")]
        public bool IsTicketRequired
        {
            get { return _IsTicketRequired; }
            set { _IsTicketRequired = value; }
        }

        [Export("message")]
        public string Message
        {
            get
            {
                return _Message;
            }

            set
            {
                this.WillChangeValue("message");
                _Message = value;
                this.DidChangeValue("message");

                // Revalidation follows the notification so the OK button tracks each edit of the
                // comment.
                this.UpdateFormForValidation();
            }
        }

        [Export("name")]
        public string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                this.WillChangeValue("name");
                _Name = value;
                this.DidChangeValue("name");
            }
        }

        [Export("startDateTime")]
        public string StartDateTime
        {
            get
            {
                return _StartDateTime;
            }

            set
            {
                this.WillChangeValue("startDateTime");
                _StartDateTime = value;
                this.DidChangeValue("startDateTime");
            }
        }

        [Export("ticketNumber")]
        public string TicketNumber
        {
            get { return _TicketNumber; }
            set
            {
                this.WillChangeValue("ticketNumber");
                _TicketNumber = value;
                this.DidChangeValue("ticketNumber");
                // A ticket change can enable or disable OK when IsTicketRequired is set.
                this.UpdateFormForValidation();
            }
        }

        [Export("ticketNumberEnabled")]
        public bool TicketNumberEnabled
        {
            get { return _TicketNumberEnabled; }
            set
            {
                this.WillChangeValue("ticketNumberEnabled");
                _TicketNumberEnabled = value;
                this.DidChangeValue("ticketNumberEnabled");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Null start or end dates go to FormatManager unchanged; the comment and ticket are not
        /// touched.
        /// </summary>
        public void LoadDataInControls(string name, DateTime? startDateTime, DateTime? endDateTime)
        {
            this.Name = name;
            this.StartDateTime = FormatManager.FormatDateTime(startDateTime);
            this.EndDateTime = FormatManager.FormatDateTime(endDateTime);
            this.Duration = FormatManager.GetDurationText(startDateTime, endDateTime);
        }

        /// <summary>
        /// Stores a non-blank comment as the newest SELROVIA entry so the next dialog can offer it.
        /// Read-only viewing never writes to the list.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            // A false result from the base stops here, so nothing is stored.
            if (!base.OnBeforeOKClick())
                return false;

            if (!isLastCommentEmpty(this.Message))
            {
                if (!this.IsReadOnly)
                {
                    // Add puts the comment into the list that the last-comment button reads
                    // through First.
                    OptionManager.OptionExtension.LastClosePromptSelrovia.Add(this.Message);
                    // Options are saved right after the add so the entry persists even if nothing
                    // else saves them.
                    OptionManager.SaveOptionExtension();
                }
            }

            return true;
        }

        /// <summary>
        /// Switches the dialog to viewing an existing comment; OnBeforeOKClick then skips saving to
        /// the SELROVIA list.
        /// </summary>
        public void ReadOnly()
        {
            this.Title = UIResources.lblViewEntryComment;
            // IsReadOnly notifies bindings, and OnBeforeOKClick checks it before storing anything.
            this.IsReadOnly = true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A comment counts as empty when it is null or, after every "\n\n&lt;&lt;execution start:"
        /// marker is removed and whitespace is trimmed, nothing is left; for example
        /// "\n\n&lt;&lt;execution start:  " becomes "  ", then "", so it is empty.
        /// </summary>
        private static bool isLastCommentEmpty(string msg)
        {
            if (msg == null)
                return true;

            return string.IsNullOrEmpty(msg.Replace("\n\n<<execution start:", "").Trim());
        }

        private void UpdateFormForValidation()
        {
            if (this.DialogHost == null)
                return;

            // && binds tighter than ||, so OK is disabled when (the comment is empty and required)
            // or (the ticket is empty and required); with IsRequired true and Message "", OK goes
            // off.
            if (isLastCommentEmpty(this.Message) && this.IsRequired || (isLastCommentEmpty(this.TicketNumber) && this.IsTicketRequired)) 
            {
                this.DialogHost.OKButton.Enabled = false;    
            }
            else
            {
                this.DialogHost.OKButton.Enabled = true;
            }

            // Cancel follows IsRequired alone, whatever the comment holds.
            this.DialogHost.CancelButton.Enabled = !IsRequired;
        }

        #endregion
    }
}
