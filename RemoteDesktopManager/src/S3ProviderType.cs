namespace Daldevel.RemoteDesktopManager
{
    public enum S3ProviderType
    {
        AmazonAws,
        AWS,
        CreditCloud,
        GreenQloud,
        HostEurope,
    }
}
