/*
 * Shows a dialog for a database schema error, built from the exception passed to the constructor.
 * `AwakeFromNib` chooses a mode for an extra button that the dialog host receives through
 * `AdditionalDialogControls`. For a `DisconnectConnectionException` the button becomes "Fix it",
 * which resets connection history on the exception's data source and closes the dialog with
 * `Retry`. For any other error the button toggles a collapsible details pane showing the exception
 * text. The host's cancel button is retitled to send a support request; `OnBeforeCancelClick`
 * performs that send.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using AppKit;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Newtonsoft.Json;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// View class for the schema error nib; both constructors only forward to `BaseView`.
    /// </summary>
    [Register("SchemaErrorView")]
    public class SchemaErrorView : BaseView
    {
        #region Constructor
        public SchemaErrorView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SchemaErrorView(NSCoder coder) : base(coder)
        {
        }
        #endregion
    }

    [Register("SchemaErrorViewController")]
    public partial class SchemaErrorViewController : BaseViewController
    {
        /// <summary>
        /// Created in code rather than in the nib, and handed to the dialog host through
        /// `AdditionalDialogControls`.
        /// </summary>
        private readonly NSButton _btnOther = new NSButton();
        /// <summary>
        /// Set only by the exception constructor; it is null when the controller is built from a
        /// handle or a coder.
        /// </summary>
        private readonly Exception _error;
        /// <summary>
        /// Set only on the disconnect path, and read by the Fix it action.
        /// </summary>
        private DatabaseConnectionDataSource _dataSource;
        private string _message;
        /// <summary>
        /// Defaults to `Details` (0) until `AwakeFromNib` chooses a mode.
        /// </summary>
        private OtherButtonMode _otherButtonMode;

        #region Construtor

        public SchemaErrorViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SchemaErrorViewController(NSCoder coder) : base(coder)
        {
        }

        public SchemaErrorViewController(Exception ex)
            : base(nameof(SchemaErrorViewController), NSBundle.MainBundle)
        {
            _error = ex;
        }

	    #endregion

        #region Properties
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                // Returns the same button instance on every call, so the host always receives the
                // one that `AwakeFromNib` configured.
                return new[] { _btnOther };
            }
        }
        public SchemaErrorView View
        {
            get
            {
                return (SchemaErrorView)base.View;
            }
        }

        /// <summary>
        /// Exported as `message` so the nib's label can bind to it; the Will/Did pair notifies that
        /// binding of each change.
        /// </summary>
        [Export("message")]
        private string Message
        {
            get
            {
                return _message;
            }

            set
            {
                WillChangeValue(nameof(Message));
                _message = value;
                DidChangeValue(nameof(Message));
            }
        }
        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.imageHeader.Image = ImageResources.ErrorLarge;
            this._btnOther.Title = UIResources.butDetails;
            this._btnOther.SetButtonType(NSButtonType.MomentaryPushIn);
            this._btnOther.BezelStyle = NSBezelStyle.Rounded;
            this._btnOther.Activated += _btnOther_Activated;
            this.hvHeaderView.Title = UIResources.FrmSchemaError_WizardTitle;

            // The host's OK button becomes Close and its Cancel button becomes the support-request
            // action. This happens only when a host is attached.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.butClose;
                DialogHost.CancelButton.Title = UIResources.butSendSupportRrequest;
            }

            // A disconnect exception takes its own setup and returns early, skipping the details
            // text and the debug-level message below.
            var disconnectException = _error as DisconnectConnectionException;

            if (disconnectException != null)
            {
                disconnectException_Processing(disconnectException);
                return;
            }

            _otherButtonMode = OtherButtonMode.Details;
            // The details text view is left read-only once it has been filled.
            txtDetails.Editable = true;
            this.txtDetails.Value = this._error?.ToString() ?? string.Empty;
            txtDetails.Editable = false;

            // The details button is hidden when stack traces are disabled and the debug level is
            // None, unless this is a development computer.
            if (OptionManager.Options.DisableStackTrace && OptionManager.Options.DebugLevel == DebugLevel.None)
            {
                if (!Kernel.SystemService.IsDevelopmentComputer)
                    this._btnOther.Hidden = true;
            }

            // An already visible details button is also hidden when there is no text to show, for
            // example when `_error` is null.
            if (!this._btnOther.Hidden)
                if (string.IsNullOrEmpty(this.txtDetails.Value))
                    this._btnOther.Hidden = true;

            // The generic message is the default. At file debug level with a known error, the
            // exception's own message replaces it.
            Message = UIResources.lblAnUnexpectedDatabaseSchemaError;
            if (OptionManager.Options.IsDebugLevel(DebugLevel.File) && _error != null)
            {
                Message = _error.Message;
            }
        }

        void disconnectException_Processing(DisconnectConnectionException ex)
        {
            Message = ex.Message;
            this._otherButtonMode = OtherButtonMode.FixIt;
            this._btnOther.Title = UIResources.butFixIt;
            this._dataSource = ex.Value as DatabaseConnectionDataSource;
            // Fix it is offered only when the exception's `Value` is a
            // `DatabaseConnectionDataSource` whose `SupportResetConnectionHistorySQL` is true.
            this._btnOther.Hidden = this._dataSource == null || !this._dataSource.SupportResetConnectionHistorySQL;
        }

        private void _btnOther_Activated(object sender, EventArgs e)
        {
            switch (this._otherButtonMode)
            {
                case OtherButtonMode.Details:
                    // Toggles the pane height between 0 and 180 (180 becomes 0 to collapse, 0
                    // becomes 180 to expand) and flips the scroll view's visibility with it.
                    this.txtDetailsHeight.Constant = (this.txtDetailsHeight.Constant > 0) ? 0 : 180;
                    this.txtDetailsScrollView.Hidden = !this.txtDetailsScrollView.Hidden;
                    break;
                case OtherButtonMode.FixIt:
                    // Stays `None` unless the reset completes.
                    var returnValue = DialogResult.None;

                    try
                    {
                        // This `return` still runs the `finally` block, so the dialog closes with
                        // `None`.
                        if (this._dataSource == null)
                            return;

                        this._dataSource.ResetConnectionHistorySQL();
                        returnValue = DialogResult.Retry;
                    }
                    finally
                    {
                        // The dialog closes even if the reset throws. It closes with `Retry` only
                        // after a successful reset.
                        if (DialogHost != null)
                            DialogHost.Close(returnValue);
                    }
                    break;
            }
        }

        /// <summary>
        /// The cancel button acts as "send support request". Schema metadata is sent only when the
        /// current data source is a `DatabaseConnectionDataSource`. The method returns true either
        /// way once the base check passes.
        /// </summary>
        protected override bool OnBeforeCancelClick()
        {
            if (!base.OnBeforeCancelClick())
            {
                return false;
            }

            var dataSource = DataSourceManager.DataSource as DatabaseConnectionDataSource;
            if (dataSource != null)
                dataSource.SendSchemaToSupport(this.GetMetaData());

            return true;
        }

        private enum OtherButtonMode
        {
            Details = 0,
            FixIt = 1,
        }
    }
}
