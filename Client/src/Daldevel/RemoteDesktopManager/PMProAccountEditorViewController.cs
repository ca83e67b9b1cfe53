/*
 * Edits one PMPro token entry in a dialog and keeps the host's OK button enabled only while user
 * name, workstation and token are all non-empty. AwakeFromNib binds the password view to the
 * model's Token and observes the three fields, ObserveValue re-evaluates the OK state on each
 * change, and Release removes the same observers. On OK, a token already present in another entry
 * is rejected, whatever its letter case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenters;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using MacCore;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PMProAccountEditorViewController")]
	public partial class PMProAccountEditorViewController : BaseViewController
	{
		#region Constructors

		// Called when created from unmanaged code
		public PMProAccountEditorViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public PMProAccountEditorViewController(NSCoder coder) : base(coder)
		{
		}

		#endregion

		#region Members

		/// <summary>
		/// When false, the entry being edited is also in existingTokens and is skipped during the
		/// duplicate check.
		/// </summary>
		readonly bool isNew;
		readonly bool tokenOnlyMode;
		/// <summary>
		/// Entries checked for duplicates; when null, the check uses the tokens in saved settings
		/// instead.
		/// </summary>
		readonly PMProTokenModel[] existingTokens;
		string headerTitle;
		PMProTokenModel pmProToken;
		string[] usernames;
		HeaderView headerViewField;
		Client.Controls.RDMPasswordView pvPasswordField;

		#endregion

		#region Outlets

		[Outlet] HeaderView headerView
		{
			get { return headerViewField; }
			set { headerViewField = value; }
		}

		[Outlet] Client.Controls.RDMPasswordView pvPassword
		{
			get { return pvPasswordField; }
			set { pvPasswordField = value; }
		}

		#endregion

		#region Actions

		[Action("butBrowseClick:")]
		void BrowseClick(NSObject sender)
		{
			// A null result leaves the current workstation unchanged.
			var result = Kernel.UIService.SelectHost(null);

			if (result != null)
			{
				PmProToken.Workstation = result;
			}
		}

		#endregion

		#region Overridden Members

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = HeaderTitle;
			headerView.Image = ImageResources.CredentialPMProLarge;

			pvPassword.ShowToggleButton = true;
			pvPassword.ShowOptionButton = false;

			// Continuous updates push each keystroke into Token, so the Token observer fires while
			// typing, not only when editing ends.
			pvPassword.TextField.Bind(nameof(pvPassword.StringValue), PmProToken, nameof(PmProToken.Token), NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

			// Each observer registered here has a matching RemoveObserver in Release.
			PmProToken.AddObserver(this, nameof(PmProToken.UserName), NSKeyValueObservingOptions.New, IntPtr.Zero);
			PmProToken.AddObserver(this, nameof(PmProToken.Workstation), NSKeyValueObservingOptions.New, IntPtr.Zero);
			PmProToken.AddObserver(this, nameof(PmProToken.Token), NSKeyValueObservingOptions.New, IntPtr.Zero);

			// Sets the initial state here because observers only report later changes; for
			// example, an empty Workstation keeps OK disabled.
			DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(PmProToken.UserName) && !string.IsNullOrEmpty(PmProToken.Workstation) && !string.IsNullOrEmpty(PmProToken.Token);
		}

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if (keyPath == nameof(PmProToken.UserName) || keyPath == nameof(PmProToken.Workstation) || keyPath == nameof(PmProToken.Token))
			{
				if (ofObject == PmProToken)
				{
					DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(PmProToken.UserName) && !string.IsNullOrEmpty(PmProToken.Workstation) && !string.IsNullOrEmpty(PmProToken.Token);
					return;
				}
			}

			base.ObserveValue(keyPath, ofObject, change, context);
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// Runs only after the base checks pass; a duplicate shows an error and blocks the OK
			// by returning false.
			if (IsTokenAlreadyUsed(PmProToken.Token))
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.ThisAuthorizationTokenIsAlreadyUsed);
				return false;
			}

			return true;
		}

		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			// Observers are removed only when the base release succeeds.
			PmProToken.RemoveObserver(this, nameof(PmProToken.UserName), IntPtr.Zero);
			PmProToken.RemoveObserver(this, nameof(PmProToken.Workstation), IntPtr.Zero);
			PmProToken.RemoveObserver(this, nameof(PmProToken.Token), IntPtr.Zero);

			return true;
		}

		bool IsTokenAlreadyUsed(string token)
		{
			// A null or empty token never counts as a duplicate.
			if (string.IsNullOrEmpty(token))
			{
				return false;
			}

			if (existingTokens == null)
			{
				return PMProManager.IsAuthTokenAlreadyInSettings(token);
			}

			foreach (var existing in existingTokens)
			{
				// When editing, the entry whose PmProToken equals the one being edited is skipped,
				// so the token is not matched against itself.
				if (!isNew)
				{
					if (PmProToken.PmProToken == existing.PmProToken)
					{
						continue;
					}
				}

				// Upper-casing both sides makes the match case-insensitive: "ab12" counts as used
				// when an existing entry holds "AB12".
				if (existing.Token.ToUpper() == token.ToUpper())
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Collects distinct user names from existingTokens into Usernames, in their original order
		/// and ignoring null entries.
		/// </summary>
		void LoadUsernames()
		{
			var names = new List<string>();

			if (existingTokens != null)
			{
				foreach (var existing in existingTokens)
				{
					if (existing != null)
					{
						if (!names.Contains(existing.UserName))
						{
							names.Add(existing.UserName);
						}
					}
				}
			}

			Usernames = names.ToArray();
		}
		#endregion
	}
}
