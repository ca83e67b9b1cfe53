namespace PassMan.Client.ServiceModels;

/// <summary>
/// A credential as the server sends and receives it; the server files a new credential under GroupId.
/// </summary>
public class SCredential
{
  public Guid Id { get; set; }

  public string? Name { get; set; }

  public string? Username { get; set; }

  public string? Password { get; set; }

  public Guid GroupId { get; set; }
}
