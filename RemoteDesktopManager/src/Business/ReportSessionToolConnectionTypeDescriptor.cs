/*
 * Describes the Report session tool type, which yields no runner and turns off a group of base
 * options in its constructor.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class ReportSessionToolConnectionTypeDescriptor : SessionToolConnectionTypeDescriptor
    {
        public override BaseSessionToolRunner CreateRunner()
        {
            return null;
        }

        public ReportSessionToolConnectionTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.SessionToolConnectionType_Report, SessionToolConnectionType.Report, Daldevel.RemoteDesktopManager.Managers.SvgNames.Report)
        {
            // These seven assignments run after the base constructor and turn off host use, agent
            // runs, opening or closing the target connection, batch runs and both prompts for this
            // type.
            SupportHostSessionTool = false;
            SupportAllowRunViaAgent = false;
            SupportAutomaticallyOpenTargetConnection = false;
            SupportCloseTargetConnectionAfterExecution = false;
            SupportAllowBatchExecute = false;
            SupportPromptForHost = false;
            SupportPromptForConfirmation = false;
        }
        
        /// <summary>
        /// Each read builds a new one-element array, so a caller that changes the returned array
        /// cannot affect later reads.
        /// </summary>
        public override string[] Keywords => new[] { "Report" };

    }
}
