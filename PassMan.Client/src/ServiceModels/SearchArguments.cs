namespace PassMan.Client.ServiceModels;

/// <summary>
/// The options of a search. Nothing reads its fields, so it holds none.
/// </summary>
public class SearchArguments
{
}
