/*
 * Controls a credential prompt whose domain, username, password, server explanation and title are
 * exported under key names so the nib can bind to them. AwakeFromNib fills in the header and then
 * schedules a showPrivilegeEscalation message. SetFirstResponder puts keyboard focus on the
 * username field or on the password field. Initialize starts both credential strings as empty
 * strings.
 */
using System;
using Foundation;
using AppKit;
using Client;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDPCredentialPromptViewController")]
	public class RDPCredentialPromptViewController : BasePasswordViewController
	{
		private string _title;

		public RDPCredentialPromptViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDPCredentialPromptViewController(NSCoder coder) : base(coder)
		{
		}

		public RDPCredentialPromptViewController(string server) : base("RDPCredentialPromptView")
		{
		}


		[Export("domain")]
		public string Domain { get; set; }

		[Export("password")]
		public string Password { get; set; }

		[Export("username")]
		public string Username { get; set; }

		[Export("serverExplanation")]
		public string ServerExplanation { get; set; }

		/// <summary>
		/// The setter wraps the assignment in WillChangeValue and DidChangeValue, so observers
		/// bound to "title" see values assigned from code.
		/// </summary>
		[Export("title")]
		public string Title
		{
			get => _title;
			set
			{
				WillChangeValue("title");
				_title = value;
				DidChangeValue("title");
			}
		}

		public new RDPCredentialPromptView View => (RDPCredentialPromptView)base.View;

		[Outlet]
		private HeaderView hvHeaderView { get; set; }

		[Outlet]
		private NSSecureTextField txtPassword { get; set; }

		[Outlet]
		private NSTextField txtUserName { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.RibbonCredentialsLarge;
			// A null or empty Title falls back to the login wizard title.
			hvHeaderView.Title = !string.IsNullOrEmpty(Title) ? Title : UIResources.FrmUserLogin_WizardTitle;
            // A delay of 0.0 queues the selector on the run loop instead of calling it at once, so
            // it runs after this method and the rest of the nib setup have returned.
            PerformSelector(new ObjCRuntime.Selector("showPrivilegeEscalation"), null, 0.0);
        }

		[Export("setFirstResponder")]
		public void SetFirstResponder()
		{
			// A username made only of whitespace counts as missing, so focus goes to the username
			// field. The null-conditional Window means nothing happens when the field is not yet
			// in a window.
			if (string.IsNullOrWhiteSpace(Username))
            {
                txtUserName.Window?.MakeFirstResponder(txtUserName);
            }
            else
            {
                txtPassword.Window?.MakeFirstResponder(txtPassword);
            }
        }

		protected override void Initialize()
		{
			// Both strings are set before base.Initialize runs, so they are empty rather than null
			// by the time the base class does its work.
			Username = string.Empty;
			Password = string.Empty;
            base.Initialize();
        }

		/// <summary>
		/// Each outlet is disposed and then set to null, and the null checks turn a repeated call
		/// into a no-op.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (txtPassword != null)
			{
				txtPassword.Dispose();
				txtPassword = null;
			}

			if (txtUserName != null)
			{
				txtUserName.Dispose();
				txtUserName = null;
			}

			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}
	}
}
