/*
 * Edits one token record in a dialog, with the OK button enabled only while its user name,
 * workstation and token are all non-empty. The constructor wraps the given tokens and current
 * token in models and gathers distinct user names for the list. AwakeFromNib binds the password
 * field to Token and observes three keys; ObserveValue uses them to re-evaluate the OK button, and
 * Release removes them. Before OK is accepted, the token is checked case-insensitively against the
 * other tokens, or against settings when no token list was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{	
	[Register("PMProAccountEditorViewController")]
	public class PMProAccountEditorViewController : BaseViewController
	{
		/// <summary>
		/// When false, the duplicate check skips the list entry that wraps the same token being
		/// edited.
		/// </summary>
		readonly bool _useDataSourceCheck;
		readonly bool _tokenOnlyMode;
		readonly PMProTokenModel[] _pmProTokenModels;

		public PMProAccountEditorViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PMProAccountEditorViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Edits currentToken (a new token when null) beside the other tokens, whose user names the
		/// list offers; in token-only mode the header asks for the missing token.
		/// </summary>
		public PMProAccountEditorViewController(PMProToken[] tokens, PMProToken currentToken, bool isNew, bool tokenOnly = false) : base("PMProAccountEditorViewController", NSBundle.MainBundle)
		{
			// A null token array leaves this null, which sends the duplicate check to settings and
			// leaves the user name list empty.
			_pmProTokenModels = tokens?.Select(t => new PMProTokenModel(t)).ToArray();
			_tokenOnlyMode = tokenOnly;
			// A null current token is replaced by a fresh one, so the bindings and observers set
			// up in AwakeFromNib have a model to work on.
			PmProToken = new PMProTokenModel(currentToken ?? new PMProToken());
			if (tokenOnly)
			{
				HeaderTitle = MsgResources.TheAuthorizationTokenIsMissingForThisWorkstationPleaseProvideIt;
			}
			RefreshUsernames();
		}

	    [Export("pmProToken")]
		public PMProTokenModel PmProToken { get; private set; }
		
		public new PMProAccountEditorView View => (PMProAccountEditorView) base.View;

		/// <summary>
		/// Raises change notifications around the store so anything bound to headerTitle sees the
		/// new value.
		/// </summary>
		[Export("headerTitle")]
		string HeaderTitle
		{
			get => _headerTitle;
			set
			{
				WillChangeValue(nameof(HeaderTitle));
				_headerTitle = value;
				DidChangeValue(nameof(HeaderTitle));
			}
		}
		string _headerTitle;

		[Export("tokenOnlyMode")]
		bool TokenOnlyMode => _tokenOnlyMode;
		
		[Export("usernames")]
		string[] Usernames { get; set; }

		[Outlet]
		HeaderView headerView { get; set; }

		[Outlet]
		RDMPasswordView pvPassword { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Outside token-only mode the constructor sets no title, so the header receives null.
			headerView.Title = HeaderTitle;
			headerView.Image = ImageResources.CredentialPMProLarge;

			pvPassword.ShowToggleButton = true;
			pvPassword.ShowOptionButton = false;

			// Continuous updating pushes each keystroke into Token, so the Token observer can
			// re-enable OK while the user types.
			pvPassword.TextField.Bind("objectValue", PmProToken, "Token", new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1)));

			// These three observers must match the three removals in Release.
			PmProToken.AddObserver(this,"Token", NSKeyValueObservingOptions.New, IntPtr.Zero);
			PmProToken.AddObserver(this,"Workstation", NSKeyValueObservingOptions.New, IntPtr.Zero);
			PmProToken.AddObserver(this,"UserName", NSKeyValueObservingOptions.New, IntPtr.Zero);
			// Sets the starting state here because the observers report only later changes, not
			// the current values.
			DialogHost.OKButton.Enabled = !String.IsNullOrEmpty(PmProToken.UserName) && !String.IsNullOrEmpty(PmProToken.Workstation) && !String.IsNullOrEmpty(PmProToken.Token);
		}

	    public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
	    {
	        // Only these three keys on the edited model drive the OK button; every other
	        // notification goes to the base class.
	        if ((keyPath == "Token" || keyPath == "Workstation" || keyPath == "UserName") && ofObject == PmProToken)
	        {
	            DialogHost.OKButton.Enabled = !String.IsNullOrEmpty(PmProToken.UserName) && !String.IsNullOrEmpty(PmProToken.Workstation) && !String.IsNullOrEmpty(PmProToken.Token);
	        }
	        else
	        {
	            base.ObserveValue(keyPath, ofObject, change, context);
            }
	    }

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// For example, if another entry holds "abc" and the user types "ABC", the error is
			// shown and the dialog stays open.
			if(IsAuthTokenAlreadyUsed(PmProToken.Token))
			{
    			Kernel.UIService.ShowErrorMessage(MsgResources.ThisAuthorizationTokenIsAlreadyUsed);
				
                return false;					
			}

			return true;
		}

	    public override bool Release()
	    {
			// Observers are removed only after the base release succeeds; if it fails they stay
			// registered.
			if (!base.Release())
			{
				return false;
			}

			PmProToken.RemoveObserver(this, "Token");
			PmProToken.RemoveObserver(this, "Workstation");
			PmProToken.RemoveObserver(this, "UserName");
		
			return true;
		}
		
		bool IsAuthTokenAlreadyUsed(string authorizationToken)
		{
			// An empty token never counts as a duplicate.
			if (string.IsNullOrEmpty(authorizationToken))
			{
				return false;
			}
			
			if (_pmProTokenModels == null)
			{
				// With no token list, the settings are the only source to check against.
				return PMProManager.IsAuthTokenAlreadyInSettings(authorizationToken);
			}
			
			foreach (var model in _pmProTokenModels)
			{
				// Compares the wrapped tokens by reference so the entry being edited does not
				// match its own token.
				if (!_useDataSourceCheck && PmProToken.PmProToken == model.PmProToken)
				{
					continue;
				}
				
				// Upper-casing both sides makes the match case-insensitive.
				if (model.Token.ToUpper() == authorizationToken.ToUpper())
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Builds the list of distinct user names in list order, skipping null models. Matching is
		/// case-sensitive, so "Bob" and "bob" both stay, while "a", "b", "a" yields "a", "b".
		/// </summary>
		void RefreshUsernames()
		{
			var users = new List<string>();
			
			if (_pmProTokenModels != null)
			{
				foreach (var pmProToken in _pmProTokenModels)
				{
					if (pmProToken != null)
					{
						if (!users.Contains(pmProToken.UserName))
						{
							users.Add(pmProToken.UserName);
						}
					}
				}
			}
			
			Usernames = users.ToArray();
		}

		[Action("butBrowseClick:")]
		void butBrowseClick(NSObject sender)
		{
			// A null result means no host was picked, so the current workstation is kept; a new
			// value triggers the Workstation observer.
			var workstation = Kernel.UIService.SelectHost();

			if (workstation != null)
			{
				PmProToken.Workstation = workstation;
			}
		}

		/// <summary>
		/// Disposes each outlet and clears it so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}
	}
}
