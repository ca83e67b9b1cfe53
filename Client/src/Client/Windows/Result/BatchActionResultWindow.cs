/*
 * Shows the outcome of a batch action in a modal dialog, with success, skipped and error counts
 * and a text list of per-connection messages. The constructor loads the dialog layout from a
 * builder, binds the [UI] fields with Autoconnect, translates the labels, stores the results and
 * only then calls LoadResult, which needs the bound fields. The error and skipped rows are hidden
 * when their count is zero. Each result whose connection the data source engine can find adds one
 * line to the text view, and lines for failed results get a red background.
 */
using System;
using System.Globalization;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows.Result
{
    public class BatchActionResultWindow : BaseModalDialog
    {
        [UI]
        private readonly Label lblSuccess = default;
        [UI]
        private readonly Label lblSuccessCount = default;
        [UI]
        private readonly Label lblSkipped = default;
        [UI]
        private readonly Label lblSkipCount = default;
        [UI]
        private readonly Label lblErrors = default;
        [UI]
        private readonly Label lblErrorCount = default;
        [UI]
        private readonly TextView txtMessage = default;

        public BatchActionResultWindow(BatchActionResults batchActionResults) : this(batchActionResults, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect must run before LoadResult, because until it does the [UI] fields still hold
        /// their default null values.
        /// </summary>
        private BatchActionResultWindow(BatchActionResults batchActionResults, Builder builder) : base(builder.GetRawOwnedObject(nameof(BatchActionResultWindow)))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.BatchActionResults = batchActionResults;

            this.LoadResult();
        }

        private BatchActionResults BatchActionResults
        {
            get;
            set;
        }

        private void LoadResult()
        {
            // With no results the labels keep their layout defaults and the text view stays empty.
            if (this.BatchActionResults == null)
            {
                return;
            }

            // A count below one hides both the caption and the number; the count text is still
            // written below.
            if (this.BatchActionResults.ErrorCount < 1)
            {
                this.lblErrorCount.Visible = false;
                this.lblErrors.Visible = false;
            }

            if (this.BatchActionResults.SkipCount < 1)
            {
                this.lblSkipCount.Visible = false;
                this.lblSkipped.Visible = false;
            }

            this.lblSuccessCount.Text = this.BatchActionResults.SuccessCount.ToString(CultureInfo.InvariantCulture);
            this.lblErrorCount.Text = this.BatchActionResults.ErrorCount.ToString(CultureInfo.InvariantCulture);
            this.lblSkipCount.Text = this.BatchActionResults.SkipCount.ToString(CultureInfo.InvariantCulture);

            // The tag must be in the buffer's tag table before ApplyTag can use it.
            var failureTag = new TextTag("batchActionFailed") { Background = "Red" };
            this.txtMessage.Buffer.TagTable.Add(failureTag);
            var skippedTag = new TextTag("batchActionSkipped");
            // Counts lines actually written, not results, so it stays equal to the line number of
            // the next inserted message.
            var index = 0;

            foreach (var result in this.BatchActionResults.Results)
            {
                // Results that were not applicable are left out of the message list entirely.
                if (result.Status == BatchActionResultStatus.SkippedNotApplicable)
                    continue;

                var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(result.ConnectionId);
                // A result whose connection is not found writes no line and does not advance
                // index.
                if (connection != null)
                {
                    var str = $@"{connection.Name}: {result.Message}";

                    var insertIter = this.txtMessage.Buffer.EndIter;
                    this.txtMessage.Buffer.Insert(ref insertIter, str + Environment.NewLine);
                    var iter = this.txtMessage.Buffer.GetIterAtLine(index);
                    var iterEnd = this.txtMessage.Buffer.EndIter;

                    if (result.Status == BatchActionResultStatus.Failed)
                    {
                        this.txtMessage.Buffer.ApplyTag(failureTag, iter, iterEnd);
                    }

                    index++;
                }
            }
        }
    }
}
