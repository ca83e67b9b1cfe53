using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The AWS account a PAM provider of that kind signs in to.</summary>
    [Serializable]
    public class PamAwsInfo
    {
        [DefaultValue("")]
        public string AccessKeyId { get; set; } = string.Empty;
    }
}
