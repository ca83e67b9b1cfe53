/*
 * Drives a dialog that reports a database exception. AwakeFromNib runs after the nib outlets are
 * connected: it fills the header, renames the host's OK and Cancel buttons, and sets up an extra
 * button held in _buttonDetails. The exception given to the constructor decides what that button
 * does. For a DisconnectConnectionException, it resets the connection history of the data source
 * carried by the exception and closes the dialog with Retry. For any other exception, it shows or
 * hides a read-only text view holding the exception text. The shown text is published through the
 * KVO key "message". An accepted Cancel sends a schema error log to support.
 */
using System;
using System.Collections.Generic;

using Foundation;
using AppKit;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DatabaseResult;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business.Licensing;

using DialogResult = System.Windows.Forms.DialogResult;

namespace Daldevel.RemoteDesktopManager
{
	#region SchemaErrorViewController

	[Register("SchemaErrorViewController")]
	public partial class SchemaErrorViewController : BaseViewController
	{
		/// <summary>
		/// Decides what _buttonDetails does when clicked; AwakeFromNib sets it once, based on the
		/// exception type.
		/// </summary>
		private enum OtherButtonMode
		{
			Details,
			FixIt
		}

		public SchemaErrorViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public SchemaErrorViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// Loads the "SchemaError" nib from the main bundle; ex may be null, and AwakeFromNib then
		/// uses an empty details text.
		/// </summary>
		public SchemaErrorViewController(System.Exception ex) : base("SchemaError", NSBundle.MainBundle)
		{
			this._exception = ex;
		}

		private readonly System.Exception _exception;
		private DatabaseConnectionDataSource _databaseConnectionDataSource;
		private string _message;
		private OtherButtonMode _otherButtonMode;

		/// <summary>
		/// Created in code rather than in the nib and returned by AdditionalDialogControls;
		/// AwakeFromNib sets its title, visibility and click handler.
		/// </summary>
		readonly NSButton  _buttonDetails = new NSButton();


		#region IBOutlet

		[Outlet] private HeaderView hvHeaderView { get; set; }
		[Outlet] private NSImageView imageHeader { get; set; }
		[Outlet] private NSTextView txtDetails { get; set; }
		[Outlet] private NSLayoutConstraint txtDetailsHeight { get; set; }
		[Outlet] private NSScrollView txtDetailsScrollView { get; set; }

		/// <summary>
		/// Each outlet is disposed and then nulled behind a null check, so a second call does
		/// nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (imageHeader != null)
			{
				imageHeader.Dispose();
				imageHeader = null;
			}
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
			if (txtDetails != null)
			{
				txtDetails.Dispose();
				txtDetails = null;
			}
			if (txtDetailsHeight != null)
			{
				txtDetailsHeight.Dispose();
				txtDetailsHeight = null;
			}
			if (txtDetailsScrollView != null)
			{
				txtDetailsScrollView.Dispose();
				txtDetailsScrollView = null;
			}
		}

        #endregion

