namespace PassMan.Client.ServiceModels;

/// <summary>
/// The audit comment sent with a read of a password or a deletion.
/// </summary>
public class SUsageComment
{
  public string? Comment { get; set; }
}
