namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The IT professional's profile: every kind of entry.
    /// </summary>
    public class ITProfessionalUsageProfile : BaseUsageProfile
    {
    }
}
