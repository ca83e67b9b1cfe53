using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>One folder of the path to a PAM account.</summary>
    public class PamFolderPathItem
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
