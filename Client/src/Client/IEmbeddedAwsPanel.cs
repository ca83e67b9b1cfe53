/*
 * Panels implement this to fill their controls from an AWS API call result.
 */
using Daldevel.RemoteDesktopManager.Business.Aws;
using static Daldevel.RemoteDesktopManager.Business.Aws.AwsManager;

namespace Client
{
    public interface IEmbeddedAwsPanel
    {
        void LoadDataInControls(AwsManager.AwsApiCallInfo awsApiCallInfo);
    }
}
