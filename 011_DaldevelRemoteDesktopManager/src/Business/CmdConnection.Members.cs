using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class CmdConnection
    {
        public ParameterData[] ExtraParametersData { get; set; } = Array.Empty<ParameterData>();

        public CustomParameters CustomParameters { get; set; } = new CustomParameters();

        public bool PromptForParametersOnOpen { get; set; }
    }
}
