/*
 * Wraps a supported flag, true by default, and offers shared True and False instances.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class FeatureAction
{
    // Properties
    public bool IsSupported { get; set; } = true;

    // Static Properties
    public static FeatureAction False { get; } = new FeatureAction()
    {
        IsSupported = false
    };

    public static FeatureAction True { get; } = new FeatureAction();
}
