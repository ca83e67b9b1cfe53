using System;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// One call from an engine to its host. The subclasses carry the arguments and, for prompts,
    /// the host's answer; the engine waits on WaitAsync until the host has handled it.
    /// </summary>
    public class Callback
    {
        public enum Method
        {
            LOG,
            CONNECTED,
            DISCONNECTING,
            DISCONNECTED,
            BELL,
            NEW_DATA,
            NEW_RECORD_DATA,
            PAUSE_SUPPORTED,
            CURRENT_SESSION_TIME,
            FILE_EXISTS,
            INTERACTIVE,
            PROGRESS,
            TRANSFER_COMPLETED,
            SSH_IS_SERVER_KNOWN,
            SSH_SERVER_AUTHENTICATION,
            SSL_CERTIFICATE_VERIFY,
            SSH_MONITORING,
            GET_CLIPBOARD,
            SELECTION_DATA,
            ICON_NAME,
            WINDOW_TITLE,
            SHOW_CURSOR,
            SEQUENCE_COMPLETE,
            TERMINAL_REMOTE_RESIZE,
            PLAYER_SIZE_CHANGE,
        }

        public delegate void Delegate(Callback args);

        private readonly TaskCompletionSource completion = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public Method MethodId { get; }

        public Callback(Method method)
        {
            this.MethodId = method;
        }

        public void SetCompleted()
        {
            this.completion.TrySetResult();
        }

        public void SetException(Exception e)
        {
            this.completion.TrySetException(e);
        }

        public Task WaitAsync()
        {
            return this.completion.Task;
        }
    }
}
