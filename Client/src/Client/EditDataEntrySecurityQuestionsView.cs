/*
 * Runs a dialog for editing a connection's five security-question answers in password fields. The
 * constructor keeps the given model in a field, which is exposed to Objective-C key-value coding
 * under the name connectionModel. AwakeFromNib runs after the nib's outlets are connected. It sets
 * the header, hides the host's cancel button when there is a host, then sets up and binds each
 * field.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Addins.SecurityTools;
using Foundation;
using ObjCRuntime;
using System;
using System.Security.Cryptography;
using Client.Controls;
using Client.Scaffolds;
using MarkdownSharp;

namespace Client
{
	[Register ("EditDataEntrySecurityQuestionsView")]
	public partial class EditDataEntrySecurityQuestionsView : BaseView
	{
		public EditDataEntrySecurityQuestionsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public EditDataEntrySecurityQuestionsView(NSCoder coder) : base (coder)
		{}
	}

	[Register ("EditDataEntrySecurityQuestionsViewController")]
	public partial class EditDataEntrySecurityQuestionsViewController : BaseViewController
	{
		/// <summary>
		/// Set only by the model constructor; the nib and handle constructors leave it null.
		/// </summary>
		private ConnectionModel _connectionModel;

		public EditDataEntrySecurityQuestionsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public EditDataEntrySecurityQuestionsViewController(NSCoder coder) : base (coder)
		{}

		/// <summary>
		/// Loads the dialog's nib by its resource name from the main bundle.
		/// </summary>
		public EditDataEntrySecurityQuestionsViewController(ConnectionModel connectionModel) 
            : base (AddinResources.EditDataEntrySecurityQuestionsValues_Dialog, Foundation.NSBundle.MainBundle)
        {
			_connectionModel = connectionModel;
		}

		public new EditDataEntrySecurityQuestionsView View => (EditDataEntrySecurityQuestionsView) base.View;

		/// <summary>
		/// The export makes this private property reachable by Objective-C key-value coding as
		/// connectionModel.
		/// </summary>
		[Export ("connectionModel")]
        private ConnectionModel ConnectionModel => _connectionModel;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            headerView.Title = UIResources.FrmEditDataEntrySecurityQuestionsValues_WizardTitle;
            headerView.Image = ImageResources.RibbonSecurityLarge;

            // DialogHost can be null when the controller is not shown in a dialog host, so the
            // cancel button is hidden only when there is a host.
            if (DialogHost != null)
            {
                DialogHost.CancelButton.Hidden = true;
            }

            // All five fields hide the option button and show the toggle button, which sets the
            // same behavior on every answer field.
            securityPasswordView1.ShowOptionButton = false;
            securityPasswordView1.ShowToggleButton = true;
            // nameof gives only the member name, so each field's value is bound to the key
            // SecurityQuestionNValue on this controller, with N running from 1 to 5.
            securityPasswordView1.TextField.Bind("value", this,nameof(ConnectionModel.SecurityQuestion1Value));

            securityPasswordView2.ShowOptionButton = false;
            securityPasswordView2.ShowToggleButton = true;
            securityPasswordView2.TextField.Bind("value", this,nameof(ConnectionModel.SecurityQuestion2Value));

            securityPasswordView3.ShowOptionButton = false;
            securityPasswordView3.ShowToggleButton = true;
            securityPasswordView3.TextField.Bind("value", this,nameof(ConnectionModel.SecurityQuestion3Value));

            securityPasswordView4.ShowOptionButton = false;
            securityPasswordView4.ShowToggleButton = true;
            securityPasswordView4.TextField.Bind("value", this,nameof(ConnectionModel.SecurityQuestion4Value));

            securityPasswordView5.ShowOptionButton = false;
            securityPasswordView5.ShowToggleButton = true;
            securityPasswordView5.TextField.Bind("value", this, nameof(ConnectionModel.SecurityQuestion5Value));
		}
	}
}
