namespace PassMan.Client.ServiceModels;

/// <summary>
/// The configuration the server holds for a client. Nothing reads its fields, so it holds none.
/// </summary>
public class SClientConfig
{
}
