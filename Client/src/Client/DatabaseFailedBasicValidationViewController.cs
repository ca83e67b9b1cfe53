/*
 * Fills and runs one dialog page that reports a database or schema that failed basic validation.
 * AwakeFromNib builds the page. It lists the Values counts in a text view, words the header and
 * labels with "Schema" or "Database" by UseSchema, turns the host's cancel button into an Upgrade
 * button, and sets up a code-built Contact Support button. Values, UseSchema and ShowUpgrade are
 * read only there, so they must be set before the nib awakes. Clicking Upgrade goes through
 * OnBeforeCancelClick, which closes the host with Retry.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Domain.Database;
using System.Windows.Forms;



namespace Client
{
	[Register ("DatabaseFailedBasicValidationViewController")]
	public class DatabaseFailedBasicValidationViewController : BaseViewController
	{
        /// <summary>
        /// Not part of the nib: the host gets this button through AdditionalDialogControls. Its
        /// title, style and click handler are set in AwakeFromNib.
        /// </summary>
        private NSButton _contactSupportButton = new NSButton();

		public DatabaseFailedBasicValidationViewController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public DatabaseFailedBasicValidationViewController (NSCoder coder) : base (coder)
		{
		}

        /// <summary>
        /// Loads the view from the nib of that name in the main bundle. A null dataSource leaves
        /// the header without an image and makes Contact Support do nothing.
        /// </summary>
        public DatabaseFailedBasicValidationViewController(DatabaseConnectionDataSource dataSource) : base("DatabaseFailedBasicValidationView", NSBundle.MainBundle)
		{
			DataSource = dataSource;
		}

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new NSButton[] { _contactSupportButton };
            }
        }

		public DatabaseConnectionDataSource DataSource {get; private set; }

		/// <summary>
		/// Lowercased by the labels for use mid-sentence, but used as-is in the title and in the
		/// support text.
		/// </summary>
		public string SchemaOrDatabase
		{
			get
			{
				if (UseSchema)
				{
					return UIResources.lblSchema;
				}
				return UIResources.lblDatabase;
			}
		}

		public bool ShowUpgrade { get; set; }
		public bool UseSchema { get; set; }
		/// <summary>
		/// Must be non-null when AwakeFromNib runs, or enumerating Keys throws.
		/// </summary>
		public Dictionary<string, int> Values { get; set; }

		public new DatabaseFailedBasicValidationView View
		{
			get
			{
				return (DatabaseFailedBasicValidationView)base.View;
			}
		}

		[Outlet]
		private HeaderView headerView { get; set; }

		[Outlet]
		private NSTextView messageTextView { get; set; }

		[Outlet]
		private NSTextField validationFailedProductionWarningLabel { get; set; }

		[Outlet]
		private NSTextField validationFailedStagingOrTestLabel { get; set; }

		[Outlet]
		private NSTextField yourDatabaseHasFailedBasicValidationLabel { get; set; }



		public override void AwakeFromNib()
		{
			base.AwakeFromNib();


			var message = new StringBuilder();
			// One line per entry in dictionary order, e.g. {"Tables": 3, "Views": 0} gives
			// "Tables:3" and "Views:0".
			foreach (var key in Values.Keys)
			{
				var value = Values[key];
				message.AppendLine(string.Format("{0}:{1}", key, value == 0 ? "0" : value.ToString()));
			}

			// The text view ends up non-editable, so the report the user sends to support is the
			// text built here.
			messageTextView.Editable = true;
			messageTextView.Value = message.ToString();
			messageTextView.Editable = false;
			headerView.Title = string.Format(Daldevel.RemoteDesktopManager.Properties.UIResources.FrmDatabaseFailedBasicValidation_WizardTitle, SchemaOrDatabase);
			headerView.Image = DataSource?.DashboardImageLarge;
			yourDatabaseHasFailedBasicValidationLabel.StringValue = string.Format(UIResources.lblYourdatabaseHasFailedBasicValidation, SchemaOrDatabase.ToLower());
			validationFailedProductionWarningLabel.StringValue = string.Format(UIResources.lblValidatonFailedProductionWarning, SchemaOrDatabase.ToLower());
			validationFailedStagingOrTestLabel.StringValue = string.Format(UIResources.lblValidationFailedStagingOrTest, SchemaOrDatabase.ToLower());

			// The host's cancel button is repurposed as Upgrade and stays hidden unless
			// ShowUpgrade is set.
			if (DialogHost != null)
			{
				DialogHost.CancelButton.Title = UIResources.butUpgrade;
				DialogHost.CancelButton.Hidden = !ShowUpgrade;
			}

            _contactSupportButton.Title = UIResources.butContactSupport;
            _contactSupportButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _contactSupportButton.BezelStyle = NSBezelStyle.Rounded;

            _contactSupportButton.Activated += (sender, e) =>
            {
				if (DataSource == null)
				{
					return;
				}
				// Sends the displayed counts, e.g. "Database Schema = Tables:3".
				var sqlScript = messageTextView.Value;
				DataSource.SendSchemaToSupport(SchemaOrDatabase + " Schema = " + sqlScript); 
            };
		}

		/// <summary>
		/// Always returns false. When the base check passes, it closes the host itself with
		/// DialogResult.Retry, so Upgrade yields Retry rather than a cancel.
		/// </summary>
		protected override bool OnBeforeCancelClick()
		{
			if (!base.OnBeforeCancelClick())
			{
				return false;
			}

			DialogHost?.Close(DialogResult.Retry);

			return false;
		}

		/// <summary>
		/// Disposes and clears the five nib outlets; _contactSupportButton is not handled here.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (messageTextView != null)
			{
				messageTextView.Dispose();
				messageTextView = null;
			}

			if (yourDatabaseHasFailedBasicValidationLabel != null)
			{
				yourDatabaseHasFailedBasicValidationLabel.Dispose();
				yourDatabaseHasFailedBasicValidationLabel = null;
			}

			if (validationFailedProductionWarningLabel != null)
			{
				validationFailedProductionWarningLabel.Dispose();
				validationFailedProductionWarningLabel = null;
			}

			if (validationFailedStagingOrTestLabel != null)
			{
				validationFailedStagingOrTestLabel.Dispose();
				validationFailedStagingOrTestLabel = null;
			}
		}

	}
}
