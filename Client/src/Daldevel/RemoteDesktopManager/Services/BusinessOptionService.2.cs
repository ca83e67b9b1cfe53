/*
 * Exposes application options to the business layer, reading OptionManager.Options at every access
 * so changes to the options show up at once. EncryptionInfo is the only property that can be set,
 * and it writes straight through to the options. IsProfileEnabled is the exception that comes from
 * ProfileManager. The debug and profiler level checks are also handled by the options object.
 */
using System.Security;

using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services;

internal sealed class BusinessOptionService : BusinessOptionServiceBase
{
    public override bool ApplicationPasswordEncrypt { get => OptionManager.Options.ApplicationPasswordEncrypt; }
    public override SecureString ApplicationPassword { get => OptionManager.Options.ApplicationPassword; }
    public override bool DebugRegistration { get => OptionManager.Options.DebugRegistration; }

    public override string EncryptionInfo
    {
        get => OptionManager.Options.EncryptionInfo;
        set => OptionManager.Options.EncryptionInfo = value;
    }
    public override bool IsProfileEnabled { get => ProfileManager.IsEnabled; }
    public override int SELROVIAPasswordPatternMaxItem { get => OptionManager.Options.SELROVIAPasswordPatternMaxItem; }
    public override int NotificationExpiringDays { get => OptionManager.Options.NotificationExpiringDays; }
    public override int NotificationExpiringPassportDays { get => OptionManager.Options.NotificationExpiringPassportDays; }
    public override int NotificationExpiringSoftwareRenewalDays { get => OptionManager.Options.NotificationExpiringSoftwareRenewalDays; }
    public override int NotificationExpiringWarrantyDays { get => OptionManager.Options.NotificationExpiringWarrantyDays; }
    public override PingConnectionMethod PingConnectionMethod { get => OptionManager.Options.PingConnectionMethod; }
    public override int PingTimeout { get => OptionManager.Options.PingTimeout; }
    public override bool IsDebugLevel(DebugLevel level)
    {
        return OptionManager.Options.IsDebugLevel(level);
    }

    public override bool IsProfilerLevel(ProfilerLevel level)
    {
        return OptionManager.Options.IsProfilerLevel(level);
    }
}
