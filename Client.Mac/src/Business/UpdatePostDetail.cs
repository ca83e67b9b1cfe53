using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The version a release post is about.
    /// </summary>
    public class UpdatePostDetail
    {
        public Version Version { get; set; } = new Version();

        public string VersionString => Version?.ToString();
    }
}
