namespace Daldevel.RemoteDesktopManager
{
    public enum TicketingServiceType
    {
        None,
        Disabled,
        ServiceNow,
        ServiceNowNative,
        Jira,
        Remedy,
        RemedyServiceNowShared,
        RemedyServiceNowPerUser,
    }
}
