/*
 * Accumulates sync messages in a StringBuilder, one line per message. Add appends another log's
 * whole text and ignores null. Both methods return this, so calls can be chained.
 */
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business;

public class SyncConnectionLog
{
    private readonly StringBuilder messages = new StringBuilder();

    public string Message => messages.ToString();

    public SyncConnectionLog Add(SyncConnectionLog? logs)
    {
        if (logs == null)
        {
            return this;
        }

        // The other log's text already ends with a newline, and AppendLine adds one more, so each
        // merge leaves an empty line after the merged text.
        this.AddMessage(logs.Message);

        return this;
    }

    public SyncConnectionLog AddMessage(string message)
    {
        messages.AppendLine(message);
        return this;
    }
}
