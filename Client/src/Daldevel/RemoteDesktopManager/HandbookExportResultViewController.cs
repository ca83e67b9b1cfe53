/*
 * Shows the result of a documentation export: a header, a row with green success and red error
 * counts, and a read-only text area listing each failed handbook page and attachment with the name
 * of its entry. The counts come only from the constructor arguments. Each text line also needs the
 * failure's connection to be found through EngineCurrencyManager.DataSourceEngine. LoadView builds
 * the whole layout, sizes the view from the grid's minimum size, and hides the dialog host's
 * cancel button when one exists.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using System;
using System.Globalization;
using System.Text;

namespace Daldevel.RemoteDesktopManager
{
    public class HandbookExportResultViewController : BaseViewController
    {
        /// <summary>
        /// Total number of items the export attempted. The success figure is this minus the lengths
        /// of both failure arrays.
        /// </summary>
        private readonly int exportCount;
        private readonly ConnectionHandbookPage[] handbookFailures;
        private readonly AttachmentItem[] imageFailures;

        /// <summary>
        /// Null failure arrays become empty arrays, so LoadView can read Length and loop over them
        /// without null checks.
        /// </summary>
        public HandbookExportResultViewController(ConnectionEngine engine, int exportCount, ConnectionHandbookPage[] handbookFailures, AttachmentItem[] imageFailures) : base(engine)
        {
            this.exportCount = exportCount;
            this.handbookFailures = handbookFailures ?? Array.Empty<ConnectionHandbookPage>();
            this.imageFailures = imageFailures ?? Array.Empty<AttachmentItem>();
        }

        public override void LoadView()
        {
            base.LoadView();

            View.TranslatesAutoresizingMaskIntoConstraints = false;

            HeaderView headerView = new HeaderView();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Title = UIResources.gbDocumentationExportResult;
            headerView.Image = ImageResources.DashboardExportLarge;
            headerView.EmbedUnder(View);

            UIGrid.UIGrid uiGrid = new UIGrid.UIGrid(Class.Name);
            var box = uiGrid.CreateBox(false);

            UILabelCell success = new UILabelCell(UIResources.lblSuccess, 120, true);
            success.NativeLabel.TextColor = NSColor.SystemGreen;
            // Example: exportCount 10 with 2 handbook failures and 1 image failure shows 7 here
            // and 3 under errors.
            UILabelCell successValue = new UILabelCell((exportCount - handbookFailures.Length - imageFailures.Length).ToString(CultureInfo.InvariantCulture), 80, false);
            successValue.NativeLabel.TextColor = NSColor.SystemGreen;
            successValue.NativeLabel.Alignment = NSTextAlignment.Left;

            UILabelCell errors = new UILabelCell(UIResources.lblErrors, 120, true);
            errors.NativeLabel.TextColor = NSColor.SystemRed;
            UILabelCell errorsValue = new UILabelCell((handbookFailures.Length + imageFailures.Length).ToString(CultureInfo.InvariantCulture), 80, false);
            errorsValue.NativeLabel.TextColor = NSColor.SystemRed;
            errorsValue.NativeLabel.Alignment = NSTextAlignment.Left;

            box.CreateStandardRow(success, successValue, errors, errorsValue);

            var details = new UITextViewCell(180, true);
            var sb = new StringBuilder();

            // A failure whose entry can't be found is left out of the text but still counted in
            // the error total above. Null items are skipped the same way.
            foreach (var failedDocumentation in handbookFailures)
            {
                if (failedDocumentation is null)
                {
                    continue;
                }

                var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(failedDocumentation.ConnectionID);

                if (connection is null)
                {
                    continue;
                }

                sb.Append(String.Format(MsgResources.CouldNotExportDocumentationXOfEntryY, failedDocumentation.Name, connection.Name));
                sb.Append(Environment.NewLine);
            }

            // Attachment failures are listed after all handbook failures, one line each, using the
            // attachment's file name.
            foreach (var failedImage in imageFailures)
            {
                if (failedImage is null)
                {
                    continue;
                }

                var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(failedImage.ConnectionID);

                if (connection is null)
                {
                    continue;
                }

                sb.Append(String.Format(MsgResources.CouldNotExportAttachmentXBelongingToYEntry, failedImage.Filename, connection.Name));
                sb.Append(Environment.NewLine);
            }

            ((NSMutableAttributedString)details.NativeTextView.TextStorage).SetString(new NSAttributedString(sb.ToString(), NSDictionary.FromObjectAndKey(NSColor.ControlText, AppkitConstants.NSForegroundColorAttributeName)));
            // The text was stored with the control text color attribute. Turning off Editable
            // leaves the list read-only.
            details.NativeTextView.Editable = false;

            box.CreateRow(details.GetMinimumRowHeight(), details);

            uiGrid.EmbedUnder(View, headerView);

            // Adds a fixed 75 points on top of the grid's minimum height for the preferred size.
            var minSize = uiGrid.GetMinimumSize();
            View.PreferredSize = new CGSize(minSize.Width, minSize.Height + 75);

            // The null-conditional check covers a controller shown without a dialog host, or a
            // host without a cancel button.
            if (DialogHost?.CancelButton is not null)
            {
                DialogHost.CancelButton.Hidden = true;
            }
        }
    }
}
