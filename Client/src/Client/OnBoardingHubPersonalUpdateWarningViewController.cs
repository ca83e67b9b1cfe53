/*
 * Shows a notice page before Hub Personal onboarding. The constructor flag picks the header and
 * message: update-required wording when true, setup-required wording when false. An extra Update
 * in browser button opens the Hub Personal server address through TrackingManager without closing
 * the dialog. The host's OK button is relabelled Refresh when a host is attached. The message sits
 * in a single grid row, and the view's preferred size is the grid's minimum size with 75 points
 * added to the height.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Client
{
    public class OnBoardingHubPersonalUpdateWarningViewController : BaseViewController
    {
        /// <summary>
        /// Set once by the constructor and read only in LoadView, where it chooses both the header
        /// title and the message text.
        /// </summary>
        private bool verifyMigration;
        private NSButton butUpdate = new NSButton();

        public OnBoardingHubPersonalUpdateWarningViewController(bool exists)
        {
            verifyMigration = exists;
        }

        public override System.Collections.Generic.IEnumerable<NSControl> AdditionalDialogControls => new[] { butUpdate };

        public override void LoadView()
        {
            View = new BaseView();

            var headerView = new HeaderView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = verifyMigration ? UIResources.lblHubPersonalRequiresAnUpdate : UIResources.lblSetupRequired,
                Image = ImageResources.DataSourceHubPersonalLarge,
            };

            // When no host is attached, the title change is skipped instead of dereferencing null.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.lblRefresh;
            }

            headerView.EmbedUnder(View);

            butUpdate.Title = UIResources.lblUpdateInBrowser;
            butUpdate.BezelStyle = NSBezelStyle.Rounded;
            butUpdate.Bordered = true;
            butUpdate.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            butUpdate.SetButtonType(NSButtonType.MomentaryPushIn);
            // The handler goes through EventSubscriptionHandler with both the add and the remove
            // delegate, in the same way as the other onboarding pages.
            EventSubscriptionHandler.RegisterEventHandler(UpdateHubPersonal, h => butUpdate.Activated += h, h => butUpdate.Activated -= h);

            UIGrid grid = new UIGrid(this.Class.Name);
            var standardBox = grid.CreateBox();

            var text = verifyMigration ? MsgResources.YouAreCurrentlyUsingAnOlderVersionOfHubPersonalUpdateToProceedWithOnboarding : MsgResources.ToProceedFirstConfigureHubPersonalInYourBrowser;
            var label = new UIMultiLineLabelCell(text, 500, 84);
            standardBox.CreateRow(64, new[] { label });

            grid.EmbedUnder(View, headerView);
            var grisSize = grid.GetMinimumSize();

            View.PreferredSize = new CGSize(grisSize.Width, grisSize.Height + 75);

        }

        /// <summary>
        /// Only opens the address; the dialog stays open with its Refresh and Update buttons.
        /// </summary>
        private void UpdateHubPersonal(object sender, System.EventArgs e)
        {
            TrackingManager.OpenUrl(HubConnectionDataSource.HubPersonalServer);
        }
    }
}
