namespace Daldevel.RemoteDesktopManager.Business
{
    public enum AWSCredentialMode
    {
        Iam,
    }
}
