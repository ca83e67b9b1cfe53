namespace Daldevel.RemoteDesktopManager
{
    public enum SerializationFormat
    {
        CSV,
        Json,
        RDMConnection,
        Readonly,
        Xml,
        XmlV1,
    }
}
