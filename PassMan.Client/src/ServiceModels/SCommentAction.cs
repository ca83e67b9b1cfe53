namespace PassMan.Client.ServiceModels;

/// <summary>
/// The action asked about when checking whether a comment is required.
/// </summary>
public class SCommentAction
{
  public string? ActionName { get; set; }
}
