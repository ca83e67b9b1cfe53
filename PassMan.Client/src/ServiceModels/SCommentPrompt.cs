namespace PassMan.Client.ServiceModels;

/// <summary>
/// The comment prompts of a credential group. Nothing reads its fields, so it holds none.
/// </summary>
public class SCommentPrompt
{
}
