using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    /// <summary>
    /// One trigger of a remote task, as the task's trigger list holds it (an array controller's object).
    /// </summary>
    public class RemoteTaskTriggerModel : NSObject
    {
        public RemoteTaskTriggerModel(IntPtr handle) : base(handle)
        {
            RemoteTaskTrigger = new RemoteTaskTrigger();
        }

        public RemoteTaskTriggerModel(RemoteTaskTrigger remoteTaskTrigger)
        {
            RemoteTaskTrigger = remoteTaskTrigger;
        }

        public RemoteTaskTrigger RemoteTaskTrigger { get; }
    }
}
