/*
 * Adds text clipboard exchange to a session: sending text, requesting the clipboard, and an update
 * event that carries text.
 */
using System;

namespace Daldevel.Sessions.Input
{
    public delegate void TextClipboardUpdateEventHandler(ITextClipboardSession session, string text);

    public interface ITextClipboardSession : ISession, IDisposable
    {
        event TextClipboardUpdateEventHandler OnClipboardUpdate;

        void SendClipboardText(string text);
        bool RequestClipboard();
    }
}
