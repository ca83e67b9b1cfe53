using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One parameter of a command line, script or tool: its label, its kind and its default value, kept
    /// encrypted (CustomParameters encrypts and decrypts it).
    /// </summary>
    [Serializable]
    public class ParameterData
    {
        [DefaultValue("")]
        public string DefaultValue { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Label { get; set; } = string.Empty;

        [DefaultValue(CmdParamDataType.Unused)]
        public CmdParamDataType Type { get; set; }
    }
}
