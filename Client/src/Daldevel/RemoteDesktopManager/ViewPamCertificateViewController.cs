/*
 * Shows a read-only view of a PAM account's certificate and passphrase, each with a copy button
 * beside it. LoadView builds everything in order: the header, an account icon, the account label
 * and folder name, then a grid with a passphrase field and a multi-line certificate box, neither
 * of them editable. The copy buttons are kept in fields so that Release can detach the handlers
 * LoadView attached. Each copy handler sends its value to ClipboardManager and shows a tray
 * notification only when the copy reports success.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presentation;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    public class ViewPamCertificateViewController : BaseViewController
    {
        /// <summary>
        /// The account supplies the label, folder name and icon data shown at the top of the view.
        /// </summary>
        private readonly IPamAccountViewModel account;
        /// <summary>
        /// May be null: every read goes through ?. so a null shows empty fields and disabled copy
        /// buttons.
        /// </summary>
        private readonly PamCertificateInfo certificateInfo;
        /// <summary>
        /// Stored rather than local so that Release can unsubscribe from this button's Activated
        /// event.
        /// </summary>
        private UIButtonCell copyCertificateButton;
        private UIButtonCell copyPassphraseButton;
        
        public ViewPamCertificateViewController(Managers.ConnectionEngine engine, IPamAccountViewModel account, PamCertificateInfo certificateInfo): base(engine)
        {
            this.account = account;
            this.certificateInfo = certificateInfo;
        }

        public override void LoadView()
        {
            // Inside a dialog host, the host's cancel button is hidden before the base view is
            // built; without a host this step is skipped.
            if (DialogHost != null)
            {
                DialogHost.CancelButton.Hidden = true;
            }

            base.LoadView();

            View.TranslatesAutoresizingMaskIntoConstraints = false;

            var header = new HeaderView();
            header.TranslatesAutoresizingMaskIntoConstraints = false;
            header.Title = UIResources.gbViewPamCertificate;
            header.Image = ApplicationManager.Descriptor.ApplicationLarge;
            header.EmbedUnder(View);

            var iconView = new NSImageView();
            iconView.TranslatesAutoresizingMaskIntoConstraints = false;
            // The icon comes from a throwaway Connection typed as a PAM credential and carrying
            // the account's image name and bytes. ImageManager therefore resolves the image from
            // that data, and a null ImageName is passed as an empty string.
            iconView.Image = (AppKit.NSImage)Managers.ImageManager.GetLargeImage(Engine, new Connection()
            {
                ConnectionType = ConnectionType.PAM,
                ImageName = account.ImageName ?? string.Empty,
                Image = account.ImageBytes,
                PAM = new PamConnection()
                {
                    PamType = PamConnectionType.Credential
                }
            });
            iconView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(iconView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, 32.0f),
                NSLayoutConstraint.Create(iconView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 32.0f),
            });
            View.AddSubview(iconView);
            // The icon sits 20 points in from the left and 8 points below the header, beside the
            // label and folder name.
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(iconView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1.0f, 20.0f),
                NSLayoutConstraint.Create(iconView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, header, NSLayoutAttribute.Bottom, 1.0f, 8.0f),
            });

            var hostNameTextField = NSTextField.CreateLabel(account.Label);
            hostNameTextField.TranslatesAutoresizingMaskIntoConstraints = false;
            hostNameTextField.Font = NSFont.BoldSystemFontOfSize(NSFont.SystemFontSize);
            hostNameTextField.AddConstraint(NSLayoutConstraint.Create(hostNameTextField, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 17.0f));
            View.AddSubview(hostNameTextField);
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(hostNameTextField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, iconView, NSLayoutAttribute.Right, 1.0f, 10.0f),
                NSLayoutConstraint.Create(hostNameTextField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, header, NSLayoutAttribute.Bottom, 1.0f, 8.0f),
                NSLayoutConstraint.Create(hostNameTextField, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1.0f, -20.0f),
            });

            var folderNameTextField = NSTextField.CreateLabel(account.FolderName);
            folderNameTextField.TranslatesAutoresizingMaskIntoConstraints = false;
            folderNameTextField.Font = NSFont.BoldSystemFontOfSize(NSFont.SystemFontSize);
            folderNameTextField.TextColor = NSColor.DisabledControlText;
            folderNameTextField.AddConstraint(NSLayoutConstraint.Create(folderNameTextField, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, 17.0f));
            View.AddSubview(folderNameTextField);
            // The folder name starts 23 points below the header. The host label starts at 8 points
            // and is 17 points high, so it ends at 25 and the two labels overlap by 2 points.
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(folderNameTextField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, iconView, NSLayoutAttribute.Right, 1.0f, 10.0f),
                NSLayoutConstraint.Create(folderNameTextField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, header, NSLayoutAttribute.Bottom, 1.0f, 23.0f),
                NSLayoutConstraint.Create(folderNameTextField, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1.0f, -20.0f), 
            });
           
            var container = new UIGrid.UIGrid(Class.Name);
            var box = container.CreateBox(false);
            
            // Passphrase
            var passphraseTextField = new UITextFieldCell(certificateInfo?.Passphrase ?? "", 340) { RightPadding = 1 };
            // The passphrase is display-only; the copy button beside it is the way to take the
            // value.
            passphraseTextField.NativeTextField.Editable = false;
            copyPassphraseButton = new UIButtonCell((AppKit.NSImage)Resources.CopyTemplate, true);
            copyPassphraseButton.NativeButton.ToolTip = Properties.UIResources.lblCopy;
            copyPassphraseButton.NativeButton.Activated += CopyPassphrase;
            // The button is enabled only when the passphrase is neither null nor empty. With a
            // null certificateInfo, ?. gives null and the button stays disabled.
            copyPassphraseButton.NativeButton.Enabled = !string.IsNullOrEmpty(certificateInfo?.Passphrase);
            
            box.CreateStandardRow(
                new UICell[] { new UILabelCell(UIResources.lblPassphrase, 160, true), passphraseTextField, copyPassphraseButton }
            );
            
            // Certificate
            var certificateTextView = new UITextViewCell(180, 340, true) { RightPadding = 1 };
            certificateTextView.NativeTextView.Value = certificateInfo?.Certificate ?? "";
            certificateTextView.NativeTextView.Editable = false;
            copyCertificateButton = new UIButtonCell((AppKit.NSImage)Resources.CopyTemplate, true);
            copyCertificateButton.NativeButton.ToolTip = Properties.UIResources.lblCopy;
            copyCertificateButton.NativeButton.Activated += CopyCertificate;
            // Follows the same rule as the passphrase button, here applied to the certificate
            // text.
            copyCertificateButton.NativeButton.Enabled = !string.IsNullOrEmpty(certificateInfo?.Certificate);
            
            // This row's height is computed as the text view's height plus its top padding, unlike
            // the standard row used for the passphrase.
            box.CreateRow(
                certificateTextView.Height + certificateTextView.TopPadding,
                new UICell[] { new UILabelCell(UIResources.lblCertificate, 160, true), certificateTextView, copyCertificateButton }
            );
            
            var size = container.GetMinimumSize();
            // Adds a fixed 115 points (40 + 75) to the grid's minimum height. The grid itself is
            // embedded below the icon view.
            View.PreferredSize = new CGSize(size.Width, size.Height + 40 + 75);
            container.EmbedUnder(View, iconView);
        }

        public override bool Release()
        {
            // When the base class declines to release, the handlers stay attached and false is
            // passed back to the caller.
            if (!base.Release())
            {
                return false;
            }

            // Detaches the handlers attached in LoadView, so the buttons no longer reference this
            // controller.
            copyPassphraseButton.NativeButton.Activated -= CopyPassphrase;
            copyCertificateButton.NativeButton.Activated -= CopyCertificate;
            
            return true;
        }
        
        private void CopyCertificate(object sender, EventArgs e)
        {
            // Uses the shorter Copy overload for the certificate. A null certificate is passed
            // straight through, and the notification appears only if Copy returns true.
            if (ClipboardManager.Copy(Engine, certificateInfo?.Certificate))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
            }
        }

        private void CopyPassphrase(object sender, EventArgs e)
        {
            // The passphrase uses the longer Copy overload with explicit false flags and the
            // default copy method. It shows the same password-copied notification as the
            // certificate copy.
            if (ClipboardManager.Copy(Engine, certificateInfo?.Passphrase, false, false, ClipboardCopyMethod.Default))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
            }
        }
    }
}
