/*
 * Pairs the Process that an external connection started with an identifier. A new random Guid is
 * created per result, so two results for the same process still differ.
 */
using System;
using System.Diagnostics;

namespace RemoteDesktopManager.AddOn
{
    public class ExternalConnectionAddOnResult
    {
        public ExternalConnectionAddOnResult(Process process)
        {
            this.Process = process;
            this.ResultID = Guid.NewGuid();
        }

        public Process Process { get; private set; }

        public Guid ResultID { get; private set; }
    }
}
