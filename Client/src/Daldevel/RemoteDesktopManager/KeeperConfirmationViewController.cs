/*
 * Builds an AppKit dialog page that is shown while Keeper authentication waits for confirmation on
 * a data-key, device-approval or two-factor channel. Each constructor stores one channel, and
 * _requireCode decides from that channel's kind whether a code must be typed. LoadView lays out a
 * header, a waiting message and, when a code is needed, a text field bound to PushCode through
 * key-value binding, plus an optional red invalid-code notice. OnBeforeOKClick and ConfirmAndClose
 * end the page by closing the hosting dialog with a Cancel or Retry result.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Foundation;
using KeeperSecurity.Authentication;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    public class KeeperConfirmationViewController : BaseViewController
    {
        private string _pushCode;

        /// <summary>
        /// Exported for Objective-C key-value coding under "pushCode", the key the text-field
        /// binding in LoadView targets.
        /// </summary>
        [Export("pushCode")]
        public string PushCode
        {
            get { return _pushCode; }
            // WillChangeValue and DidChangeValue must bracket the store, in this order, so
            // key-value observers such as the bound field see the new value.
            private set
            {
                WillChangeValue("pushCode");
                _pushCode = value;
                DidChangeValue("pushCode");
            }
        }

        private readonly IDataKeyChannelInfo _ecrChannel;
        private readonly IDeviceApprovalChannelInfo _deviceApprovalChannel;
        private readonly bool _invalidCode;
        private readonly ITwoFactorChannelInfo _twoFactorChannel;

        /// <summary>
        /// True only for an OTP device-approval channel or an app-code two-factor channel; the
        /// data-key and native constructors leave both fields null, so it is false there.
        /// </summary>
        private bool _requireCode => (_deviceApprovalChannel is IDeviceApprovalOtpInfo) || (_twoFactorChannel is ITwoFactorAppCodeInfo);

        public KeeperConfirmationViewController(IntPtr handle) : base(handle)
        {
        }

        public KeeperConfirmationViewController(NSCoder coder) : base(coder)
        {
        }

        public KeeperConfirmationViewController(IDataKeyChannelInfo channel) : base(string.Empty, NSBundle.MainBundle)
        {
            _ecrChannel = channel;
        }

        public KeeperConfirmationViewController(IDeviceApprovalChannelInfo channel, bool invalidCode = false) : base(
            string.Empty, NSBundle.MainBundle)
        {
            _deviceApprovalChannel = channel;
            _invalidCode = invalidCode;
        }

        public KeeperConfirmationViewController(ITwoFactorChannelInfo channel, bool invalidCode = false) : base(
            string.Empty, NSBundle.MainBundle)
        {
            _twoFactorChannel = channel;
            _invalidCode = invalidCode;
        }

        /// <summary>
        /// Closes the host with Retry through ThreadManager.Invoke and does nothing if no
        /// DialogHost is attached.
        /// </summary>
        public void ConfirmAndClose()
        {
            ThreadManager.Invoke(() => { DialogHost?.Close(DialogResult.Retry); });
        }

        public override void LoadView()
        {
            // With nothing to type, the only action is to give up, so OK is relabelled Cancel and
            // the real Cancel button is hidden; OnBeforeOKClick turns that click into a Cancel
            // result.
            if (!_requireCode)
            {
                if (DialogHost != null)
                {
                    DialogHost.OKButton.Title = UIResources.butCancel;
                    DialogHost.CancelButton.Hidden = true;
                }
            }

            // Provisional size; the delayed update at the end of LoadView replaces the height once
            // the grid has laid out.
            PreferredContentSize = new CGSize(420, 300);

            View = new BaseView(new CGRect(new CGPoint(0, 0), new CGSize(420, 200)))
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            var header = new HeaderView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Image = ImageResources.CredentialKeeperLarge,
                Title = UIResources.gbKeeperConfirmation
            };

            View.AddSubview(header);
            // The header is fixed at 75 points high and pinned to the view's left, top and right;
            // the same 75 is added back when the height is recomputed.
            header.AddConstraint(NSLayoutConstraint.Create(header, NSLayoutAttribute.Height,
                NSLayoutRelation.Equal, 1, 75));
            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(header, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(header, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(header, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Right, 1, 0)
            });

            var grid = new UIGrid.UIGrid("grid");

            var uiBox = grid.CreateBox(null);

            var waitingRow = new UILabelCell(UIResources.lblWaitingForConfirmation, false)
            {
                NativeLabel =
                {
                    Alignment = NSTextAlignment.Center
                }
            };

            uiBox.CreateStandardRow(waitingRow);

            if (_requireCode)
            {
                var btn = new UITextFieldCell(200);

                // ContinuouslyUpdatesValue pushes each keystroke into PushCode, so the value is
                // current even if OK is clicked while the field still has focus.
                btn.NativeTextField.Bind("value", this, "pushCode", new NSObjectExtensions.BindingOptions
                {
                    ContinuouslyUpdatesValue = true
                });

                uiBox.CreateStandardRow(
                    new UILabelCell(UIResources.lblCode, 200, true), btn);

                // The notice appears only together with the code field, when the constructor was
                // given invalidCode = true.
                if (_invalidCode)
                {
                    var errorMsg = new UILabelCell(UIResources.lblInvalidCode, 160, false)
                    {
                        TopPadding = 3,
                        NativeLabel =
                        {
                            Alignment = NSTextAlignment.Left,
                            TextColor = NSColor.SystemRedColor
                        }
                    };

                    // The blank first cell is 200 wide, the same width as the code label, so the
                    // message starts in the field's column.
                    uiBox.CreateCheckboxRow(new UISpaceCell(200), errorMsg);
                }
            }

            var uiv = grid.EmbedUnder(View, header, null);

            // After 100 ms the height becomes the grid document height plus the 75-point header,
            // e.g. 120 gives 420×195; the continuation runs on a pool thread, so the update goes
            // through ThreadManager.Invoke.
            Task.Delay(100)
                .ContinueWith(t => { ThreadManager.Invoke(() => 
                    { PreferredContentSize = new CGSize(420, uiv.ContentView.DocumentView.Frame.Height + 75); }); });
        }

        public override bool OnBeforeOKClick()
        {
            // A veto from the base class stops the click before any closing logic runs.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Here OK shows Cancel: the dialog closes with Cancel, and false keeps the normal OK
            // path from also running.
            if (!_requireCode)
            {
                DialogHost?.Close(DialogResult.Cancel);
                return false;
            }

            return true;
        }
    }
}
