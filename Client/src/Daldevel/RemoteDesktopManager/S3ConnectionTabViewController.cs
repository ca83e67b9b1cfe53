/*
 * Controller for the S3 connection tab, whose view comes from a nib and whose model is reached
 * through typed casts of the base properties. On OK it checks the required fields in a fixed order
 * and stops at the first one that is missing.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using PasswordManager.Business.Entries;
using Foundation;

using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under this name so that Objective-C, and the nib, can create the class.
    /// </summary>
    [Register("S3ConnectionTabViewController")]
    public class S3ConnectionTabViewController : BgalvoTecSourceViewController
    {
        public S3ConnectionTabViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public S3ConnectionTabViewController(NSCoder coder) : base(coder)
        {
        }

        public S3ConnectionTabViewController(S3ConnectionDataSource model) : base(S3ConnectionTabViewController_Constants.ViewNibName, NSBundle.MainBundle, model)
        {
        }

        public new Client.Scaffolds.S3ConnectionDataSourceModel ConnectionDataSource
        {
            get => base.ConnectionDataSource as Client.Scaffolds.S3ConnectionDataSourceModel;
            set => base.ConnectionDataSource = value;
        }

        /// <summary>
        /// The cast throws if the loaded view is not an S3ConnectionTabView.
        /// </summary>
        public new S3ConnectionTabView View => (S3ConnectionTabView)base.View;

        /// <summary>
        /// Only the first failing check shows a message; for example, with both the name and the
        /// access key empty, only the name message appears.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            // The name uses IsNullOrWhiteSpace while the other fields use IsNullOrEmpty, so a name
            // of "  " is rejected but a key of "  " passes.
            if (string.IsNullOrWhiteSpace(ConnectionDataSource.Name))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheDataSourceNameIsRequired);
                return false;
            }
            
            if (string.IsNullOrEmpty(ConnectionDataSource.AccessKeyId))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheAccessKeyIDIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionDataSource.SecretAccessKey))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheSecretAccessKeyIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionDataSource.KeyName))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheKeyNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionDataSource.BucketName))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheBucketNameIsRequired);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// The nib the S3 connection tab loads its view from.
    /// </summary>
    static class S3ConnectionTabViewController_Constants
    {
        public const string ViewNibName = "S3ConnectionTabView";
    }
}
