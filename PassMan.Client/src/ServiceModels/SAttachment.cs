namespace PassMan.Client.ServiceModels;

/// <summary>
/// An attachment of a credential group. Nothing reads its fields, so it holds none.
/// </summary>
public class SAttachment
{
}
