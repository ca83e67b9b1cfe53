namespace Daldevel.RemoteDesktopManager.Managers;

/// <summary>
/// The default offline cache: the compound-file cache, reported as the OpenMCDFv2 engine type.
/// </summary>
public class OpenMCDFv2OfflineEngine : OpenMCDFOfflineEngine
{
    public OpenMCDFv2OfflineEngine(ConnectionEngine engine) : base(engine)
    {
    }

    public override OfflineEngineType OfflineEngineType => OfflineEngineType.OpenMCDFv2;
}
