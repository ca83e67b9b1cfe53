/*
 * Shows a credential prompt with username and password fields. Initialize resets the username and
 * password to empty strings before base initialization runs. AwakeFromNib sets the header from
 * Title, or from a default when Title is empty, and then defers focus placement to
 * SetFirstResponder so it runs on a later run-loop pass.
 */
using System;
using AppKit;
using Client;
using Core.Graphics;
using Core.Utilities;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDPCredentialPromptViewController")]
	public class RDPCredentialPromptViewController : BasePasswordViewController
	{
		[Outlet]
		HeaderView hvHeaderView
		{
			get;
			set;
		}

		[Outlet]
		NSSecureTextField txtPassword
		{
			get;
			set;
		}

		[Outlet]
		NSTextField txtUserName
		{
			get;
			set;
		}

		string _title;
		string _domain;
		string _password;
		string _username;
		string _serverExplanation;

		#region constructors

		void ReleaseDesignerOutlets()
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
			if(hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}

		public RDPCredentialPromptViewController(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDPCredentialPromptViewController(NSCoder coder) : base(coder)
		{
		}

		public RDPCredentialPromptViewController(string server) : base(RDMFreeLocalization._Resources_RDPCredentialPromptViewController_nib)
		{
		}
		#endregion constructors

		/// <summary>
		/// Unlike Title, the Domain, Password, Username and ServerExplanation setters raise no KVO
		/// change notification.
		/// </summary>
		[Export("domain")]
		public string Domain
		{
			get
			{
				return _domain;
			}
			set
			{
				_domain = value;
			}
		}

		[Export("password")]
		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				_password = value;
			}
		}
			
		[Export("username")]
		public string Username
		{
			get
			{
				return _username;
			}
			set
			{
				_username = value;
			}
		}

		[Export("serverExplanation")]
		public string ServerExplanation
		{
			get
			{
				return _serverExplanation;
			}
			set
			{
				_serverExplanation = value;
			}
		}

		/// <summary>
		/// Observers are notified on change. A null or empty Title at AwakeFromNib makes the header
		/// fall back to the default login title.
		/// </summary>
		[Export("title")]
		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				WillChangeValue("title");
				_title = value;
				DidChangeValue("title");
			}
		}

		public new RDPCredentialPromptView View
		{
			get
			{
				return (RDPCredentialPromptView)base.View;
			}
		}
			
		/// <summary>
		/// The zero-delay PerformSelector queues SetFirstResponder on the run loop instead of
		/// calling it inline.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			hvHeaderView.Image = ImageResources.RibbonCredentialsLarge;
			hvHeaderView.Title = string.IsNullOrEmpty(Title) ? UIResources.FrmUserLogin_WizardTitle : Title;

			// SetFirstResponder can only be call after view is showned otherwise Autolayout cause issue for textbox.
			PerformSelector(new Selector("setFirstResponder"), null, 0);
		}
			
		/// <summary>
		/// Focuses the username field when Username is null, empty or whitespace, and the password
		/// field otherwise; for example, a Username of "  " focuses the username field. A field
		/// that is not yet in a window receives no focus.
		/// </summary>
		[Export("setFirstResponder")]
		public void SetFirstResponder()
		{
			if (String.IsNullOrWhiteSpace(Username))
			{
				txtUserName.Window?.MakeFirstResponder(txtUserName);
			}
			else
			{
				txtPassword.Window?.MakeFirstResponder(txtPassword);
			}
		}

		/// <summary>
		/// Both values are set before base.Initialize, so SetFirstResponder sees an empty Username
		/// and focuses the username field unless a caller assigns one later.
		/// </summary>
		protected override void Initialize()
		{
			Username = String.Empty;
			Password = String.Empty;

			base.Initialize();
		}
	}
}
