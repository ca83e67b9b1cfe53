/*
 * Native view class registered with the Objective-C runtime under its own name, built from an
 * existing native handle or when unarchived through initWithCoder:.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(SessionRecordingFileNamePromptView))]
    public class SessionRecordingFileNamePromptView : BaseView
    {
        public SessionRecordingFileNamePromptView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SessionRecordingFileNamePromptView(NSCoder coder) : base(coder)
        {
        }
    }
}
