/*
 * The settings editor for S3 connections, loaded from the "S3ConnectionSettingsView" nib and
 * driven by key-value coding bindings. The view binds a bucket-selection choice through exported
 * properties. Setting that choice falls back to a default when the value is missing or unknown,
 * then updates whether the bucket name field is enabled. Before OK is accepted, it checks that an
 * access key ID and a secret are present. If all buckets was chosen, it also clears the forced
 * bucket. CleanupUI disposes the outlets.
 */
using System;

using Foundation;
using AppKit;


using Daldevel.RemoteDesktopManager.Business;

using Daldevel.RemoteDesktopManager.Properties;

using Client;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("S3ConnectionSettingsViewController")]
	[EditorForTypeDescriptor(typeof(S3ConnectionTypeDescriptor))]
	public class S3ConnectionSettingsViewController : BaseSettingsViewController
	{
		#region Constructors
		public S3ConnectionSettingsViewController(nint handle) : base(handle) { }

		[Export("initWithCoder:")]
		public S3ConnectionSettingsViewController(NSCoder coder) : base(coder) { }

		public S3ConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) :
			base(descriptor, "S3ConnectionSettingsView", NSBundle.MainBundle)
        {

        }
        #endregion

        /// <summary>
        /// The cast throws InvalidCastException if the loaded view is not an
        /// S3ConnectionSettingsView.
        /// </summary>
        public new S3ConnectionSettingsView View => (S3ConnectionSettingsView)base.View;

        #region Bindings
        private AmazonBucketSelection _selectedAmazonBucketSelection;

        private bool _enableBucketName = false;

        [Export("enableBucketName")]
        private bool EnableBucketName
        {
            get
            {
                return _enableBucketName;
            }
            set
            {
                // The Will/Did pair must wrap the assignment so that KVO observers bound to
                // "enableBucketName" see the change and refresh.
                WillChangeValue("enableBucketName");

                _enableBucketName = value;

                DidChangeValue("enableBucketName");
            }
        }

        private NSArray _availableAmazonBucketSelection;

        [Export("availableAmazonBucketSelection")]
        private NSArray AvailableAmazonBucketSelection
        {
            get
            {
                // The list is built on first read and cached, so later reads return the same
                // NSArray.
                if (_availableAmazonBucketSelection == null) {

                    _availableAmazonBucketSelection = UIHelper.GetEnumValues<AmazonBucketSelection>(null);
                }

                return _availableAmazonBucketSelection;
            }
        }

        /// <summary>
        /// This property is write-only for bindings. A null or undefined enum value becomes the
        /// default: SpecificBucket when ForcedBucket is non-empty, otherwise AllBuckets.
        /// </summary>
        [Export("selectedAmazonBucketSelection")]
        private EnumValueModel _selectedAmazonBucketSelectionEnum
        {
            set
            {
                WillChangeValue("selectedAmazonBucketSelection");

                if (value == null || !Enum.IsDefined(typeof(AmazonBucketSelection), value.Value))
                {
                    _selectedAmazonBucketSelection = GetDefaultBucketSelection();
                }
                else
                {
                    _selectedAmazonBucketSelection = (AmazonBucketSelection)value.Value;
                }

                DidChangeValue("selectedAmazonBucketSelection");

                // This runs after DidChangeValue, so the enabled state always follows the
                // selection just stored.
                ZEnableBucketName();
            }
        }

        #endregion

        public override bool OnBeforeOKClick()
        {
            if (string.IsNullOrEmpty(this.ConnectionModel.S3.AccessKeyId))
            {
                Kernel.UIService.ShowWarningMessage(MsgResources.TheAccessKeyIDIsRequired, false);
                return false;
            }

            // The secret is read from the password view's text field rather than the model, so
            // this relies on the pvSecretAccessKey outlet being connected.
            if (string.IsNullOrEmpty(pvSecretAccessKey.TextField.StringValue))
            {
                Kernel.UIService.ShowWarningMessage(MsgResources.SecretKeyIsRequired, false);
                return false;
            }

            // Clearing the forced bucket keeps the model consistent with the choice, so a later
            // GetDefaultBucketSelection yields AllBuckets.
            if (_selectedAmazonBucketSelection == AmazonBucketSelection.AllBuckets)
            {
                this.ConnectionModel.S3.ForcedBucket = string.Empty;
            }

	        return true;
        }

        private void ZEnableBucketName()
        {
            // True only for SpecificBucket, which turns the bucket name field on through its
            // binding.
            this.EnableBucketName = _selectedAmazonBucketSelection == AmazonBucketSelection.SpecificBucket;
        }

        private AmazonBucketSelection GetDefaultBucketSelection()
        {
            if (!string.IsNullOrEmpty(ConnectionModel.S3.ForcedBucket))
            {
                return AmazonBucketSelection.SpecificBucket;
            }
            else
            {
                return AmazonBucketSelection.AllBuckets;
            }
        }

        [Outlet]
        private RDMPasswordView pvSecretAccessKey { get; set; }

        [Outlet]
        private NSButton rbShowAllBuckets { get; set; }

        [Outlet]
        private NSButton rbShowSpecBucket { get; set; }

        /// <summary>
        /// Each outlet is disposed and set to null, so a second call does nothing.
        /// </summary>
        private void CleanupUI()
        {
            if (pvSecretAccessKey != null)
            {
                pvSecretAccessKey.Dispose();
                pvSecretAccessKey = null;
            }

            if (rbShowAllBuckets != null)
            {
                rbShowAllBuckets.Dispose();
                rbShowAllBuckets = null;
            }

            if (rbShowSpecBucket != null)
            {
                rbShowSpecBucket.Dispose();
                rbShowSpecBucket = null;
            }
        }

        private bool IsSelectedBucketSelection(EnumValueModel x)
        {
            // Enum entries are matched by their integer value against the current selection.
            return x.Value == (int)_selectedAmazonBucketSelection;
        }

        private bool IsDefaultBucketSelection(EnumValueModel x)
        {
            return x.Value == (int)GetDefaultBucketSelection();
        }

        private void OnLocalPathSelected(string[] selectedFiles)
        {
            // A null or empty result leaves LocalPath unchanged. When several paths are given,
            // only the first one is kept.
            if (selectedFiles == null || selectedFiles.Length < 1)
            {
                return;
            }

            ConnectionModel.S3.LocalPath = selectedFiles[0];
        }
    }
}
