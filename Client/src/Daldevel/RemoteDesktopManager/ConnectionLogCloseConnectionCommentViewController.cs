/*
 * Backs the dialog that asks for a comment when a logged connection closes, exposing its fields to
 * the nib's bindings as key-value-observed properties. A caller fills the name, times and duration
 * through LoadDataInControls, and the user types a comment or recalls the last saved one. Each
 * change to Message or TicketNumber re-runs EnableOKButton, which sets the host's OK and Cancel
 * buttons. On OK, a non-blank comment is added to the stored close-comment history and saved
 * unless the dialog is read-only.
 */
#region

using System;
using Client;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

#endregion

// @formatter:off
namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionLogCloseConnectionCommentViewController")]
    public class ConnectionLogCloseConnectionCommentViewController : BaseViewController
    {
        #region Constructors
        
        public ConnectionLogCloseConnectionCommentViewController (IntPtr handle) : base (handle)
        {
        }
        
        [Export("initWithCoder:")]
        public ConnectionLogCloseConnectionCommentViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Passes the nib name and the main bundle to the base constructor so the view is loaded
        /// from that nib.
        /// </summary>
        public ConnectionLogCloseConnectionCommentViewController() : base(
            "ConnectionLogCloseConnectionCommentView", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Properties

        private string _duration;
        private string _endDateTime;
        private bool _isReadOnly;
        private string _message;
        private string _name;
        private string _startDateTime;
        private string _ticketNumber;
        private bool _ticketNumberEnabled = true;

		[Outlet]
        private HeaderView headerView { get; set; }

		/// <summary>
		/// Copies the most recent stored close comment into Message, which notifies bindings and
		/// re-evaluates the buttons; a null or empty First value leaves the current comment
		/// unchanged.
		/// </summary>
		[Action("butLastCommentClick:")]
        private void butLastCommentClick(NSObject sender)
		{
			string last = OptionManager.OptionExtension.LastClosePromptSelrovia.First;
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
        [Export("duration")]
        public string Duration {
            get => this._duration;
            set {
                // Wrapping the assignment in WillChangeValue and DidChangeValue lets bindings on
                // the exported key see the new value; the other exported setters follow the same
                // pattern.
                this.WillChangeValue ("duration");
                this._duration = value;
                this.DidChangeValue ("duration");
            }
        }

        /// <summary>
        /// Has no backing field and reads the stored history on every access; no change
        /// notification is ever sent for this key.
        /// </summary>
        [Export("enableLastComment")]
        public bool EnableLastComment => !string.IsNullOrEmpty(OptionManager.OptionExtension.LastClosePromptSelrovia.First);

        [Export("endDateTime")]
        public string EndDateTime {
            get => this._endDateTime;
            set {
                this.WillChangeValue ("endDateTime");
                this._endDateTime = value;
                this.DidChangeValue ("endDateTime");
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
        /// Setting this or IsTicketRequired does not re-evaluate the buttons; the new value takes
        /// effect the next time EnableOKButton runs.
        /// </summary>
        [Export("isRequired")]
        public bool IsRequired { get; set; } = false;

		[Export("isTicketRequired")]
		public bool IsTicketRequired { get; set; } = false;

		[Export("message")]
        public string Message {
            get => _message;
            set {
                this.WillChangeValue ("message");
                this._message = value;
                this.DidChangeValue ("message");

                this.EnableOKButton ();
            }
        }
        [Export("name")]
        public string Name {
            get => this._name;
            set {
                this.WillChangeValue ("name");
                this._name = value;
                this.DidChangeValue ("name");
            }
        }
        [Export("startDateTime")]
        public string StartDateTime {
            get => this._startDateTime;
            set {
                this.WillChangeValue ("startDateTime");
                this._startDateTime = value;
                this.DidChangeValue ("startDateTime");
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

		[Export("ticketNumberEnabled")]
        public bool TicketNumberEnabled
		{
            get => this._ticketNumberEnabled;
            set
			{
                this.WillChangeValue ("ticketNumberEnabled");
                this._ticketNumberEnabled = value;
                this.DidChangeValue ("ticketNumberEnabled");
            }
        }

		public new ConnectionLogCloseConnectionCommentView View => (ConnectionLogCloseConnectionCommentView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Runs once the nib's outlets are connected; the initial button state computed
            // afterwards is skipped while DialogHost is still null.
            this.headerView.Title = UIResources.FrmConnectionLogCloseConnectionComment_WizardTitle;
            this.headerView.Image = ImageResources.RibbonNoteLarge;

            this.EnableOKButton();
        }
        
        #endregion

        #region Public

        /// <summary>
        /// Both times and the duration are turned into strings by FormatManager, so the bound
        /// labels show preformatted text.
        /// </summary>
        public void LoadDataInControls(String name, DateTime? startDateTime, DateTime? endDateTime)
        {
            this.Name = name;

            this.StartDateTime = FormatManager.FormatDateTime(startDateTime);
            this.EndDateTime = FormatManager.FormatDateTime(endDateTime);
            this.Duration = FormatManager.GetDurationText(startDateTime, endDateTime);
        }
        
        #endregion
        #region Callback

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Only a non-blank comment in an editable dialog is remembered; a blank comment still
            // lets the dialog close, since true is returned either way.
            if (!IsNullEmptyOrWhiteSpace(this.Message))
            {
                if (!this.IsReadOnly)
                {
                    OptionManager.OptionExtension.LastClosePromptSelrovia.Add(this.Message);
                    OptionManager.SaveOptionExtension();
                }
            }

            return true;
        }
        
        /// <summary>
        /// Used for viewing an existing entry: changes the title and sets IsReadOnly so OK adds
        /// nothing to the history.
        /// </summary>
        public void ReadOnly()
        {
	        this.Title = UIResources.lblViewEntryComment;
            this.IsReadOnly = true;
        }
        #endregion
        #region Private

        /// <summary>
        /// Removes Environment.NewLine sequences and trims, so null, "" and "  " give true while "
        /// a " gives false.
        /// </summary>
        static bool IsNullEmptyOrWhiteSpace(string p_val)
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
            // The comment requirement is tested before the ticket requirement; with
            // IsTicketRequired true, Message "note" and TicketNumber null, the second branch
            // disables OK.
            if (IsNullEmptyOrWhiteSpace(this.Message) && this.IsRequired)
            {
				okButton.Enabled = false;
            }
			else if (IsNullEmptyOrWhiteSpace(this.TicketNumber) && this.IsTicketRequired)
			{
				okButton.Enabled = false;
			}
			else
			{
				okButton.Enabled = true;
			}

			// Cancel depends only on IsRequired: a required comment disables it, while a required
			// ticket alone leaves it enabled.
			this.DialogHost.CancelButton.Enabled = !this.IsRequired;
        }
        #endregion
    }
}
