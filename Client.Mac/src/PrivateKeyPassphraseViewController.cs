/*
 * Asks for the passphrase of a private key. The dialog's OK button is retitled to open and is
 * enabled through the computed hasPassphrase flag. That flag is tied to passphrase through a KVO
 * dependency declaration, so every change to the notifying Passphrase setter also re-evaluates the
 * button state.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Core.Data;
using Core.Types;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PrivateKeyPassphraseViewController")]
	public partial class PrivateKeyPassphraseViewController : BasePasswordViewController
	{
		string passphrase = String.Empty;

		#region Constructor

        public PrivateKeyPassphraseViewController(IntPtr handle) : base(handle)
        {
        }

		[Export("initWithCoder:")]
		public PrivateKeyPassphraseViewController(NSCoder coder) : base(coder)
		{
		}

		public PrivateKeyPassphraseViewController() : base("PrivateKeyPassphraseView")
		{
		}

		#endregion

		#region Properties

		[Export("hasPassphrase")]
		public bool HasPassphrase
		{
			get
			{
				// Whitespace counts as no passphrase: "  " gives false while "a" gives true, so
				// blank input keeps OK disabled.
				return !String.IsNullOrWhiteSpace(this.Passphrase);
			}
		}

		[Export("passphrase")]
		public string Passphrase
		{
			get
			{
				return this.passphrase;
			}
            set
            {
                this.WillChangeValue("passphrase");
                this.passphrase = value;
                this.DidChangeValue("passphrase");
            }
		}

		public new PrivateKeyPassphraseView View
		{
            get
            {
                return (PrivateKeyPassphraseView)base.View;
            }
		}

        /// <summary>
        /// The exported selector follows the keyPathsForValuesAffecting&lt;Key&gt; pattern, which
        /// tells KVO that hasPassphrase depends on passphrase; without it, observers of the
        /// computed flag would never be told it changed.
        /// </summary>
        [Export("keyPathsForValuesAffectingHasPassphrase")]
        public static NSSet KeyPathsForValuesAffectingIsApplicationPasswordSelected()
        {
            return new NSSet("passphrase");
        }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.headerView.Title = UIResources.FrmPrivateKeyPassphrase_WizardTitle;
            this.headerView.Image = ImageResources.RibbonPrivateKeyLarge;

            if (this.DialogHost != null)
            {
                this.DialogHost.OKButton.Title = UIResources.butOpen;
                // Enabled follows hasPassphrase directly, with no transformer, so it relies on the
                // dependency declared above to update.
                this.DialogHost.OKButton.Bind("Enabled".ToNSString(), this, "hasPassphrase", ObjectHelper.NSDictionaryEmpty);
            }
        }
	}
}
