/*
 * Holds three fixed owner strings as constants: all, aws and self.
 */
namespace Daldevel.RemoteDesktopManager.Business.Aws;

public class AwsConsts
{
    public const string OwnerAll = "all";
    public const string OwnerAws = "aws";
    public const string OwnerSelf = "self";
}
