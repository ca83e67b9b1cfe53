namespace PassMan.Client.ServiceModels;

/// <summary>
/// The fields a credential group is sent and read with; the server files a new group under ParentId.
/// </summary>
public class CredentialGroupServiceModel
{
  public Guid Id { get; set; }

  public string? Name { get; set; }

  public Guid? ParentId { get; set; }
}