        /// <summary>
        /// Returns a new one-element array on each call, but it always wraps the same
        /// _buttonDetails instance.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get { return new[] {_buttonDetails}; }
        }

		/// <summary>
		/// Typed access to the root view; the cast throws if the nib's root view is not a
		/// SchemaErrorView.
		/// </summary>
		public new SchemaErrorView View
		{
			get
			{
				return (SchemaErrorView) base.View;
			}
		}

		/// <summary>
		/// WillChangeValue and DidChangeValue around the write notify Cocoa bindings that observe
		/// "message"; writing _message directly would leave bound UI showing the old text.
		/// </summary>
		[Export("message")]
		private string Message
		{
			get { return this._message; }
			set
			{
				this.WillChangeValue("message");
				this._message = value;
				this.DidChangeValue("message");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.imageHeader.Image = ImageResources.ErrorLarge.ToNSImage();
			this._buttonDetails.Title = UIResources.butDetails;
			this._buttonDetails.SetButtonType(NSButtonType.MomentaryPushIn);
			this._buttonDetails.BezelStyle = NSBezelStyle.Rounded;
			this._buttonDetails.Activated += _buttonDetails_Activated;


			this.hvHeaderView.Title = UIResources.FrmSchemaError_WizardTitle;
			// Titles are changed only when a dialog host exists; without one there are no OK or
			// Cancel buttons to rename.
			if (this.DialogHost != null)
			{
				this.DialogHost.OKButton.Title = UIResources.butClose;
				this.DialogHost.CancelButton.Title = UIResources.butSendSupportRrequest;
			}

			if (this._exception is DisconnectConnectionException)
			{
				this.ConfigureDisconnectConnectionException((DisconnectConnectionException) this._exception);
			}
			else
			{
				this._otherButtonMode = OtherButtonMode.Details;

				// Editable is turned on only for the assignment and off again, so the user ends up
				// with read-only text.
				this.txtDetails.Editable = true;
				this.txtDetails.Value = (this._exception == null) ? string.Empty : this._exception.ToString();
				this.txtDetails.Editable = false;

				// Do not show the "Details" button if the "DisableStackTrace" is enabled (always show at debug level).
				if (((OptionManager.Options.DisableStackTrace) && ((DebugLevel)OptionManager.Options.DebugLevel == DebugLevel.Error)))
				{
					// The button is hidden only when stack traces are disabled, the debug level is
					// exactly Error, and this is not a development computer; any other combination
					// keeps it visible.
					if (Kernel.SystemService.IsDevelopmentComputer == false)
					{
						this._buttonDetails.Hidden = true;
					}
				}

				// Do not show the "Details" button if stacktrace is empty.
				if (this._buttonDetails.Hidden == false)
				{
					// Also hidden when there is nothing to reveal, for example when ex was null
					// and the text was set to an empty string.
					if (string.IsNullOrEmpty(this.txtDetails.Value))
					{
						this._buttonDetails.Hidden = true;
					}
				}
				// Alternate displayed message
				Message = UIResources.lblAnUnexpectedDatabaseSchemaError;
				// At the Another debug level, the raw exception message replaces the resource
				// text, as long as an exception exists.
				if (OptionManager.Options.IsDebugLevel(DebugLevel.Another))
					if (_exception != null)
						Message = _exception.Message;
			}
		}

		void _buttonDetails_Activated (object sender, EventArgs e)
		{
			switch(this._otherButtonMode)
			{
				  case OtherButtonMode.Details:
			        {
			            // The height flips between 0 and 180 points: 180 becomes 0, and 0 or less
			            // becomes 180. Scroll view visibility flips on the same click, so the two
			            // must start in matching states.
			            this.txtDetailsHeight.Constant = (this.txtDetailsHeight.Constant > 0) ? 0 : 180;
			            this.txtDetailsScrollView.Hidden = !this.txtDetailsScrollView.Hidden;
			            break;
			        }
				case OtherButtonMode.FixIt:
			        {
						var result = DialogResult.None;
						// The finally block runs even after the early return or when the reset
						// throws. In those cases the dialog closes with DialogResult.None; it
						// closes with Retry only after a successful reset.
						try
						{
							if (this._databaseConnectionDataSource == null)
							{
								return;
							}

							_databaseConnectionDataSource.ResetConnectionHistorySQL();
							result = DialogResult.Retry;
						}
						finally
						{
							if (this.DialogHost != null)
							{
								this.DialogHost.Close(result);
							}
						}
						break;
			        }
			}
		}

		protected override bool OnBeforeCancelClick()
		{
			if (!base.OnBeforeCancelClick())
			{
				return false;
			}

			// Only a DatabaseConnectionDataSource receives the log; with any other current data
			// source, Cancel still goes ahead without sending anything.
			var dataSource = DataSourceManager.DataSource as DatabaseConnectionDataSource;
			if (dataSource != null)
			{
				dataSource.SendSchemaToSupport(this.GetJsonLogSchemaError());
			}

			return true;
		}

		private void ConfigureDisconnectConnectionException(DisconnectConnectionException disconnectConnectionException)
		{
            this.Message = disconnectConnectionException.Message;

			this._otherButtonMode = OtherButtonMode.FixIt;

			this._buttonDetails.Title = UIResources.butFixIt;

            // The details text is left empty on this path. The button is hidden when the exception
            // carries no DatabaseConnectionDataSource or when that source does not support
            // resetting connection history.
            _databaseConnectionDataSource = disconnectConnectionException.Value as DatabaseConnectionDataSource;
            _buttonDetails.Hidden = _databaseConnectionDataSource == null || !_databaseConnectionDataSource.SupportResetConnectionHistorySQL;
		}
	}

	#endregion
}
