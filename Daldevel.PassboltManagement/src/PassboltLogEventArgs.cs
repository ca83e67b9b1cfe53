/*
 * Event data carrying a log message and an optional exception, both fixed in the constructor and
 * exposed read-only.
 */
namespace Daldevel.PassboltManagement;

public sealed class PassboltLogEventArgs
{
    /// <summary>
    /// Omitting ex leaves Exception null, so handlers must check it before use.
    /// </summary>
    public PassboltLogEventArgs(string text, Exception ex = null!)
    {
        exception = ex;
        this.text = text;
    }

    public Exception Exception
    {
        get { return exception; }
    }

    public string Text
    {
        get { return text; }
    }

    private readonly Exception exception = null!;

    private readonly string text = null!;
}
