using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Provider kind for AWS IAM, stored under the AwsIam type value: the access key ID and the secret
    /// access key are the provider's credentials (its settings editor names it).
    /// </summary>
    public class AWSIAMPamProviderTypeDescriptor : PamProviderTypeDescriptor
    {
        public AWSIAMPamProviderTypeDescriptor() : base("AWS IAM PAM Provider", PamConnectionType.AwsIam, SvgNames.AwsConsole)
        {
        }
    }
}
