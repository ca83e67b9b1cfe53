using Daldevel.RemoteDesktopManager.Business;
using System;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where a session recording is written, or which setting decides that; Inherited resolves
    /// through containers and ends at Root.
    /// </summary>
    [AngularModelGenerator]
    public enum SessionRecordingTarget
    {
        /// <summary>
        /// Default use the value specified in Tools > Options > Session recording
        /// </summary>
        Default,
        /// <summary>
        /// On generic clients this is the same than Default
        /// On console this is for Console on the local machine
        /// </summary>
        Local,
        /// <summary>
        /// On generic clients this doesn't make sense
        /// On console this is for Console on the remote machine
        /// </summary>
        Remote,
        /// <summary>
        /// Follow the container's setting
        /// If no container or the container is set to inherit follow up on 'Root' 
        /// </summary>
        Inherited,
        /// <summary>
        /// Applies to all session except console sessions
        /// </summary>
        Root,
        DaldevelGateway,
        CustomConfiguration,
        SessionManager,
        PortableGroup,
        Inherit,
        RemoteDesktopGateway,
        Automatic,
        Localhost,
        WebBrowser,
        RemoteServer,
        Off,
        PlayBackOnly,
        Disable,
        TRP,
        Server,
        RemoteManaged,
        RecordingServer,
        LocalAndDistant,
        RDM,
    }
}
