namespace Daldevel.RemoteDesktopManager
{
    public enum RDMExportVersion
    {
        LATEST,
        LegacyRDM,
        RDM2015,
        RDM_v2,
        RDMV1,
        RDMv2,
        UriLink,
        V2,
        RDMV2 = RDMv2,
    }
}
