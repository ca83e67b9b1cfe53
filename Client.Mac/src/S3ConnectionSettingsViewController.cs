/*
 * Edits an S3 connection's settings, tied to S3ConnectionTypeDescriptor by the
 * EditorForTypeDescriptor attribute. AwakeFromNib sets up the secret key field, derives the bucket
 * radio state from ForcedBucket and binds the secret text to the S3 model. The two bucket
 * properties drive each other, and ForcedBucket is cleared when all buckets is chosen. Before OK,
 * the access key and the secret text must both be non-empty, and the browse button writes a chosen
 * folder to LocalPath.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Client.Scaffolds;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(S3ConnectionTypeDescriptor))]
    [Register("S3ConnectionSettingsViewController")]
    public partial class S3ConnectionSettingsViewController : BaseSettingsViewController
    {
        bool _showSpecificBucket;
        bool _showAllBuckets = true;

        public S3ConnectionSettingsViewController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public S3ConnectionSettingsViewController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// Uses the class name as the nib name, loaded from the main bundle.
        /// </summary>
        public S3ConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(S3ConnectionSettingsViewController), NSBundle.MainBundle)
        {
        }
      
        /// <summary>
        /// ShowAllBuckets and ShowSpecificBucket are radio-button state, kept as opposites. Each
        /// setter sets the other to !value, and the equality guard stops the mutual recursion after
        /// one step. The change notices use the exported keys.
        /// </summary>
        [Export("showAllBuckets")]
        public bool ShowAllBuckets
        {
            get
            {
                return _showAllBuckets;
            }
            set
            {
                if (_showAllBuckets != value)
                {
                    WillChangeValue("showAllBuckets");
                    this._showAllBuckets = value;
                    DidChangeValue("showAllBuckets");

                    // Only switching to all buckets clears ForcedBucket; choosing a specific
                    // bucket leaves its current value in place.
                    if (value == true)
                        this.ConnectionModel.S3.ForcedBucket = String.Empty;

                    ShowSpecificBucket = !value;
                }
            } 
        }

        [Export("showSpecificBucket")]
        public bool ShowSpecificBucket
        {
            get
            {                
                return _showSpecificBucket;
            }
            set
            {
                if (_showSpecificBucket != value)
                {
                    WillChangeValue("showSpecificBucket");
                    this._showSpecificBucket = value;
                    DidChangeValue("showSpecificBucket");

                    ShowAllBuckets = !value;
                }
            }            
        }

        /// <summary>
        /// Hides the base View with a typed cast, which throws if the loaded view is not an
        /// S3ConnectionSettingsView.
        /// </summary>
        public new S3ConnectionSettingsView View {
            get { return (S3ConnectionSettingsView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.pvSecretAccessKey.ShowOptionButton = false;
            this.pvSecretAccessKey.ShowToggleButton = true;
            // A non-empty ForcedBucket gives false, which notifies and sets ShowSpecificBucket
            // true; that setter's ShowAllBuckets = false then stops at the guard. An empty one
            // gives true, already the field's value, so nothing changes.
            ShowAllBuckets = String.IsNullOrEmpty(this.ConnectionModel.S3.ForcedBucket);

            this.pvSecretAccessKey.TextField.Bind(new NSString(nameof(NSTextField.StringValue)), this.ConnectionModel.S3, "secretAccessKeyID", ObjectHelper.NSDictionaryEmpty);
        }

        public override bool OnBeforeOKClick()
        {
            // Checks run in order, and the first failure warns and returns false, so only one
            // warning appears per click.
            if (String.IsNullOrEmpty(this.ConnectionModel.S3.AccessKeyId))
            {
                Kernel.UIService.ShowWarningMessage(MsgResources.TheAccessKeyIDIsRequired, false);
                return false;
            }

            // The secret is checked on the text field itself, not on a model property.
            if (String.IsNullOrEmpty(this.pvSecretAccessKey.TextField.StringValue))
            {
                Kernel.UIService.ShowWarningMessage(MsgResources.SecretKeyIsRequired, false);
                return false;
            }

            return true;
        }

        partial void butBrowse_Click(Foundation.NSObject sender)
        {
            var folder = Kernel.UIService.ShowSelectFolder(this.ConnectionModel.S3.LocalPath);
            // A cancelled or empty choice becomes null, which OnFolderSelected ignores, so
            // LocalPath keeps its value.
            OnFolderSelected(string.IsNullOrEmpty(folder) ? null : new[] { folder });
        }

        void OnFolderSelected(string[] result)
        {
            if (result == null || result.Length < 1)
                return;

            // Only the first path is used.
            this.ConnectionModel.S3.LocalPath = result[0];
        }
    }
}
