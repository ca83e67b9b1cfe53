/*
 * Groups three owner string constants so callers can refer to them by name instead of repeating
 * literals.
 */
namespace Daldevel.RemoteDesktopManager.Business.Aws
{
    public class AwsConsts
    {
        public const string OwnerAll = "all";
        public const string OwnerAws = "aws";
        public const string OwnerSelf = "self";
    }
}
