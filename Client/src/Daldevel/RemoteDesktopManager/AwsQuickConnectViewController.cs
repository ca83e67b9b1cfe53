/*
 * Collects a login name and a private key for an AWS instance connection, then copies them into
 * the connection's Putty settings when OK is pressed. Each exported property wraps its assignment
 * in WillChangeValue/DidChangeValue so nib bindings see every change. Picking a key type updates
 * EnablePrivateKeyData, which drives whether the pasted-key editor is enabled. The two browse
 * buttons share one open-panel helper but use different callbacks: one stores only the chosen
 * path, the other reads the file's text into PrivateKeyData.
 */
using System;
using System.IO;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AwsQuickConnectViewController")]
    public class AwsQuickConnectViewController : BaseViewController
    {
        /// <summary>
        /// Connection whose Putty settings OnBeforeOKClick overwrites; nothing else in this class
        /// changes it.
        /// </summary>
        private readonly Business.Connection aConnection;
        private AwsInstance awsInstance;
        private bool enablePrivateKeyData;
        private string instanceName;
        private string privateKeyData;
        private string privateKeyFileName;
        private string[] privateKeyTypes;
        private string selectedPrivateKeyType;
        private string userName;

        public AwsQuickConnectViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AwsQuickConnectViewController(NSCoder coder) : base(coder)
        {
        }

        public AwsQuickConnectViewController(AwsInstance awsInstance, Business.Connection connection) :
            base(nameof(AwsQuickConnectViewController), NSBundle.MainBundle)
        {
            this.awsInstance = awsInstance;
            aConnection = connection;
            // The public DNS name is preferred; when it is null or empty the private DNS name is
            // shown instead.
            InstanceName = !string.IsNullOrEmpty(awsInstance.PublicDnsName)
                ? awsInstance.PublicDnsName
                : awsInstance.PrivateDnsName;
            PrivateKeyTypes = new[] {UIResources.lblPrivateKeyFile, UIResources.lblPrivateKeyData};
            // Starts on the file option; the setter also sets EnablePrivateKeyData to false
            // through SelectedPrivateKeyType_SetNativeValue.
            SelectedPrivateKeyType = PrivateKeyTypes[0];
        }

        [Outlet]
        private HeaderView headerView { get; set; }

        [Export("instanceName")]
        public string InstanceName
        {
            get { return instanceName; }
            set
            {
                // The Will/Did pair around the assignment is what lets views bound to this key
                // refresh; the other exported properties follow the same pattern.
                WillChangeValue(nameof(InstanceName));
                instanceName = value;
                DidChangeValue(nameof(InstanceName));
            }
        }

        [Export("privateKeyData")]
        public string PrivateKeyData
        {
            get { return privateKeyData; }
            set
            {
                WillChangeValue(nameof(PrivateKeyData));
                privateKeyData = value;
                DidChangeValue(nameof(PrivateKeyData));
            }
        }

        [Export("privateKeyFileName")]
        public string PrivateKeyFileName
        {
            get { return privateKeyFileName; }
            set
            {
                WillChangeValue(nameof(PrivateKeyFileName));
                privateKeyFileName = value;
                DidChangeValue(nameof(PrivateKeyFileName));
            }
        }

        [Export("userName")]
        public string UserName
        {
            get { return userName; }
            set
            {
                WillChangeValue(nameof(UserName));
                userName = value;
                DidChangeValue(nameof(UserName));
            }
        }

        public AwsQuickConnectView View => (AwsQuickConnectView) base.View;

        [Export("enablePrivateKeyData")]
        private bool EnablePrivateKeyData
        {
            get { return enablePrivateKeyData; }
            set
            {
                WillChangeValue(nameof(EnablePrivateKeyData));
                enablePrivateKeyData = value;
                DidChangeValue(nameof(EnablePrivateKeyData));
            }
        }

        [Export("privateKeyTypes")]
        private string[] PrivateKeyTypes
        {
            get { return privateKeyTypes; }
            set
            {
                WillChangeValue(nameof(PrivateKeyTypes));
                privateKeyTypes = value;
                DidChangeValue(nameof(PrivateKeyTypes));
            }
        }

        [Export("selectedPrivateKeyType")]
        private string SelectedPrivateKeyType
        {
            get { return selectedPrivateKeyType; }
            set
            {
                WillChangeValue(nameof(SelectedPrivateKeyType));
                selectedPrivateKeyType = value;
                // The dependent flag is recomputed on every set, so the data editor's enabled
                // state always follows the selected label.
                SelectedPrivateKeyType_SetNativeValue();
                DidChangeValue(nameof(SelectedPrivateKeyType));
            }
        }

        [Action("butClearClick:")]
        private void ButClearClick(NSObject sender)
        {
            PrivateKeyData = string.Empty;
        }

        [Action("butPasteClick:")]
        private void ButPasteClick(NSObject sender)
        {
            // Confirmation is asked only when key data is already present; declining leaves the
            // existing text untouched.
            if (!string.IsNullOrEmpty(PrivateKeyData))
            {
                if (!UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToOverridePrivateKeyInformations))
                {
                    return;
                }
            }

            PrivateKeyData = string.Empty;
            // When the pasteboard holds no string, the field ends up empty.
            PrivateKeyData = NSPasteboard.GeneralPasteboard.GetStringForType(NSPasteboard.NSPasteboardTypeString) ?? string.Empty;
        }

        [Action("butPrivateKey2Click:")]
        private void ButPrivateKeyClick2(NSObject sender)
        {
            // The PrivateKeyFile callback loads the chosen file's contents into PrivateKeyData.
            DialogHelper.ShowOpenPanel(null, false, PrivateKeyFile, true, true);
        }

        [Action("butPrivateKeyClick:")]
        private void ButPrivateKeyClick(NSObject sender)
        {
            // The PrivateKeyNameFile callback keeps only the chosen path.
            DialogHelper.ShowOpenPanel(null, false, PrivateKeyNameFile, true, true);
        }

        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        public override bool OnBeforeOKClick()
        {
            aConnection.Putty.LoginName = UserName;

            // The choice is made by comparing against the localized label text; only the chosen
            // branch's field is written, so the other Putty key field keeps its earlier value.
            if (SelectedPrivateKeyType == UIResources.lblPrivateKeyFile)
            {
                aConnection.Putty.PrivateKeyFileName = PrivateKeyFileName;
                aConnection.Putty.PrivateKeyType = PrivateKeyType.File;
            }
            else
            {
                aConnection.Putty.PrivateKeyData = PrivateKeyData;
                aConnection.Putty.PrivateKeyType = PrivateKeyType.Data;
            }

            // The base class makes the final accept or reject decision after the settings are
            // copied.
            return base.OnBeforeOKClick();
        }

        public override void ViewDidLoad()
        {
            headerView.Title = UIResources.FrmAwsQuickConnect_WizardTitle;
            headerView.Image = ImageResources.RibbonQuickConnectLarge;

            // Reassigning the list does not reset SelectedPrivateKeyType, which keeps the value
            // set in the constructor.
            PrivateKeyTypes = new[] {UIResources.lblPrivateKeyFile, UIResources.lblPrivateKeyData};
        }


        private void SelectedPrivateKeyType_SetNativeValue()
        {
            EnablePrivateKeyData = SelectedPrivateKeyType == UIResources.lblPrivateKeyData;
        }

        private void PrivateKeyFile(string[] file)
        {
            // A cancelled or empty selection leaves the key data unchanged; only the first path is
            // used.
            if (ArrayUtils.IsNullOrEmpty(file))
                return;
            try
            {
                // Any read error is swallowed, so PrivateKeyData keeps its previous value.
                PrivateKeyData = File.ReadAllText(file[0]);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void PrivateKeyNameFile(string[] file)
        {
            if (ArrayUtils.IsNullOrEmpty(file))
                return;
            // Only the first selected path is stored.
            PrivateKeyFileName = file[0];
        }
    }
}
