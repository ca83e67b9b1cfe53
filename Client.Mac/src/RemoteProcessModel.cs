using System;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A process of the remote computer as a row of the processes list.
    /// </summary>
    public class RemoteProcessModel : NSObject
    {
        public RemoteProcessModel(RemoteProcess remoteProcess)
        {
            RemoteProcess = remoteProcess;
        }

        public RemoteProcess RemoteProcess { get; }

        [Export("ProcessId")]
        public uint ProcessId => RemoteProcess.ProcessId;

        [Export("Name")]
        public string Name => RemoteProcess.Name;

        [Export("SessionId")]
        public uint SessionId => RemoteProcess.SessionId;

        [Export("ThreadCount")]
        public uint ThreadCount => RemoteProcess.ThreadCount;

        [Export("HandleCount")]
        public uint HandleCount => RemoteProcess.HandleCount;

        [Export("WorkingSetSize")]
        public ulong WorkingSetSize => RemoteProcess.WorkingSetSize;

        [Export("Priority")]
        public uint Priority => RemoteProcess.Priority;

        [Export("ExecutablePath")]
        public string ExecutablePath => RemoteProcess.ExecutablePath;

        [Export("CommandLine")]
        public string CommandLine => RemoteProcess.CommandLine;
    }
}
