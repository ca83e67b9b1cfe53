/*
 * Accumulates sync messages one per line, and Message returns them all as a single string.
 */
using System;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SyncConnectionLog
    {

        readonly StringBuilder messages = new StringBuilder();

        public String Message { get => messages.ToString(); }

        public void AddMessage(String message)
        {
            // AppendLine ends each message with Environment.NewLine.
            messages.AppendLine(message);
        }
    }
}
