/*
 * Holds a status message together with either a display duration of at least one second or a token
 * that wraps a ManualResetEvent callers can set and wait on.
 */
using System;
using System.Threading;
namespace Client
{
    public class IDEActivityMessage
    {
        private static readonly TimeSpan MinimumDisplayTime = TimeSpan.FromMilliseconds(1000);
        /// <summary>
        /// Starts at the minimum, so a message built with the token constructor, which sets no
        /// duration, still reports one second.
        /// </summary>
        private TimeSpan _displayFor = MinimumDisplayTime;
        public IDEActivityMessage(string messageText) : this(messageText, MinimumDisplayTime)
        {

        }
        public IDEActivityMessage(string messageText, TimeSpan displayFor)
        {
            MessageText = messageText;
            DisplayFor = displayFor;
        }

        public IDEActivityMessage(string messageText, CancellationToken token)
        {
            MessageText = messageText;
            ResetToken = token;
        }

        public TimeSpan DisplayFor
        {
            get { return _displayFor; }
            // Shorter spans are raised to the minimum, so 200 ms becomes 1000 ms.
            private set { _displayFor = value < MinimumDisplayTime ? MinimumDisplayTime : value; }
        }

        public string MessageText { get; private set; }
        public CancellationToken ResetToken { get; private set; }

        public class CancellationToken
        {
            /// <summary>
            /// Starts unsignalled; the parameterless constructor owns this event, while the other
            /// constructor adopts the caller's event.
            /// </summary>
            private ManualResetEvent _waitHandle = new ManualResetEvent(false);

            public CancellationToken() { }
            public CancellationToken(ManualResetEvent waitHandle)
            {
                this._waitHandle = waitHandle;
            }


            public WaitHandle WaitHandle
            {
                get { return _waitHandle; }
            }

            public void Set()
            {
                _waitHandle.Set();
            }
        }
    }
}
