/*
 * Shows the outcome of a batch action in a modal dialog, with counts of successes, skips and
 * errors and a text list of the results that did not succeed, each named by its connection. The
 * public constructor creates a Gtk builder and hands it to the private one. That constructor takes
 * the dialog object from the builder, connects the marked fields, translates the window, stores
 * the results and fills the controls. The error and skip rows are hidden when their count is below
 * one, and lines for failed results get a red background through a tag in the text buffer.
 */
using System;
using System.Globalization;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows.Result
{
    public class BatchActionResultWindow : BaseModalDialog
    {
        /// <summary>
        /// These fields stay null until builder.Autoconnect(this) in the private constructor binds
        /// them to the builder's objects.
        /// </summary>
        [Builder.Object] private readonly Label lblSuccess = null;

        [Builder.Object] private readonly Label lblSuccessCount = null;

        [Builder.Object] private readonly Label lblSkipped = null;

        [Builder.Object] private readonly Label lblSkipCount = null;

        [Builder.Object] private readonly Label lblErrors = null;

        [Builder.Object] private readonly Label lblErrorCount = null;

        [Builder.Object] private readonly TextView txtMessage = null;

        public BatchActionResultWindow(BatchActionResults batchActionResults) : this(batchActionResults,
            BuilderHelper.CreateBuilder())
        {
        }

        private BatchActionResultWindow(BatchActionResults batchActionResults, Builder builder) : base(
            builder.GetRawOwnedObject("BatchActionResultWindow"))
        {
            // This must run before LoadResult, which writes to every label and to the text view.
            builder.Autoconnect(this);

            this.Translate();

            // The property is set before LoadResult because LoadResult reads it and returns early
            // when it is null.
            BatchActionResults = batchActionResults;

            LoadResult();
        }

        private BatchActionResults BatchActionResults { get; set; }

        private void LoadResult()
        {
            // With null results, no label text, visibility or buffer content is changed.
            if (BatchActionResults == null) return;

            // For example, ErrorCount 0 hides both error labels, while a count of 1 or more leaves
            // them as laid out.
            if (BatchActionResults.ErrorCount < 1)
            {
                lblErrorCount.Visible = false;
                lblErrors.Visible = false;
            }

            if (BatchActionResults.SkipCount < 1)
            {
                lblSkipCount.Visible = false;
                lblSkipped.Visible = false;
            }

            // Counts are written even to hidden labels, and InvariantCulture keeps the number
            // format independent of the user's locale.
            lblSuccessCount.Text =
                BatchActionResults.SuccessCount.ToString(CultureInfo.InvariantCulture);
            lblErrorCount.Text = BatchActionResults.ErrorCount.ToString(CultureInfo.InvariantCulture);
            lblSkipCount.Text = BatchActionResults.SkipCount.ToString(CultureInfo.InvariantCulture);

            var errorTag = new TextTag("batchActionFailed");
            errorTag.Background = "Red";
            var skipTag = new TextTag("batchActionSkipped");
            // The tag must be in the buffer's tag table before ApplyTag can use it.
            txtMessage.Buffer.TagTable.Add(errorTag);

            // lineIndex counts the lines written, so results whose connection was not found do
            // not advance it.
            var lineIndex = 0;

            foreach (var batchActionResult in BatchActionResults.Results)
            {
                // Only results that did not succeed are listed, and only those with Failure status
                // get the red tag, so any other status is written without it.
                if (batchActionResult.Status == BatchActionResultStatus.Success) continue;

                // The connection is looked up by ID in the current data source engine, and a
                // result whose connection is not found writes nothing.
                var connection =
                    EngineCurrencyManager.DataSourceEngine.FindConnection(batchActionResult.ConnectionId);

                if (connection != null)
                {
                    var message = connection.Name + ": " + batchActionResult.Message;
                    // The line is inserted at the end, so earlier lines keep their tags, and the
                    // start iterator is taken afterwards.
                    var insertIter = txtMessage.Buffer.EndIter;
                    txtMessage.Buffer.Insert(ref insertIter, message + Environment.NewLine);
                    // For example, after two lines are written lineIndex is 2, so start is the
                    // beginning of the third line (the one just inserted), and end is the buffer
                    // end.
                    var start = txtMessage.Buffer.GetIterAtLine(lineIndex);
                    var end = txtMessage.Buffer.EndIter;

                    if (batchActionResult.Status == BatchActionResultStatus.Failure)
                        txtMessage.Buffer.ApplyTag(errorTag, start, end);

                    lineIndex++;
                }
            }
        }
    }
}
