/*
 * Shows the outcome of a clean-up run in a dialog: success and failure counts, plus the messages
 * of every result that did not succeed, joined into the detail field. Results come only through
 * the engine constructor; when built from a handle or coder they stay null, and AwakeFromNib then
 * sets only the header.
 */
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using AppKit;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CleanUpResultViewController")]
    public class CleanUpResultViewController : Client.BaseViewController
    {
        /// <summary>
        /// Null unless the engine constructor was used.
        /// </summary>
        readonly CleanUpResults cleanUpResults;
        #region Constructors

        // Called when created from unmanaged code
        public CleanUpResultViewController(NativeHandle handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public CleanUpResultViewController(NSCoder coder) : base(coder)
        {
        }

        public CleanUpResultViewController(ConnectionEngine engine, CleanUpResults cleanUpResults) : base(engine, "CleanUpResultView", NSBundle.MainBundle)
        {
            this.cleanUpResults = cleanUpResults;
        }

        #endregion

        public new CleanUpResultView View
        {
            get => (CleanUpResultView)base.View;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            headerView.Title = UIResources.lblCleanUpResult;
            headerView.Image = ImageResources.GetSvgImage("CleanUp", ImagePaletteType.DefaultColorsInTemplates, 32);

            // With no results, the count labels and detail field keep their nib contents.
            if (cleanUpResults == null)
            {
                return;
            }

            // The failed label is hidden when there are no errors, but its text is still set
            // below.
            if (cleanUpResults.ErrorCount < 1)
            {
                this.lblFailedCount.Hidden = true;
            }

            lblSuccessCount.StringValue = UIResources.lblSuccess + ": " + cleanUpResults.SuccessCount;
            lblFailedCount.StringValue = UIResources.lblFailed + ": " + cleanUpResults.ErrorCount;
            // Every result whose status is anything other than Successful adds its message plus
            // "\r\n"; for example two failures give "A\r\nB\r\n" after the existing text.
            foreach (CleanUpResult res in cleanUpResults.Results)
            {
                if (res.Status == CleanUpResultStatus.Successful)
                {
                    continue;
                }
                string completeMessage = res.Message;
                textViewDetail.StringValue = textViewDetail.StringValue + completeMessage + "\r\n";
            }
        }

        [Outlet]
        private Client.HeaderView headerView { get; set; }

        [Outlet]
        private NSTextField lblFailedCount { get; set; }

        [Outlet]
        private NSTextField lblSuccessCount { get; set; }

        [Outlet]
        private NSTextField textViewDetail { get; set; }

        /// <summary>
        /// Disposes each outlet and clears it, so a repeated call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (lblFailedCount != null)
            {
                lblFailedCount.Dispose();
                lblFailedCount = null;
            }

            if (lblSuccessCount != null)
            {
                lblSuccessCount.Dispose();
                lblSuccessCount = null;
            }

            if (textViewDetail != null)
            {
                textViewDetail.Dispose();
                textViewDetail = null;
            }
        }
    }
}
