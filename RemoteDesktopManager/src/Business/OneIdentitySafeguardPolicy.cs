namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An access policy of an entitlement: who may request, emergency access and the hours it allows.
    /// </summary>
    public class OneIdentitySafeguardPolicy
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public OneIdentitySafeguardRequesterProperties RequesterProperties { get; set; }

        public OneIdentitySafeguardEmergencyAccessProperties EmergencyAccessProperties { get; set; }

        public OneIdentitySafeguardHourlyRestrictionProperties HourlyRestrictionProperties { get; set; }
    }
}
