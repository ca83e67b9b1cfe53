/*
 * Drives a dialog page for checking out a connection. It shows the connection's name with
 * variables resolved and exposes comment and timeout through key-value coding for the nib's
 * bindings. When there is no name, AwakeFromNib collapses the name row.
 */
using System;
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;

using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PromptCheckOutSettingsView")]
	public class PromptCheckOutSettingsView : BaseView
	{
		public PromptCheckOutSettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public PromptCheckOutSettingsView (NSCoder coder) : base (coder)
		{
		}
	}

	[Register ("PromptCheckOutSettingsViewController")]
	public class PromptCheckOutSettingsViewController : BaseViewController
	{
		private readonly string _name = string.Empty;
		private string _comment = string.Empty;
		public PromptCheckOutSettingsViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public PromptCheckOutSettingsViewController (NSCoder coder) : base (coder)
		{
		}

        /// <summary>
        /// A null connection leaves Name empty, which later makes AwakeFromNib hide the name group.
        /// Otherwise the name is resolved once here, because _name is read-only.
        /// </summary>
        public PromptCheckOutSettingsViewController(Connection connection = null)
            : base ("PromptCheckOutSettingsView", NSBundle.MainBundle)
		{
            if (connection == null)
            {
				return;
			}

            _name = VariableManager.ReplaceVariables(connection.Name, connection, 0, true);
        }


		[Outlet]
		NSLayoutConstraint gbNameHeight { get; set; }

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		/// <summary>
		/// Comment and Timeout raise change notifications around each write so bound controls
		/// refresh. Their setters are private, so only this class can change them.
		/// </summary>
		[Export ("comment")]
		public string Comment {
			get { return _comment; }
			private set {
				WillChangeValue ("comment");
				_comment = value;
				DidChangeValue ("comment");
			}
		}

		[Export ("name")]
		public string Name {
			get { return _name; }
		}

		private int _timeout = 0;
		[Export ("timeout")]
		public int Timeout {
			get { return _timeout; }
			private set {
				WillChangeValue ("timeout");
				_timeout = value;
				DidChangeValue ("timeout");
			}
		}

		public new PromptCheckOutSettingsView View {
			get {
				return (PromptCheckOutSettingsView)base.View;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			hvHeaderView.Image = ImageResources.RibbonCheckOutLarge;
			hvHeaderView.Title = UIResources.FrmPromptCheckOutSettings_WizardTitle;

			// A zero height constraint collapses the name group rather than leaving an empty row.
			if (string.IsNullOrEmpty (Name)) {
				gbNameHeight.Constant = 0;
			}
		}
	}
}
