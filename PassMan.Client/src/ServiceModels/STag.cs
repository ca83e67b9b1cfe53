namespace PassMan.Client.ServiceModels;

/// <summary>
/// A tag of a credential group. Nothing reads its fields, so it holds none.
/// </summary>
public class STag
{
}
