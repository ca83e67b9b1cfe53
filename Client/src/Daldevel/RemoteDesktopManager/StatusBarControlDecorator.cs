/*
 * Builds and refreshes the main window's status bar. The constructor subscribes to user
 * notifications, and Initialize then adds three controls to the footer: an activity view for
 * messages, an entry-count label and a right-aligned version label. SetControlStates fills the
 * labels and calls ResetVersionLabel. Messages that arrive before Initialize are dropped, because
 * the activity view is still null.
 */
using AppKit;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager {
    public
    class StatusBarControlDecorator : BaseControlDecorator {
        #region variable
        private Client.Controls.IDEActivityView _IDEActivityView;
        private NSTextField _DataSourceInfo;
        private NSTextField _VersionInfo;
        #endregion

        #region property
        public Client.WindowFooter Footer { get; private set; }
        #endregion

        #region constructors
        public StatusBarControlDecorator() {
            // The subscription starts at construction, before any footer exists; ObserveMessage
            // guards against that.
            Kernel.UserNotificationService.AddObserver(ObserveMessage);
        }
        #endregion

        #region methods
        public void Initialize(NSWindow mainWindow, Client.WindowFooter footer) {
            Footer = footer;

            // Activity view takes 340 by 23 points, starting 4 points from the footer's left edge.
            CGRect messageFrame = new CGRect(4, 0, 340, 23);
            _IDEActivityView = new Client.Controls.IDEActivityView(messageFrame,
                                                                   Client.Controls.LCDPanelView.LCDPanelViewStyle.Ribbon,
                                                                   string.Empty);
            Footer.AddSubview(_IDEActivityView);

            // Placed 6 points right of the activity view: 340 + 6 = 346.
            _DataSourceInfo = new NSTextField(new CGRect(_IDEActivityView.Frame.Width + 6, 3, 90, 17))
            {
                TextColor = Client.ColorConstants.HightlightedGray,
                Editable = false,
                Selectable = false,
                DrawsBackground = false,
                Bezeled = false
            };
            _DataSourceInfo.Alignment = NSTextAlignment.Left;
            Footer.AddSubview(_DataSourceInfo);

            // With a footer 800 wide, the label spans x = 595 to 795, leaving 5 points at the
            // right.
            _VersionInfo = new NSTextField(new CGRect(Footer.Frame.Width - 205, 3, 200, 17))
            {
                TextColor = Client.ColorConstants.HightlightedGray,
                Editable = false,
                Selectable = false,
                DrawsBackground = false,
                Bezeled = false
            };
            _VersionInfo.Alignment = NSTextAlignment.Right;
            // A flexible left margin keeps the label pinned to the right edge as the footer
            // resizes.
            _VersionInfo.AutoresizingMask = NSViewResizingMask.MinXMargin;
            Footer.AddSubview(_VersionInfo);
        }

        public void ResetVersionLabel() {
            // Both labels are created together in Initialize, so this check makes the method do
            // nothing before Initialize.
            if(_DataSourceInfo != null) {
                _VersionInfo.StringValue = UIManager.VersionLabel;
            }
        }

        public void SetControlStates() {
            int entryCounter;

            // The count comes from the private connection engine when that service is current,
            // otherwise from the current UI engine.
            if(Kernel.PrivateConnectionService.IsCurrent) {
                entryCounter = PrivateConnectionManager.Engine.Stats.EntryCount;
            } else {
                entryCounter = EngineCurrencyManager.CurrentUIEngine.Stats.EntryCount;
            }
            if(_DataSourceInfo != null) {
                _DataSourceInfo.StringValue = LocalizationManager.GetEntryCountLabel(entryCounter);
            }

            ResetVersionLabel();
        }
        #endregion

        #region observer notification
        private void ObserveMessage(Core.IUserNotification data) {
            if(_IDEActivityView != null) {
                // Each notification's text is posted to the activity view as a new message.
                _IDEActivityView.PostMessage(new Client.IDEActivityMessage(data.Message));
            }
        }
        #endregion
    }
}
