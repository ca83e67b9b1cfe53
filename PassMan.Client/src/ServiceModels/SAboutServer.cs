namespace PassMan.Client.ServiceModels;

/// <summary>
/// The server's description of itself. Nothing reads its fields, so it holds none.
/// </summary>
public class SAboutServer
{
}
