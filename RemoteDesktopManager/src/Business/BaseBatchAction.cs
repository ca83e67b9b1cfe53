using Daldevel.Drawing;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A batch action run over the selected entries: Setup asks once for its parameter (null cancels), Execute runs
    /// for each entry (BatchActionManager.ExecuteBatchAction), Commit closes the run with every entry's result.
    /// </summary>
    public class BaseBatchAction
    {
        public BatchActionCategory Category { get; protected set; }
        public Image LargeImage { get; protected set; }
        public string Name { get; protected set; }

        public virtual BatchActionParameter Setup(Connection[] connections) => new BatchActionParameter();

        /// <summary>
        /// An action that changes nothing in this entry reports it skipped.
        /// </summary>
        public virtual BatchActionResult Execute(Connection connection, BatchActionParameter parameter)
            => new BatchActionResult { Status = BatchActionResultStatus.SkippedNotApplicable };

        public virtual void Commit(BatchActionResults results) => UIService.ShowBatchActionResults(results);
    }
}
