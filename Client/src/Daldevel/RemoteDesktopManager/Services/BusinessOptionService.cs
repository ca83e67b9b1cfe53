/*
 * Exposes application options to business code as live reads of OptionManager.Options, so each
 * access sees the current option values.
 */
using System.Security;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services;

internal sealed class BusinessOptionService : BusinessOptionServiceBase
{
    public override bool ApplicationPasswordEncrypt => OptionManager.Options.ApplicationPasswordEncrypt;

    public override SecureString ApplicationPassword => OptionManager.Options.ApplicationPassword;

    public override bool DebugRegistration => OptionManager.Options.DebugRegistration;

    /// <summary>
    /// EncryptionInfo is the only writable member, and setting it writes straight into the shared
    /// options object.
    /// </summary>
    public override string EncryptionInfo { get => OptionManager.Options.EncryptionInfo; set => OptionManager.Options.EncryptionInfo = value; }

    /// <summary>
    /// Comes from ProfileManager, not from the options object.
    /// </summary>
    public override bool IsProfileEnabled => ProfileManager.IsEnabled;

    public override int SELROVIAPasswordPatternMaxItem => OptionManager.Options.SELROVIAPasswordPatternMaxItem;

    public override int NotificationExpiringDays => OptionManager.Options.NotificationExpiringDays;

    public override int NotificationExpiringPassportDays => OptionManager.Options.NotificationExpiringPassportDays;

    public override int NotificationExpiringSoftwareRenewalDays => OptionManager.Options.NotificationExpiringSoftwareRenewalDays;

    public override int NotificationExpiringWarrantyDays => OptionManager.Options.NotificationExpiringWarrantyDays;

    public override PingConnectionMethod PingConnectionMethod => OptionManager.Options.PingConnectionMethod;

    public override int PingTimeout => OptionManager.Options.PingTimeout;

    /// <summary>
    /// The options object itself answers both level checks.
    /// </summary>
    public override bool IsDebugLevel(DebugLevel level)
        => OptionManager.Options.IsDebugLevel(level);

    public override bool IsProfilerLevel(ProfilerLevel level)
        => OptionManager.Options.IsProfilerLevel(level);
}
