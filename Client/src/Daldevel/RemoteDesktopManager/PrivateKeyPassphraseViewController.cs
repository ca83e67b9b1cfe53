/*
 * Asks for a private key's passphrase in a dialog. After the nib loads, it sets the header and
 * renames the host's OK button to Open. That button's enabled state is bound to hasPassphrase.
 * Because Cocoa is told that hasPassphrase depends on passphrase, every edit of the passphrase
 * re-evaluates whether Open can be clicked.
 */
using System;
using Foundation;
using AppKit;

using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [RegisterAttribute("PrivateKeyPassphraseView")]
	public partial class PrivateKeyPassphraseView : BaseView
	{
		
		#region Constructors

		// Called when created from unmanaged code
		public PrivateKeyPassphraseView(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public PrivateKeyPassphraseView(NSCoder coder) : base(coder)
		{
		}

		#endregion
		
	}

    [RegisterAttribute("PrivateKeyPassphraseViewController")]    
	public partial class PrivateKeyPassphraseViewController : BasePasswordViewController
	{
		#region Constructors
		
		// Called when created from unmanaged code
		public PrivateKeyPassphraseViewController(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public PrivateKeyPassphraseViewController(NSCoder coder) : base(coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public PrivateKeyPassphraseViewController() : base("PrivateKeyPassphraseView")
		{
		}
		
        #endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.headerView.Title = UIResources.FrmPrivateKeyPassphrase_WizardTitle;
			this.headerView.Image = ImageResources.RibbonPrivateKeyLarge;
	
			// DialogHost can be null when the view is not shown in a dialog host; then the button
			// is neither renamed nor bound.
			if (this.DialogHost != null) 
			{
				this.DialogHost.OKButton.Title = UIResources.butOpen;
				// Binds the button's "enabled" to this controller's hasPassphrase key, so the
				// button tracks the passphrase without any manual refresh code.
				this.DialogHost.OKButton.Bind("enabled".ToNSString(), this, "hasPassphrase", ObjectHelper.NSDictionaryEmpty);
			}
		}
		
		#region Properties

		string _passphrase = string.Empty;
		
		[Export("passphrase")]
		public string Passphrase 
		{
			get { return _passphrase; }
			set 
			{
				// Notifying on "passphrase" also triggers observers of hasPassphrase, through the
				// dependency declared below.
				WillChangeValue("passphrase");
				_passphrase = value;
				DidChangeValue("passphrase");
			}
		}
		
		[Export("hasPassphrase")]
		public bool HasPassphrase
		{
			get
			{
				// Whitespace-only input counts as empty, so a passphrase of "  " keeps Open
				// disabled.
				return !string.IsNullOrWhiteSpace(this.Passphrase);
			}
		}
		
		/// <summary>
		/// Cocoa finds dependent keys by the exported selector
		/// keyPathsForValuesAffecting&lt;Key&gt;. The Export name ties this set to hasPassphrase,
		/// whatever the C# method is called.
		/// </summary>
		[Export("keyPathsForValuesAffectingHasPassphrase")]
		public static NSSet KeyPathsForValuesAffectingIsApplicationPasswordSelected()
		{
			return new NSSet("passphrase");
		}
		
		public new PrivateKeyPassphraseView View
		{
			get
			{
				return (PrivateKeyPassphraseView)base.View;
			}	
		}
		
		#endregion
	}
}
